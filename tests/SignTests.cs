/*
 * Tests item signs, plain sign text and hover, container watching, highlighting and the fire-fuel
 * search. Signs are made through Sign(), which can assign an item by using it on the sign, and
 * chests through Chest(), which waits so the new container is counted; sign counts then follow
 * chest contents, placement and moves. Hover and Tap go through the local player as a real
 * interaction would, and several tests leave and re-enter the world to check what survives a
 * reload.
 */
using System.Linq;
using BelriRix;
using EvsaNex;
using TMPro;
using UnityEngine;
using Xunit;

public class SignTests : InWorld
{
    /// <summary>
    /// Ground-plane point with y=0; all placements in these tests use it.
    /// </summary>
    private static Vector3 V(float x, float z) => new(x, 0, z);
    private static Inventory Inv(GameObject c) => c.GetComponent<Container>().GetInventory();
    private static GameObject Wood => GameRunner.Prefab("Wood");
    private static string Center => MessageHud.instance.m_messageCenterText.text;
    private static Player Me => Player.m_localPlayer;
    private static string E => "$KEY_Use".Localize();

    /// <summary>
    /// Places a container, adds Wood when asked and runs 0.2 s so its watcher registers before the
    /// caller asserts counts.
    /// </summary>
    private GameObject Chest(Vector3 p, int wood, string prefab = "piece_chest_wood")
    {
        var c = Place(prefab, p);
        if (wood > 0) Inv(c).AddItem(Wood, wood);
        Frame.Run(0.2f);
        return c;
    }

    /// <summary>
    /// Gives the player one of the item and uses it on the target, then runs 0.06 s for the result
    /// to apply.
    /// </summary>
    private static void Use(Component target, string item)
    {
        var inv = Me.GetInventory();
        inv.AddItem(GameRunner.Prefab(item), 1);
        Me.m_hovering = target.gameObject;
        // Finds the item by "$item_" plus the lowercased prefab name, e.g. "Wood" gives
        // "$item_wood", so only items named that way work here.
        Me.UseItem(inv, inv.GetItem("$item_" + item.ToLowerInvariant()), false);
        Frame.Run(0.06f);
    }

    private SignItem Sign(Vector3 p, string item = null)
    {
        var s = Place("sign", p);
        if (item != null) Use(s.transform, item);
        // Returns the sign's SignItem rather than the placed object.
        return SignItem.Lookup(s.GetComponent<Sign>());
    }

    /// <summary>
    /// Steps one frame so the HUD hover text matches the new target.
    /// </summary>
    private static string Hover(Component c)
    {
        Me.m_hovering = c.gameObject;
        Frame.Step();
        return Hud.instance.m_hoverName.text;
    }

    /// <summary>
    /// Re-enters the same world and returns the SignItem of the only sign loaded there.
    /// </summary>
    private static SignItem Reload()
    {
        GameRunner.LeaveWorld();
        GameRunner.EnterWorld(true);
        return SignItem.Lookup(Object.FindObjectsByType<Sign>(FindObjectsSortMode.None).Single());
    }

    private static void Tap(Component c) => Me.Interact(c.gameObject, false, false);

    /// <summary>
    /// Runs 1.05 s and requires the look direction to be within 0.01 of the direction from the
    /// player to p.
    /// </summary>
    private static void LooksAt(Vector3 p)
    {
        Frame.Run(1.05f);
        Assert.True(Vector3.Distance(Me.GetLookDir(), (p - Me.transform.position).normalized) < 0.01f);
    }

    [Fact]
    public void UsingAnItem_AssignsIt_SavesIt_AndTheSameItemAgainClears()
    {
        var sign = Sign(V(2, 0), "Wood");
        // Assigning swaps the layouts, shows the Wood icon, a count of 0 with no chests about,
        // sets the vanilla text to the item name and stores the prefab hash in the ZDO.
        Assert.True(sign.itemLayout.activeSelf && !sign.origLayout.activeSelf);
        Assert.Equal("Wood", sign.iconImage.sprite.name);
        Assert.Equal("0", sign.qtyText.text);
        Assert.Equal("Wood", sign.vanillaSign.GetText());
        Assert.Equal("Wood".GetStableHashCode(), sign.vanillaSign.m_nview.GetZDO().GetInt(ZDOVars.s_itemPrefab));

        // After re-entering, one frame is needed before the item name and layout come back from
        // the saved data.
        sign = Reload();
        Frame.Step();
        Assert.Equal("$item_wood", sign.ItemName);
        Assert.True(sign.itemLayout.activeSelf);

        // Using the same item again clears it: original layout, text back to "Sign", stored hash
        // 0.
        Use(sign, "Wood");
        Assert.False(sign.IsAssignedItem);
        Assert.True(sign.origLayout.activeSelf && !sign.itemLayout.activeSelf);
        Assert.Equal("Sign", sign.vanillaSign.GetText());
        Assert.Equal(0, sign.vanillaSign.m_nview.GetZDO().GetInt(ZDOVars.s_itemPrefab));

        // Another player assigns it while the local player is dead.
        var wood = Me.GetInventory().GetItem("$item_wood");
        Object.Destroy(Me.gameObject);
        sign.AssignItem(wood);
        Assert.Equal("$item_wood", sign.ItemName);
    }

    [Fact]
    public void StackableOnly_AndIgnoredItems_TurnItemsAwayToVanilla()
    {
        var sign = Sign(V(2, 0));
        using var a = Set(Configs.StackableOnly, true);
        using var b = Set(Configs.IgnoredItems, StringList.Parse("Stone, Resin"));
        // With stackable-only on, a Sword is refused with the cantuseon message, and Stone is
        // refused through the ignore list; Wood still assigns.
        Use(sign, "Sword");
        Assert.False(sign.IsAssignedItem);
        Assert.Equal("$msg_cantuseon", Center);
        Use(sign, "Stone");
        Assert.False(sign.IsAssignedItem);
        Use(sign, "Wood");
        Assert.Equal("$item_wood", sign.ItemName);
    }

    [Fact]
    public void ItemSign_CountsWatchedContainersInRadius_OnceThePlayerIsNear()
    {
        // Player at x=15, sign at x=30. Chests: 20 Wood 5 away, Stone only, 5 Wood 10 away, and 7
        // Wood 21 away, beyond the radius of 20, so the total is 20 + 5 = 25.
        Me.transform.position = V(15, 0);
        var sign = Sign(V(30, 0), "Wood");
        Chest(V(25, 0), 20);
        Inv(Chest(V(35, 0), 0)).AddItem(GameRunner.Prefab("Stone"), 9);
        Chest(V(30, 10), 5);
        Chest(V(30, -21), 7);
        Assert.Equal(25, sign.ItemQty);
        Assert.Equal("25", sign.qtyText.text);
        // An assigned sign offers Find instead of Write and names its item under the prompts.
        Assert.Equal($"Sign\n[<color=yellow><b>{E}</b></color>] Find\n[<color=yellow><b>1-8</b></color>] Switch item\n<color=#B0B0B0>Wood</color>", Hover(sign));

        sign = Reload();
        // After re-entering, the count stays 0 until the player is back near the sign; 0.25 s
        // after moving there it is 25 again.
        Frame.Run(0.5f);
        Assert.Equal(0, sign.ItemQty);
        Me.transform.position = V(15, 0);
        Frame.Run(0.25f);
        Assert.Equal(25, sign.ItemQty);
    }

    [Fact]
    public void HoverShowsTheTotalWithSeparators_From10000Up()
    {
        var sign = Sign(V(2, 0), "Wood");
        // A single stack of 12,345 Wood; hover shows the full number in the current culture's n0
        // format while the sign face shortens it to "12k".
        var big = Wood.GetComponent<ItemDrop>().m_itemData.Clone();
        big.m_dropPrefab = Wood;
        big.m_stack = 12_345;
        Inv(Chest(V(4, 0), 0)).AddItem(big);
        Frame.Run(0.2f);
        Assert.EndsWith($"Wood</color><color=#B0B0B0>  {12_345:n0}</color>", Hover(sign));
        Assert.Equal("12k", sign.qtyText.text);
    }

    [Fact]
    public void CountsFollowChanges_Placing_Smashing_AndMoves()
    {
        // Sign at x=5, chest at x=8 with 3 Wood; adding 4 shows 7 after 0.12 s.
        var sign = Sign(V(5, 0), "Wood");
        var a = Chest(V(8, 0), 3);
        Assert.Equal(3, sign.ItemQty);
        Inv(a).AddItem(Wood, 4);
        Frame.Run(0.12f);
        Assert.Equal(7, sign.ItemQty);

        // Writing another inventory straight into the chest's ZDO, as a remote change would, must
        // be picked up within 2 s: 10.
        var other = new Inventory("other", null, 5, 2);
        other.AddItem(Wood, 10);
        a.GetComponent<ZNetView>().GetZDO().Set(ZDOVars.s_items, other.Save());
        Frame.Run(2f);
        Assert.Equal(10, sign.ItemQty);

        // Its zone unloads and loads again; the first change after that still counts, once.
        var zdo = a.GetComponent<ZNetView>().GetZDO();
        a.GetComponent<ZNetView>().ResetZDO();
        Object.Destroy(a);
        a = ZNetScene.instance.CreateObject(zdo);
        Frame.Run(0.2f);
        Inv(a).AddItem(Wood, 2);
        Frame.Run(0.12f);
        Assert.Equal(12, sign.ItemQty);

        // Destroying the chest drops the count to 0 and removes its watcher.
        a.GetComponent<WearNTear>().Destroy();
        Assert.Equal((0, 0), (sign.ItemQty, ContainerWatcher.All.Count));

        // sign2 at -15 and chest b at 15 with 6 Wood: the first sign, 10 away, counts 6, sign2, 30
        // away, counts 0.
        var sign2 = Sign(V(-15, 0), "Wood");
        var b = Chest(V(15, 0), 6);
        Assert.Equal((6, 0), (sign.ItemQty, sign2.ItemQty));
        // b moves to -20 and is told its old position: the first sign is now 25 away and counts 0,
        // sign2 is 5 away and counts 6.
        b.transform.position = V(-20, 0);
        b.GetComponent<ContainerWatcher>().OnRedecorateAfter((V(15, 0), Quaternion.identity));
        Assert.Equal((0, 6), (sign.ItemQty, sign2.ItemQty));

        // Moving the sign itself to -22 puts it 2 from b, so it counts 6 again.
        sign.transform.parent.position = V(-22, 0);
        sign.OnRedecorateAfter((V(5, 0), Quaternion.identity));
        Assert.Equal(6, sign.ItemQty);
    }

    [Fact]
    public void PrivateChests_Unbuilt_WagonsAndShips_AreNotWatched()
    {
        var sign = Sign(V(2, 0), "Wood");
        // A private chest, a chest placed through GameRunner directly, a Cart and a Karve each get
        // 5 Wood; after 2.1 s none has a watcher and only the later plain chest counts.
        var unwatched = new[] { Place("piece_chest_private", V(4, 0)), GameRunner.Place("piece_chest_wood", V(0, 4)), Place("Cart", V(-4, 0)), Place("Karve", V(0, -4)) };
        foreach (var c in unwatched) Inv(c).AddItem(Wood, 5);
        Frame.Run(2.1f);
        Assert.All(unwatched, c => Assert.Null(c.GetComponent<ContainerWatcher>()));
        Chest(V(6, 0), 1);
        Assert.Equal(1, sign.ItemQty);
    }

    [Fact]
    public void PlainSignHover_ShowsPrompts_AndTextInQuotes()
    {
        var sign = Place("sign", V(2, 0)).GetComponent<Sign>();
        var plain = $"Sign\n[<color=yellow><b>{E}</b></color>] Write\n[<color=yellow><b>1-8</b></color>] Switch item";
        Assert.Equal(plain, Hover(sign));
        Tap(sign);
        TextInput.instance.OnEnter("Hello");
        // Written text appears quoted under the prompts; setting it back to "Sign" removes that
        // line.
        Assert.Equal(plain + "\n<color=#B0B0B0>“Hello”</color>", Hover(sign));
        sign.SetText("Sign");
        Assert.Equal(plain, Hover(sign));
    }

    [Fact]
    public void TappingAnItemSign_HighlightsContainersWithIt_AndLooksAtTheClosest()
    {
        using var d = Set(Configs.HighlightDuration, 1f);
        // Near chest about 5.8 away, far chest about 9.4, empty chest none: both stocked chests
        // get outlines, the empty one does not.
        var sign = Sign(V(0, 5), "Wood");
        var near = Chest(V(3, 0), 2);
        var far = Chest(V(-8, 0), 1);
        var empty = Chest(V(0, -5), 0);
        Tap(sign);
        var outline = near.GetComponent<QuickOutline>();
        Assert.True(outline.Visible);
        Assert.NotNull(far.GetComponent<QuickOutline>());
        Assert.Null(empty.GetComponent<QuickOutline>());
        // With blinking on, the outline is hidden at 0.3 s and visible again at 0.55 s.
        Frame.Run(0.3f);
        Assert.False(outline.Visible);
        Frame.Run(0.25f);
        Assert.True(outline.Visible);
        // The player turns toward the nearer chest; by then the 1 s duration has passed and the
        // outline is gone.
        LooksAt(near.transform.position);
        Assert.Null(near.GetComponent<QuickOutline>());

        // With blinking off the outline stays visible; after a further 0.8 s the duration has run
        // out before the next change.
        using var s = Set(Configs.HighlightBlinkPerSecond, 0f);
        Tap(sign);
        Frame.Run(0.3f);
        Assert.True(near.GetComponent<QuickOutline>().Visible);
        Frame.Run(0.8f);
        using var n = Set(Configs.HighlightDuration, 0f);
        // A zero duration produces no outline, while tapping a plain sign still opens text input.
        Tap(sign);
        Assert.Null(near.GetComponent<QuickOutline>());
        Tap(Place("sign", V(0, -2)).GetComponent<Sign>());
        Assert.True(TextInput.IsVisible());
    }

    [Fact]
    public void WithoutWardAccess_SignsDoNothing()
    {
        var sign = Sign(V(2, 0), "Wood");
        var plain = Place("sign", V(-2, 0)).GetComponent<Sign>();
        var chest = Chest(V(4, 0), 3);
        // A ward created by another player id and enabled: assigning, highlighting, prompts and
        // writing are all blocked, and the sign keeps Wood.
        var ward = Place("guard_stone", V(0, 3));
        ward.GetComponent<Piece>().SetCreator(999);
        ward.GetComponent<PrivateArea>().SetEnabled(true);

        Use(sign, "Stone");
        Assert.Equal("$item_wood", sign.ItemName);
        Assert.Equal("Private zone", Center);
        Tap(sign);
        Assert.Null(chest.GetComponent<QuickOutline>());
        Assert.Equal("Sign\n<color=#B0B0B0>Wood</color>", Hover(sign));
        Tap(plain);
        Assert.False(TextInput.IsVisible());
        Assert.Equal("Sign", Hover(plain));
    }

    [Fact]
    public void TappingAFireWithoutFuel_HighlightsFuel_ThenVanillaRuns()
    {
        var fire = Place("fire_pit", V(2, 0)).GetComponent<Fireplace>();
        var chest = Chest(V(0, -6), 4);
        Chest(V(0, 30), 4);
        // An unfuelled fire highlights the chest about 6.3 away, then the vanilla out-of-fuel
        // message shows and the player turns toward it.
        Tap(fire);
        Assert.NotNull(chest.GetComponent<QuickOutline>());
        Assert.Equal("Out of Wood", Center);
        LooksAt(chest.transform.position);
    }

    [Fact]
    public void AFullFire_SaysSo_AndSkipsVanilla()
    {
        var fire = Place("fire_pit", V(2, 0)).GetComponent<Fireplace>();
        var chest = Chest(V(0, -6), 4);
        // With fuel at 10 the fire reports it is full and no chest is highlighted.
        fire.m_nview.GetZDO().Set(ZDOVars.s_fuel, 10f);
        Tap(fire);
        Assert.Equal("Can't add more Wood", Center);
        Assert.Null(chest.GetComponent<QuickOutline>());
    }

    [Fact]
    public void SignText_LosesTags_GetsItsStyle_AndTheLocalColor()
    {
        var sign = Place("sign", V(2, 0)).GetComponent<Sign>();
        Tap(sign);
        // Markup is stripped; mixed-case text gets SmallCaps and Bold, all-caps text only Bold.
        TextInput.instance.OnEnter("<color=red>Wood</color>");
        Assert.Equal("Wood", sign.GetText());
        Assert.Equal(FontStyles.SmallCaps | FontStyles.Bold, sign.m_textWidget.fontStyle);
        sign.SetText("WOOD");
        Assert.Equal(FontStyles.Bold, sign.m_textWidget.fontStyle);

        // The configured text color applies to a sign placed after a fresh login.
        using var c = Set(Configs.SignTextColor, Color.red);
        GameRunner.LeaveWorld();
        GameRunner.EnterWorld();
        Assert.Equal(Color.red, GameRunner.Place("sign", V(2, 0), Me).GetComponent<Sign>().m_textWidget.color);
    }
}
