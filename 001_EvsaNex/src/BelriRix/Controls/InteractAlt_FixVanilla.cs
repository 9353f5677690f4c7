/*
 * Rewrites the two rename hints in Tameable.GetHoverText so they name this mod's alt-interact key
 * instead of a vanilla key combination.
 */
using HarmonyLib;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace BelriRix.Controls;
/// <summary>
/// FixVanilla for AltInteract
/// </summary>
[HarmonyPatch]
public static class InteractAlt_FixVanilla {
    /// <summary>
    /// Each Manipulator matches an ldstr whose operand equals the exact vanilla text, and an
    /// unmatched string stays unchanged.
    /// </summary>
    [HarmonyTranspiler]
    [HarmonyPatch(typeof(Tameable), nameof(Tameable.GetHoverText))]
    private static IEnumerable<CodeInstruction> Tameable_GetHoverText_Transpile(IEnumerable<CodeInstruction> codes) {
        // remove vanilla AltKeys from hover text
        return codes
            .Manipulator(ci => ci.Is(OpCodes.Ldstr, "\n[<color=yellow><b>$KEY_AltKeys + $KEY_Use</b></color>] $hud_rename")
                , ci => ci.operand = $"\n[<color=yellow><b>$KEY_{InteractAltButton.Name}</b></color>] $hud_rename")
            .Manipulator(ci => ci.Is(OpCodes.Ldstr, "\n[<color=yellow><b>$KEY_AltPlace + $KEY_Use</b></color>] $hud_rename")
                , ci => ci.operand = $"\n[<color=yellow><b>$KEY_{InteractAltButton.Name}</b></color>] $hud_rename");
    }
}
