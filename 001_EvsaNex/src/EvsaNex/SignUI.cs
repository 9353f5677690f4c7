using HarmonyLib;
using TMPro;
using UnityEngine;
using BelriRix;

namespace EvsaNex;

/// <summary>
/// Inventory Search: the button that searches nearby containers for the item under the pointer in
/// the inventory, and its key hint there.
/// </summary>
[HarmonyPatch]
internal static class SignUI
{
    private static readonly ActionString InventorySearchButton = new("EvsaNex_InventorySearch");

    /// <summary>Binds the button to the configured mouse key and gamepad button.</summary>
    public static void RegisterInputs()
    {
        InventorySearchButton.RemoveButtons();
        InventorySearchButton.AddButton(Configs.InventorySearchMouseKey.Value);
        InventorySearchButton.AddButton(Configs.InventorySearchGamepad.Value);
    }

    /// <summary>Adds the Inventory Search hint to the inventory's key hints, copying a vanilla hint.</summary>
    public static void CreateKeyHints()
    {
        var hints = GetKeyHints(HintType.Inventory);
        if (!hints || hints.transform.childCount == 0 || hints.transform.Find(InventorySearchButton.Name))
            return;

        var hint = Object.Instantiate(hints.transform.GetChild(0).gameObject, hints.transform);
        hint.name = InventorySearchButton.Name;
        hint.GetComponentInChildren<TMP_Text>(true).text =
            $"[<color=yellow><b>$KEY_{InventorySearchButton.Name}</b></color>] Search".Localize();
    }

    private static GameObject GetKeyHints(HintType type)
    {
        var keyHints = KeyHints.instance;
        if (!keyHints)
            return null;
        return type switch
        {
            HintType.Build => keyHints.m_buildHints,
            HintType.Combat => keyHints.m_combatHints,
            HintType.Bow => keyHints.m_bowHints,
            HintType.Inventory => keyHints.m_inventoryHints,
            HintType.Barber => keyHints.m_barberHints,
            HintType.Fishing => keyHints.m_fishingHints,
            HintType.Radial => keyHints.m_radialHints,
            _ => null
        };
    }

    /// <summary>Admins can always search; other players only with Inventory Search on.</summary>
    [HarmonyPostfix]
    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.Update))]
    private static void InventoryGui_Update(InventoryGui __instance)
    {
        if (!InventoryGui.IsVisible() || !ZInput.GetButtonDown(InventorySearchButton))
            return;
        if (!Configs.InventorySearchEnabled.Value && !ZNet.instance.LocalPlayerIsAdminOrHost())
            return;

        var grid = __instance.m_playerGrid;
        var element = grid.GetHoveredElement();
        var item = element == null ? null : grid.GetInventory().GetItemAt(element.m_pos.x, element.m_pos.y);
        if (item == null || !Player.m_localPlayer)
            return;

        Search.Find(ContainerWatcher.All, item.GetName(), Player.m_localPlayer.transform.position, Configs.PlayerDetectRange);
        Search.Result.LookAtClosest();
    }
}
