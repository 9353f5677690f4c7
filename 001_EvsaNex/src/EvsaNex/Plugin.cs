/*
 * Plugin entry point that fills in ZenPlugin's lifecycle hooks for this mod. Setup initialises
 * configuration and subscribes SignUI's input registration. WorldStart prepares outline materials,
 * clears previous search state, then attaches SignItem structures before starting container
 * watching and key hints. Shutdown unloads assets and tears down sign and container state.
 */
using BepInEx;
using Jotunn.Utils;

namespace EvsaNex
{
    // common sign mods
    [BepInIncompatibility("AuthorOne_ColorfulSigns")] // same assets
    [BepInIncompatibility("authortwo.AdvancedSigns")] // multiple items
    [BepInIncompatibility("authorthree.valheim.comfysigns")] // no wind
    [BepInIncompatibility("AuthorFour.SignsMod")] // multiple items

    [BepInPlugin(PluginID, PluginName, PluginVersion)]
    [BepInDependency(JotunnLib.ModGuid, BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.ClientMustHaveMod, VersionStrictness.Minor)]
    internal class Plugin : BelriRix.ZenPlugin
    {
        public const string PluginID = "RenvoTro.EvsaNex";
        public const string PluginName = "EvsaNex";
        /// <summary>
        /// Jotunn compares this version with Minor strictness, as declared in the
        /// NetworkCompatibility attribute above.
        /// </summary>
        public const string PluginVersion = "1.0.5";

        protected override void Setup()
        {
            // Config entries are bound here, before any world-start code reads their values.
            Configs.Init();
            RegisterInputs += SignUI.RegisterInputs;
        }

        protected override void TitleScene(bool isFirstBoot) { }

        protected override void WorldStart()
        {
            QuickOutline.InitMaterials();
            Search.Reset();
            // Does nothing when PrefabInit.SignInit fails; otherwise it also equips signs that
            // already exist in the scene.
            SignItem.Init();
            ContainerWatcher.Init();
            SignUI.CreateKeyHints();
        }

        protected override void Shutdown()
        {
            Assets.Unload();
            // Clears SignItem's static caches and destroys every SignItem component.
            SignItem.Shutdown();
            ContainerWatcher.Shutdown();
        }
    }
}
