/*
 * Adds an alt-interact control: Q on keyboard and a swapped left bumper or trigger on gamepad.
 * Player.Update checks it right after each UpdateStats call and calls Player.Interact with alt set
 * when the hovered object's hover text shows the alt prompt. Transpilers send three game calls
 * through static intercepts. Interact_Intercept records the time of each alt interaction in
 * _lastInteractTime, and SetCrouch_Intercept reads it to drop gamepad crouch requests for half a
 * second afterwards. CreateInteractAlt must run before input registration and reports whether it
 * did the setup.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using BelriRix;

namespace BelriRix.Controls;

/// <summary>
/// AltInteract hotkey to prompt examine
/// </summary>
[HarmonyPatch]
internal static class InteractAltButton {
    public const string Name = "BelriRix_InteractAltButton";
    public const string Label = "Alt interact";

    private static float _lastInteractTime;

    /// <summary>
    /// A button def with KeyCode.None serves as a marker, so a second call finds it and returns
    /// false without subscribing the handler again.
    /// </summary>
    internal static bool CreateInteractAlt() {
        var btn_init = new ActionString("Initialized_CreateInteractAlt");
        if (ZInput.instance.GetButtonDef(btn_init.Name) != null) {
            return false;
        }
        btn_init.AddButton(KeyCode.None);

        // Runs on every input registration, and clearing InteractAlt's buttons first keeps
        // repeated registrations from stacking bindings.
        ZenPlugin.Instance.RegisterInputs += () => {
            Log.Message("Register Inputs: InteractAlt", "CreateInteractAlt");

            ControlInputs.InteractAlt.RemoveButtons();

            // The Alternative1 layout uses the swapped left trigger, and every other layout uses
            // the swapped left bumper.
            var modButton = ZInput.InputLayout == InputLayout.Alternative1
                ? ControlInputs.TriggerSwappedL
                : ControlInputs.BumperSwappedL;
            ControlInputs.InteractAlt.AddButton(modButton);

            // If AutoRun is bound to a path ending in Q (case-insensitive), it moves to Backslash
            // so Q belongs to alt interact alone.
            if (ZInput.instance.GetButtonDef("AutoRun").GetActionPath().ToUpper().EndsWith("Q")) {
                ZInput.instance.GetButtonDef("AutoRun").RemapTo(KeyCode.Backslash);
            }
            ControlInputs.InteractAlt.AddButton(KeyCode.Q);
        };

        return true;
    }

    // Trampolines
    [HarmonyTranspiler]
    [HarmonyPatch(typeof(Player), nameof(Player.SetControls))]
    private static IEnumerable<CodeInstruction> Player_SetControls_Transpile(IEnumerable<CodeInstruction> codes) {
        // Every SetCrouch call inside SetControls becomes a static call, and the player reference
        // already on the stack becomes the intercept's first argument.
        var set_crouch = AccessTools.Method(typeof(Character), nameof(Character.SetCrouch));
        var intercept = AccessTools.Method(typeof(InteractAltButton), nameof(SetCrouch_Intercept));
        return Transpilers.MethodReplacer(codes, set_crouch, intercept);
    }

    private static void SetCrouch_Intercept(Player player, bool crouch) {
        // Example: an alt interaction at Time.time 10.0 makes a crouch request at 10.3 become
        // false, while one at 10.6 passes.
        if (crouch && ZInput.IsGamepadActive() && ZInput.InputLayout != InputLayout.Default) {
            if (player.IsHoveringValidObject()) {
                // don't unsheathe
                crouch = false;
            }
            else if (Time.time < _lastInteractTime + 0.5f) {
                // don't unsheath after canceling
                crouch = false;
            }
        }

        player.SetCrouch(crouch);
    }

    [HarmonyTranspiler]
    [HarmonyPatch(typeof(Player), nameof(Player.Interact))]
    private static IEnumerable<CodeInstruction> Player_Interact_Transpile(IEnumerable<CodeInstruction> codes) {
        // The intercept takes the Interactable as its first parameter, matching the instance that
        // the replaced interface call had on the stack.
        var self = AccessTools.Method(typeof(Interactable), nameof(Interactable.Interact));
        var intercept = AccessTools.Method(typeof(InteractAltButton), nameof(Interact_Intercept));
        return Transpilers.MethodReplacer(codes, self, intercept);
    }

    private static bool Interact_Intercept(Interactable self, Humanoid user, bool hold, bool alt) {
        if (alt) {
            // Only alt interactions set the time that SetCrouch_Intercept checks.
            _lastInteractTime = Time.time;
        }
        return self.Interact(user, hold, alt);
    }

    [HarmonyTranspiler]
    [HarmonyPatch(typeof(Player), nameof(Player.Update))]
    private static IEnumerable<CodeInstruction> Player_Update_Transpile_HandleAltInteract(IEnumerable<CodeInstruction> codes) {
        // Swapping the UpdateStats call runs CheckForInteraction once per Player.Update, right
        // after the stats update.
        var updateStat = AccessTools.Method(typeof(Player), nameof(Player.UpdateStats));
        var intercept = AccessTools.Method(typeof(InteractAltButton), nameof(Player_UpdateStats_Intercept));
        return Transpilers.MethodReplacer(codes, updateStat, intercept);
    }

    private static void Player_UpdateStats_Intercept(Player player) {
        player.UpdateStats();
        CheckForInteraction(player);
    }

    /// <summary>
    /// The player must be idle, with no open UI or radial menu, no teleport, death, dodge, running
    /// or movement input, and must be hovering an object with an alt prompt.
    /// </summary>
    private static void CheckForInteraction(Player player) {
        if (UI.IsOpen)
            return;

        if (Hud.InRadial())
            return;

        if (player.IsTeleporting() || player.IsDead() || player.InDodge() || player.IsRunning())
            return;

        if (player.GetMoveDir() != Vector3.zero)
            return;

        if (!player.IsHoveringValidObject())
            return;

        // The first frame of a press sends one interaction without hold and returns, so the hold
        // branch never fires in that frame.
        if (ZInput.GetButtonDown(ControlInputs.InteractAlt)) {
            player.Interact(player.m_hovering, false, true);
            return;
        }
        // After 0.3 s held, every frame sends a hold interaction, so a 1 s hold gives one tap and
        // then continuous holds.
        if (ZInput.GetButton(ControlInputs.InteractAlt) && ZInput.GetButtonPressedTimer(ControlInputs.InteractAlt) > 0.3f) {
            player.Interact(player.m_hovering, true, true);
            return;
        }
    }

    private static bool IsHoveringValidObject(this Player player) {
        // An object counts only if the hover name text shows the localized alt prompt after
        // GlyphFix.
        if (!player.m_hovering || Hud.instance.m_hoverName.text.IsNullOrWhiteSpace())
            return false;

        if (!Hud.instance.m_hoverName.text.Contains(UI.PromptInteractAlt.Localize().GlyphFix()))
            return false;

        return true;
    }

    public static string InsertButtonText(string hoverText, string label) {
        // With Multiline, each line that starts with the interact prompt pattern keeps its text
        // and gains a following line of the alt prompt and the label.
        var hasInteractRegex = "^(" + UI.PromptInteract.RegexPattern() + ".*)$";
        var interactAltText = UI.PromptInteractAlt + " " + label;
        return Regex.Replace(hoverText, hasInteractRegex, "$1\n" + interactAltText, RegexOptions.Multiline);
    }
}
