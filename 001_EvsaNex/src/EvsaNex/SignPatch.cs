/*
 * Harmony patches that route vanilla Sign hover text, interaction and item use through the sign's
 * SignItem. Each of those prefixes gets the component with SignItem.Lookup. It then either fills
 * __result itself and returns false, or returns true so vanilla runs. The UpdateText postfix and
 * the void SetText prefix only adjust the font style and the incoming text, and vanilla continues
 * after them.
 */
using System;
using System.Text;
using BepInEx;
using HarmonyLib;
using TMPro;
using BelriRix;

namespace EvsaNex
{
    /// <summary>
    /// Prefixes replace vanilla behaviour by returning false.
    /// </summary>
    [HarmonyPatch(typeof(Sign))]
    internal static class SignPatch
    {
        /// <summary>
        /// One builder shared by all hover-text calls; it is cleared at the start of each one.
        /// </summary>
        private static readonly StringBuilder Sb = new();

        /// <summary>
        /// Counts as assigned only if the text is not blank after removing tags and differs from
        /// the default text; for example, text that is only spaces returns false.
        /// </summary>
        private static bool HasTextAssigned(this Sign self)
        {
            var text = self.GetText().RemoveRichTextTags();
            return !text.IsNullOrWhiteSpace() && text != self.m_defaultText;
        }

        [HarmonyPrefix]
        [HarmonyPatch(nameof(Sign.GetHoverText))]
        private static bool GetHoverText(Sign __instance, ref string __result)
        {
            if (!ZenPlugin.Initialized)
                return true; // break menus

            Sb.Clear();

            Sb.Append(__instance.m_name);
            var comp = SignItem.Lookup(__instance);

            // Uses Mode, which Update sets each frame, so the hover text follows the layout
            // currently shown.
            switch (comp.Mode)
            {
                case SignItem.ViewMode.Normal:
                    if (__instance.CanAccessWard())
                    {
                        Sb.Append("\n" + UI.PromptInteract + " $piece_sign_input");
                        Sb.Append("\n" + UI.PromptUseItem + " $hud_switchitem");
                    }

                    if (HasTextAssigned(__instance))
                    {
                        var text = __instance.GetText().RemoveRichTextTags();
                        Sb.Append($"\n<color={UIColor.MinorInfo}>“{text}”</color>");
                    }

                    break;
                case SignItem.ViewMode.ItemQty:
                    var itemName = comp.ItemName;
                    if (!__instance.CanAccessWard())
                    {
                        Sb.Append($"\n<color={UIColor.MinorInfo}>{itemName}</color>");
                    }
                    else
                    {
                        Sb.Append("\n" + UI.PromptInteract + " Find");
                        Sb.Append("\n" + UI.PromptUseItem + " $hud_switchitem");
                        Sb.Append($"\n<color={UIColor.MinorInfo}>{itemName}</color>");

                        // Only large counts are appended, with n0 group separators; for example,
                        // 12345 shows as 12,345 in an English culture.
                        if (comp.ItemQty >= 10_000)
                            Sb.Append($"<color={UIColor.MinorInfo}>  {comp.ItemQty:n0}</color>");
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Localize resolves the $ tokens appended above, such as $hud_switchitem.
            __result = Sb.ToString().Localize();
            return false;
        }

        [HarmonyPrefix]
        [HarmonyPatch(nameof(Sign.Interact))]
        public static bool Interact(Sign __instance, ref bool __result, Humanoid character,
            bool hold, bool alt)
        {
            var comp = SignItem.Lookup(__instance);

            // Without ward access the interaction is consumed with a false result and vanilla
            // never runs.
            if (!__instance.CanAccessWard())
            {
                __result = false;
                return false;
            }

            // Signs without an item keep vanilla interaction, which opens text input.
            if (!comp.IsAssignedItem)
            {
                __result = true;
                return true;
            }

            // interacting with item:
            // cancel double-search, result shows click to search, click again to search additional
            if (!hold)
            {
                // Searches the watched containers for the assigned item within SignDetectRange
                // around the sign, then calls LookAtClosest on the result.
                Search.Find(ContainerWatcher.All, comp.ItemName, comp.transform.position, Configs.SignDetectRange.Value,
                    true, true);
                Search.Result.LookAtClosest();
            }

            __result = false;
            return false;
        }

        // assign new item to sign or remove if same
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Sign.UseItem))]
        [HarmonyPriority(Priority.VeryLow)]
        private static bool UseItem(Sign __instance, bool __runOriginal, ref bool __result, ItemDrop.ItemData item)
        {
            if (!__runOriginal)
                return false; // this is the post function.  The patch function already ran and doesn't get to run

            // Rejected items return true, so vanilla handles them.
            if (Configs.StackableOnly.Value && !item.IsStackable())
            {
                Log.Info($"Configured to only allow stackable items");
                return true;
            }

            // Compared by prefab name, matching how IgnoredItems is described.
            if (Configs.IgnoredItems.Value.Contains(item.GetPrefabName()))
            {
                Log.Info($"Configured to explicitly ignore assignment of: {item.GetPrefabName()}");
                return true;
            }

            // Set before the ward check, so a use blocked by the ward still reports as handled and
            // vanilla is skipped.
            __result = true;

            if (!__instance.CanAccessWard(true))
                return false;

            var comp = SignItem.Lookup(__instance);
            // Compares display names: using the item already on the sign clears it, and any other
            // item replaces it.
            if (comp.ItemName == item.GetName())
                comp.ResetSign();
            else
                comp.AssignItem(item);
            return false;
        }

        // small caps when the sign text starts with a capitalized word
        [HarmonyPostfix]
        [HarmonyPatch(nameof(Sign.UpdateText))]
        private static void UpdateText(Sign __instance)
        {
            var text = __instance.m_textWidget;
            var str = text.text ?? "";
            // For example, "Wood" gets small caps, while "WOOD" and "a" stay plain bold.
            if (str.Length >= 2 && char.IsUpper(str[0]) && char.IsLower(str[1]))
                text.fontStyle = FontStyles.SmallCaps | FontStyles.Bold;
            else
                text.fontStyle = FontStyles.Bold;
        }

        /// <summary>
        /// A ref parameter, so the stripped text replaces the argument before vanilla stores it.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Sign.SetText))]
        private static void SetText(Sign __instance, ref string text)
        {
            if (Configs.NoRichTextTags.Value) // no bigtext bullying etc, plus makes the sign reset effect possible
                text = text.RemoveRichTextTags();
        }
    }
}
