/*
 * Declares the mod's BepInEx configuration entries and a few fixed constants under General, Fuel
 * and Input sections. Init binds every entry through DefineConfig with its default, accepted range
 * and description. It has to run before any entry's Value is read, and Plugin.Setup calls it
 * before anything else. Other code reads the entries directly: SignItem and SignPatch use
 * SignDetectRange as the container scan radius around a sign, and SignPatch reads StackableOnly,
 * IgnoredItems and NoRichTextTags to decide how a sign reacts to items and text.
 */
using BepInEx.Configuration;
using UnityEngine;
using BelriRix;
using static BelriRix.Config;

namespace EvsaNex
{
    internal static class Configs
    {
        private enum Sections
        {
            General,
            Fuel,
            Input
        }

        /// <summary>
        /// Upper bound of the Sign Search Radius and default of the Fuel Search Range, so neither
        /// default reaches past this distance.
        /// </summary>
        public const float PlayerDetectRange = 25f;
        public static ConfigEntry<float> SignDetectRange;
        public static ConfigEntry<float> FuelSearchRange;
        public static ConfigEntry<bool> NoRichTextTags;
        public static ConfigEntry<bool> StackableOnly;
        public static ConfigEntry<float> HighlightDuration;
        public static ConfigEntry<float> HighlightBlinkPerSecond;

        public static ConfigEntry<bool> InventorySearchEnabled;
        public static ConfigEntry<KeyCode> InventorySearchMouseKey;
        public static ConfigEntry<GamepadInput> InventorySearchGamepad;

        /// <summary>
        /// Holds prefab names, not display names; SignPatch.UseItem compares them with the item's
        /// prefab name, and a listed item is passed on to vanilla instead of being assigned.
        /// </summary>
        public static ConfigEntry<StringList> IgnoredItems;

        public static ConfigEntry<Color> SignTextColor;

        public const float CheckIfContainerChangedFrequency = 2f;
        public const float LookAnimationTime = 1f;

        public static void Init()
        {
            // Capped at PlayerDetectRange, so the scan circle around a sign is never wider than
            // that 25-unit limit.
            SignDetectRange = DefineConfig(true, "General", "Sign Search Radius", 20f,
                AcceptRange(1f, PlayerDetectRange),
                "Radius of the sign to search for containers.");

            FuelSearchRange = DefineConfig(true, "Fuel", "Fuel Search Range", PlayerDetectRange, 
                AcceptRange(0f, 50f),
                "Range to search when sourcing fuel from containers for lights.");

            SignTextColor = DefineConfig(false, "General", "Sign Text Color", Color.white, null,
                "The color of sign text.  White is selected as the default because it's easier to see in the dark.\n" +
                "NOTE: This is only what you see.  Everyone else sees the default color. (Vanilla: Black)");

            IgnoredItems = DefineConfig(true, "General", "Ignored Items", StringList.Empty, null,
                "Comma separated list of item prefab names that are not assignable to signs.");
                
            HighlightDuration = DefineConfig(true, "General", "Highlight Duration", 10f,
                AcceptRange(0f, 60f),
                "Number of seconds that highlighted objects will persist.  Set to 0 to disable highlighting.");

            HighlightBlinkPerSecond = DefineConfig(true, "General", "Highlight Blinks/Second", 2f,
                AcceptRange(0f, 10f),
                "How many times per second the highlighted objects will blink.  Set to 0 to disable blinking.");

            StackableOnly = DefineConfig(true, "General", "Stackable Items Only", false, null,
                "Only allow stackable items to be assigned to Signs. Otherwise any item can be assigned.");

            // Read by the SignPatch.SetText prefix, which strips tags from the incoming text
            // before vanilla Sign.SetText stores it.
            NoRichTextTags = DefineConfig(true, "Input", "No Rich Text Tags", true, null,
                "Remove Rich Text formatting tags from sign text.  This prevents <color> tag changes, " +
                "but also prevents abuse of <size> tags on multiplayer servers.");

            InventorySearchEnabled = DefineConfig(true, "Input", "Inventory Search", true, null,
                "Search directly from inventory via hotkeys enabled / disable.\n" +
                "Note: Admin can always search from inventory");

            InventorySearchMouseKey = DefineConfig(true, "Input", "Inventory Search - Keyboard/Mouse", KeyCode.Mouse2, null,
                "Keyboard or mouse button to press to search for an item from the inventory UI.");

            InventorySearchGamepad = DefineConfig(true, "Input", "Inventory Search - Gamepad", GamepadInput.LTrigger, null,
                "Gamepad button to press to search for an item from the inventory UI.");
        }
    }
}
