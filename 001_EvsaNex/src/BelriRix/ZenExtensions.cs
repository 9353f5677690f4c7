using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using HarmonyLib;
using UnityEngine;

namespace BelriRix;

public static class ZenExtensions
{
    private static readonly Regex RichTextTag = new("<[^<>]+>");
    private static readonly Regex SpriteGlyph = new("<sprite=\"?([^\">]+)\"?>");

    public static string Localize(this string text) => Localization.instance.Localize(text);

    /// <summary>
    /// Writes a gamepad glyph tag in the one form the hover text shows, so localized prompts
    /// compare equal to it: &lt;sprite="A"&gt; and &lt;sprite=A&gt; both become &lt;sprite="A"&gt;.
    /// </summary>
    public static string GlyphFix(this string text) => SpriteGlyph.Replace(text, "<sprite=\"$1\">");

    public static string RegexPattern(this string text) => Regex.Escape(text);

    public static string RemoveRichTextTags(this string text) => RichTextTag.Replace(text ?? string.Empty, string.Empty);

    /// <summary>Swaps Y and Z, for logging positions as map coordinates with the height last.</summary>
    public static Vector3 XZY(this Vector3 v) => new(v.x, v.z, v.y);

    public static float DistanceToSqr(this Vector3 a, Vector3 b) => (a - b).sqrMagnitude;

    public static bool CanAccessWard(this Vector3 position) => PrivateArea.CheckAccess(position, 0f, false);

    /// <summary>With flash, a refused ward flashes and tells the player.</summary>
    public static bool CanAccessWard(this Component component, bool flash = false) =>
        PrivateArea.CheckAccess(component.transform.position, 0f, flash);

    public static bool InRange(this Player player, Component target, float range) =>
        player.transform.position.DistanceToSqr(target.transform.position) < range * range;

    /// <summary>Item name to the count of that item over all its stacks.</summary>
    public static Tally<string> SumItemsByName(this Inventory inventory)
    {
        var tally = new Tally<string>();
        foreach (var item in inventory.GetAllItems())
            tally[item.GetName()] += item.m_stack;
        return tally;
    }

    /// <summary>Short quantity label: 9999 stays whole, 12345 reads 12k and 3456789 reads 3M.</summary>
    public static string ToHumanString(this int value) => Math.Abs(value) switch
    {
        < 10_000 => value.ToString(),
        < 1_000_000 => $"{value / 1_000}k",
        _ => $"{value / 1_000_000}M"
    };

    public static string GetName(this ItemDrop item) => item.m_itemData.GetName();
    public static Sprite GetIcon(this ItemDrop item) => item.m_itemData.GetIcon();
    public static string GetPrefabName(this ItemDrop item) => Utils.GetPrefabName(item.gameObject);
    public static int GetStableHashCode(this ItemDrop item) => item.GetPrefabName().GetStableHashCode();

    public static string GetName(this ItemDrop.ItemData item) => item.m_shared.m_name;
    public static string GetPrefabName(this ItemDrop.ItemData item) => item.m_dropPrefab ? Utils.GetPrefabName(item.m_dropPrefab) : string.Empty;
    public static bool IsStackable(this ItemDrop.ItemData item) => item.m_shared.m_maxStackSize > 1;

    /// <summary>No more fuel fits.</summary>
    public static bool IsFuelDaysFull(this Fireplace fireplace) =>
        Mathf.CeilToInt(fireplace.m_nview.GetZDO().GetFloat(ZDOVars.s_fuel)) >= fireplace.m_maxFuel;

    /// <summary>Applies change to each instruction that matches, and passes every instruction on.</summary>
    public static IEnumerable<CodeInstruction> Manipulator(this IEnumerable<CodeInstruction> codes,
        Func<CodeInstruction, bool> match, Action<CodeInstruction> change)
    {
        foreach (var code in codes)
        {
            if (match(code))
                change(code);
            yield return code;
        }
    }
}
