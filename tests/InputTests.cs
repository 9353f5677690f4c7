/*
 * Exercises input features inside a running world: inventory search from a hovered item, the
 * alt-interact key over creatures and interactables, its bindings per gamepad layout, how crouch
 * yields to it, and the container-flagging attribute. Tests fake keys and buttons through the
 * static ZInput and advance time with Frame. Because ZInput state would otherwise carry into the
 * next test, Dispose puts the gamepad flag and layout back. Helpers set the hovered object and
 * step one frame, so the HUD and input handlers have seen the change before any assertion runs.
 */
using System.Collections.Generic;
using BelriRix;
using BelriRix.Compatibility;
using BelriRix.Controls;
using EvsaNex;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The last test reads this class's custom attributes, so this attribute's constructor runs there
/// with Vagon as its argument.
/// </summary>
[MultiUserChest.Disable(typeof(Vagon))]
public class InputTests : InWorld
{
    private sealed class Probe : MonoBehaviour, Interactable, Hoverable
    {
        /// <summary>
        /// One entry per Interact call, in order, as (hold, alt); tests clear it between cases.
        /// </summary>
        public readonly List<(bool hold, bool alt)> Calls = new();
        public bool Interact(Humanoid user, bool hold, bool alt) { Calls.Add((hold, alt)); return true; }
        public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
        /// <summary>
        /// Adds "Look" as the alt-button prompt; the alt-interact test expects the localized result
        /// "Probe\n[E] Use\n[Q] Look".
        /// </summary>
        public string GetHoverText() => InteractAltButton.InsertButtonText("Probe\n[<color=yellow><b>$KEY_Use</b></color>] $piece_use", "Look").Localize();
        public string GetHoverName() => "Probe";
    }

    /// <summary>
    /// Gamepad mode and layout are switched by several tests and live in static input state, so
    /// they are reset before the base teardown.
    /// </summary>
    public override void Dispose()
    {
        ZInput.SetGamepadActive(false);
        ZInput.InputLayout = InputLayout.Default;
        base.Dispose();
    }

    /// <summary>
    /// The frame step lets the hover text and input handlers pick up the new target before the
    /// caller asserts.
    /// </summary>
    private GameObject Hover(GameObject go)
    {
        Player.m_hovering = go;
        Frame.Step();
        return go;
    }

    private Probe HoverProbe() => Hover(new GameObject("Probe", typeof(Probe))).GetComponent<Probe>();

    /// <summary>
    /// The key is held for exactly one stepped frame and released afterwards, so the release is
    /// seen on the next frame the caller runs.
    /// </summary>
    private static void Tap(KeyCode key)
    {
        ZInput.PressKey(key);
        Frame.Step();
        ZInput.ReleaseKey(key);
    }

    private static void Tap(GamepadButton button)
    {
        ZInput.PressButton(button);
        Frame.Step();
        ZInput.ReleaseButton(button);
    }

    /// <summary>
    /// Places a chest at x=5 holding 10 Wood, gives the player 1 Wood, opens the inventory with Tab
    /// and hovers that Wood in the player grid, so a search has a matching container.
    /// </summary>
    private GameObject OpenInventoryOverWood()
    {
        var chest = Place("piece_chest_wood", new Vector3(5, 0, 0));
        chest.GetComponent<Container>().GetInventory().AddItem(GameRunner.Prefab("Wood"), 10);
        Player.GetInventory().AddItem(GameRunner.Prefab("Wood"), 1);
        Tap(KeyCode.Tab);
        InventoryGui.instance.m_playerGrid.Hover(Player.GetInventory().GetItem("$item_wood"));
        return chest;
    }

    [Fact]
    public void InventorySearch_Mouse3OverAnItem_HighlightsContainersHoldingIt_AndHasAKeyHint()
    {
        var chest = OpenInventoryOverWood();
        // A second, empty chest at x=-5 must stay unhighlighted, which shows the search matches
        // contents rather than every chest.
        var other = Place("piece_chest_wood", new Vector3(-5, 0, 0));
        Assert.Equal("[<color=yellow><b>MOUSE3</b></color>] Search",
            KeyHints.instance.m_inventoryHints.transform.Find("EvsaNex_InventorySearch").GetComponentInChildren<TMP_Text>().text);
        // KeyCode.Mouse2 is the button the hint shows as MOUSE3.
        Tap(KeyCode.Mouse2);
        Assert.True(chest.GetComponent<QuickOutline>());
        Assert.False(other.GetComponent<QuickOutline>());
        // The matching chest is at +x, so after a second the player should be looking along
        // Vector3.right.
        Frame.Run(1f);
        Assert.True(Player.GetLookDir() == Vector3.right);
    }

    [Fact]
    public void InventorySearchOff_OnlyAnAdminSearches()
    {
        using var _ = Set(Configs.InventorySearchEnabled, false);
        var chest = OpenInventoryOverWood();
        // With the server flag cleared, a disabled search must do nothing until the player's name
        // is on the admin list.
        ZNet.instance.m_isServer = false;
        Tap(KeyCode.Mouse2);
        Assert.False(chest.GetComponent<QuickOutline>());
        ZNet.instance.m_adminList.Add(Player.GetPlayerName());
        // The admin check is then made through the gamepad binding, LTrigger on the default
        // layout.
        ZInput.SetGamepadActive(true);
        Tap(GamepadButton.LTrigger);
        Assert.True(chest.GetComponent<QuickOutline>());
    }

    [Fact]
    public void AltInteract_QOverATamedCreature_ShowsItsKeyAndRenames()
    {
        var boar = Place("Boar", new Vector3(2, 0, 0));
        boar.GetComponent<Character>().SetTamed(true);
        Hover(boar);
        Assert.EndsWith("\n[<color=yellow><b>Q</b></color>] Rename", Hud.instance.m_hoverName.text);
        // After switching to gamepad, one more frame is needed before the prompt shows the LBumper
        // sprite instead of Q.
        ZInput.SetGamepadActive(true);
        Frame.Step();
        Assert.EndsWith("\n[<color=yellow><b><sprite=\"LBumper\"></b></color>] Rename", Hud.instance.m_hoverName.text);
        Tap(KeyCode.Q);
        Assert.True(TextInput.IsVisible());
        TextInput.instance.OnEnter("Bob");
        Assert.Equal("Bob", boar.GetComponent<Tameable>().GetHoverName());
    }

    [Fact]
    public void AltInteract_QTapsOnce_ThenSendsHoldsPast300ms_OnlyWhereTheAltPromptShows()
    {
        // A chest shows no alt prompt, so Q over it must not open the inventory.
        Hover(Place("piece_chest_wood", new Vector3(2, 0, 0)));
        Tap(KeyCode.Q);
        Assert.False(InventoryGui.IsVisible());
        var probe = HoverProbe();
        Assert.Equal("Probe\n[<color=yellow><b>E</b></color>] Use\n[<color=yellow><b>Q</b></color>] Look", Hud.instance.m_hoverName.text);
        // Holding Q: by 0.28 s only the first tap (hold=false, alt=true) has arrived; by 0.34 s
        // hold calls (hold=true) have followed, which places the threshold between those two
        // times.
        ZInput.PressKey(KeyCode.Q);
        Frame.Run(0.28f);
        Assert.Equal(new[] { (false, true) }, probe.Calls);
        Frame.Run(0.06f);
        Assert.Equal((true, true), probe.Calls[^1]);
    }

    [Fact]
    public void AltInteractBindings_LeftTriggerOnAlternative1_LeftBumperOnOthers_QFreedFromAutoRun()
    {
        var probe = HoverProbe();
        // Q and Backslash are held together: Q must reach the probe once, while AutoRun follows
        // only Backslash and turns off once it is released even though Q is still down.
        ZInput.PressKey(KeyCode.Q);
        ZInput.PressKey(KeyCode.Backslash);
        Frame.Step();
        Assert.Single(probe.Calls);
        Assert.True(ZInput.GetButton("AutoRun"));
        ZInput.ReleaseKey(KeyCode.Backslash);
        Assert.False(ZInput.GetButton("AutoRun"));
        ZInput.ReleaseAll();
        ZInput.SetGamepadActive(true);
        // Each case gives a layout, the button that must trigger alt-interact and the one that
        // must not: LTrigger on Alternative1, LBumper on Alternative2 and Default.
        foreach (var (layout, on, off) in new[] { (InputLayout.Alternative1, GamepadButton.LTrigger, GamepadButton.LBumper),
            (InputLayout.Alternative2, GamepadButton.LBumper, GamepadButton.LTrigger), (InputLayout.Default, GamepadButton.LBumper, GamepadButton.LTrigger) })
        {
            ZInput.InputLayout = layout;
            probe.Calls.Clear();
            Tap(off);
            Assert.Empty(probe.Calls);
            Tap(on);
            Assert.Single(probe.Calls);
        }
    }

    [Fact]
    public void Crouch_OnAnAlternativeGamepadLayout_DroppedWhileTheAltPromptShowsAndHalfASecondAfter()
    {
        ZInput.SetGamepadActive(true);
        ZInput.InputLayout = InputLayout.Alternative1;
        var probe = HoverProbe();
        // On Alternative1 LBumper is held for 0.6 s while the probe's alt prompt shows, and the
        // player must not crouch.
        ZInput.PressButton(GamepadButton.LBumper);
        Frame.Run(0.6f);
        Assert.False(Player.IsCrouching());
        Tap(GamepadButton.LTrigger);
        Assert.Single(probe.Calls);
        // Once nothing is hovered, crouch stays blocked: still standing after 0.46 s, crouching by
        // 0.52 s, so the hold-off ends near half a second.
        Player.m_hovering = null;
        Frame.Run(0.46f);
        Assert.False(Player.IsCrouching());
        Frame.Run(0.06f);
        Assert.True(Player.IsCrouching());
        // On the Default layout crouch is LStick and works even while the alt prompt shows.
        ZInput.InputLayout = InputLayout.Default;
        Hover(probe.gameObject);
        ZInput.PressButton(GamepadButton.LStick);
        Frame.Step();
        Assert.True(Player.IsCrouching());
    }

    [Fact]
    public void MultiUserChestDisable_FlagsOwnedContainersHavingTheType()
    {
        // Reading the attributes builds them, so the Disable attribute's constructor runs before
        // any container exists.
        typeof(InputTests).GetCustomAttributes(false);
        var cart = Place("Cart", new Vector3(3, 0, 0));
        var chest = Place("piece_chest_wood", new Vector3(-3, 0, 0));
        // A Cart object whose ZDO is owned by peer 2 rather than the local one; it must stay
        // unflagged.
        var zdo = ZDOMan.instance.CreateNewZDO(new Vector3(6, 0, 0), "Cart".GetStableHashCode());
        zdo.SetOwner(2);
        ZNetScene.instance.CreateObject(zdo);
        // Building the attribute again after the carts exist must flag only the locally owned
        // cart, not the wood chest or the cart owned by another peer.
        new MultiUserChest.DisableAttribute();
        Assert.True(cart.GetComponent<ZNetView>().GetZDO().GetBool("MUC_Ignore"));
        Assert.False(chest.GetComponent<ZNetView>().GetZDO().GetBool("MUC_Ignore"));
        Assert.False(zdo.GetBool("MUC_Ignore"));
    }
}
