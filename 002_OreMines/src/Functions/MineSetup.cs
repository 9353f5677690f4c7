/*
 * Defines sixteen ore-mine locations, their creature spawners, four boss-dropped door keys and a
 * few effect prefabs, all loaded from one asset bundle, then shapes what the mines give and how
 * they behave once placed in a world. Init runs first: it loads each prefab into a static field
 * and wraps it in a Location that carries its placement rules. When the game's ZNetScene wakes,
 * InitMine goes back to those same stored prefabs to rewrite vein drop tables and assign door
 * keys, and it hooks config events so later drop-range edits reach the prefabs. While the game
 * runs, the LocationProxy patch keeps a day stamp and one roll per vein in each mine's ZDO,
 * removes veins that lost their roll, and can rebuild a mine after a set number of days. The two
 * Door.Interact patches work as a pair to take a key from whoever opens a mine door. Init must run
 * before the first ZNetScene.Awake, because InitMine reads the static prefab fields that Init
 * fills.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using LocationManager;
using UnityEngine;
using static Heightmap;
using ItemManager;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace OreMines.Functions
{
    /// <summary>
    /// The class-level HarmonyPatch attribute marks this static type as a patch container, so the
    /// target of each patch comes from the attributes on the methods below. The only state is the
    /// set of static fields, filled once by Init and then read by the patch methods.
    /// </summary>
    [HarmonyPatch]
    public static class MineSetup
    {
        /// <summary>
        /// Set once in Init and used for every LoadAsset, for the four key Items and for the effect
        /// prefabs. It stays null until Init runs, so nothing that reads it can come before Init.
        /// </summary>
        private static AssetBundle _mineBundle;
        /// <summary>
        /// Each prefab field keeps the object Init loaded from the bundle, so the matching InitMine
        /// helper edits components on that same prefab and not on a spawned copy. Both flint
        /// prefabs have their DropOnDestroyed tables rewritten, and no door key is set on them.
        /// </summary>
        private static GameObject _flintMine01;
        /// <summary>
        /// The second flint variant, placed with BiomeArea.Edge where the first uses Median. It
        /// shares the flint drop config entries with the first variant.
        /// </summary>
        private static GameObject _flintMine02;
        /// <summary>
        /// The copper pair's veins are MineRock components with a copper-and-stone table. Their
        /// doors get BOM_EikthyrKey.
        /// </summary>
        private static GameObject _copperMine01;
        private static GameObject _copperMine02;
        /// <summary>
        /// The tin pair is handled like flint, through DropOnDestroyed, but unlike flint its doors
        /// also get BOM_EikthyrKey.
        /// </summary>
        private static GameObject _tinMine01;
        private static GameObject _tinMine02;
        /// <summary>
        /// The coal pair uses DropOnDestroyed veins. Its doors take CryptKey, a prefab looked up by
        /// name and not one of the keys created in Init.
        /// </summary>
        private static GameObject _coalMine01;
        private static GameObject _coalMine02;
        /// <summary>
        /// The iron pair uses MineRock veins with an ore weight of 0.65. Its doors take CryptKey,
        /// the same key as the coal pair.
        /// </summary>
        private static GameObject _ironMine01;
        private static GameObject _ironMine02;
        /// <summary>
        /// The silver pair uses MineRock veins with an ore weight of 0.65. Its doors take
        /// BOM_BonemassKey.
        /// </summary>
        private static GameObject _silverMine01;
        private static GameObject _silverMine02;
        /// <summary>
        /// The black-metal pair uses MineRock veins that drop BlackMetalScrap. Its doors take
        /// BOM_CrystalKey.
        /// </summary>
        private static GameObject _blackMetalMine01;
        private static GameObject _blackMetalMine02;
        /// <summary>
        /// The flametal pair uses MineRock veins that drop FlametalOreNew. Its doors take
        /// BOM_LavaKey.
        /// </summary>
        private static GameObject _flametalMine01;
        private static GameObject _flametalMine02;

        /// <summary>
        /// Must run before the first ZNetScene.Awake. The postfix on Awake calls InitMine, which
        /// dereferences the prefab fields set here and looks up the key prefabs by the names
        /// registered here. The steps go in this order: bundle, sixteen locations with their
        /// spawners, an extra shader-only asset, keys, then effect prefabs.
        /// </summary>
        public static void Init()
        {
            // Every LoadAsset, Item and RegisterPrefab call below reads from the bundle returned
            // here, so this call has to come first.
            _mineBundle = Location.PrefabManager.RegisterAssetBundle("minebundle", "assets");
            // Set before any Location below is constructed, so the value is already in place for
            // all sixteen.
            Location.ConfigurationEnabled = false;

            // Register Flint Mines
            _flintMine01 = _mineBundle.LoadAsset<GameObject>("BOM_FlintMine01");
            // Fields shared by all sixteen Locations: CanSpawn and ClearArea true, Count 70,
            // Rotation.Slope, HeightDelta 0 to 40 and a SpawnDistance upper bound of 10000.
            // GroupName "OreMines" must stay equal to the literal that Mine compares against, or
            // the door and vein patches stop recognising these locations. This flint variant uses
            // Meadows, the Median area, ForestThreshold 0 to 1, altitude 0.5 to 150 and 400
            // between group members.
            Location _flintMineLocation01 = new Location(_flintMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Meadows,
                SpawnArea = BiomeArea.Median,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 1f),
                SpawnAltitude = new Range(0.5f, 150f),
                SpawnDistance = new Range(400f, 10000f)
            };
            // Each loaded prefab goes through ShaderReplacer straight after its Location is built.
            // That happens in Init, before InitMine or any spawn touches the prefab.
            ShaderReplacer.Replace(_flintMine01);
            // In each CreatureSpawner.Add call, the first string is the spawner key and the second
            // is the creature prefab it is given. Keys are written exactly as they appear, spaces
            // and parentheses included, as in "ExteriorSpawner_Neck (1)". This mine binds ten
            // interior keys and four exterior keys, and every one of them gets Neck.
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck2", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck3", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck4", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck5", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck6", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck7", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck8", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck9", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("Spawner_Neck10", "Neck");
            // The four exterior keys follow the naming pattern of a bare name, then " (1)", " (2)"
            // and " (3)". Most mines below repeat this pattern.
            _flintMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Neck", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Neck (1)", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Neck (2)", "Neck");
            _flintMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Neck (3)", "Neck");

            // Placement matches the first flint mine except that SpawnArea is Edge. The two
            // variants therefore differ in where they may go, not in biome or distance.
            _flintMine02 = _mineBundle.LoadAsset<GameObject>("BOM_FlintMine02");
            Location _flintMineLocation02 = new Location(_flintMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Meadows,
                SpawnArea = BiomeArea.Edge,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 1f),
                SpawnAltitude = new Range(0.5f, 150f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_flintMine02);
            // The ten interior keys are the same as in the first flint mine and also get Neck.
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck2", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck3", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck4", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck5", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck6", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck7", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck8", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck9", "Neck");
            _flintMineLocation02.CreatureSpawner.Add("Spawner_Neck10", "Neck");
            // Here the exterior slots get Boar instead of Neck, which is the only creature
            // difference between the two flint mines.
            _flintMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Boar", "Boar");
            _flintMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Boar (1)", "Boar");
            _flintMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Boar (2)", "Boar");
            _flintMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Boar (3)", "Boar");

            // The copper pair moves to BlackForest and widens ForestThreshold to 0 to 3. The other
            // values match the flint mines.
            _copperMine01 = _mineBundle.LoadAsset<GameObject>("BOM_CopperMine01");
            Location _copperMineLocation01 = new Location(_copperMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.BlackForest,
                SpawnArea = BiomeArea.Median,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 150f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_copperMine01);
            // This mine has eighteen interior Skeleton keys, numbered 1 to 18 with the first
            // unnumbered.
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton2", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton3", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton4", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton5", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton6", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton7", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton8", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton9", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton10", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton11", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton12", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton13", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton14", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton15", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton16", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton17", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("Spawner_Skeleton18", "Skeleton");
            // Four exterior Skeleton keys, so this mine has twenty-two Skeleton spawners in all.
            _copperMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton (1)", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton (2)", "Skeleton");
            _copperMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton (3)", "Skeleton");

            // This is the same as the first copper mine apart from the Edge spawn area.
            _copperMine02 = _mineBundle.LoadAsset<GameObject>("BOM_CopperMine02");
            Location _copperMineLocation02 = new Location(_copperMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.BlackForest,
                SpawnArea = BiomeArea.Edge,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 150f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_copperMine02);
            // Sixteen interior Skeleton keys here against eighteen in the first copper mine,
            // followed by the same four exterior keys.
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton2", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton3", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton4", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton5", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton6", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton7", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton8", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton9", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton10", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton11", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton12", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton13", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton14", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton15", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("Spawner_Skeleton16", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton (1)", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton (2)", "Skeleton");
            _copperMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton (3)", "Skeleton");

            // Tin uses the same BlackForest placement as copper, with the Median area for this
            // variant.
            _tinMine01 = _mineBundle.LoadAsset<GameObject>("BOM_TinMine01");
            Location _tinMineLocation01 = new Location(_tinMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.BlackForest,
                SpawnArea = BiomeArea.Median,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 150f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_tinMine01);
            // Twenty interior Skeleton keys, the most of any BlackForest mine in this method.
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton2", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton3", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton4", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton5", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton6", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton7", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton8", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton9", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton10", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton11", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton12", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton13", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton14", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton15", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton16", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton17", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton18", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton19", "Skeleton");
            _tinMineLocation01.CreatureSpawner.Add("Spawner_Skeleton20", "Skeleton");
            // Three exterior slots get Greydwarf. The fourth, on the next lines, gets a different
            // creature.
            _tinMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Greydwarf", "Greydwarf");
            _tinMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Greydwarf (1)", "Greydwarf");
            _tinMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Greydwarf (2)", "Greydwarf");
            // The last exterior key uses its own spelling and is bound to Greydwarf_Elite, so this
            // mine mixes two exterior creatures.
            _tinMineLocation01.CreatureSpawner.Add("ExteriorSpawner_GreydwarfElite(3)", "Greydwarf_Elite");

            // Same as the first tin mine except for the Edge area.
            _tinMine02 = _mineBundle.LoadAsset<GameObject>("BOM_TinMine02");
            Location _tinMineLocation02 = new Location(_tinMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.BlackForest,
                SpawnArea = BiomeArea.Edge,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 150f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_tinMine02);
            // Eighteen interior Skeleton keys, two fewer than in the first tin mine.
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton2", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton3", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton4", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton5", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton6", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton7", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton8", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton9", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton10", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton11", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton12", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton13", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton14", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton15", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton16", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton17", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("Spawner_Skeleton18", "Skeleton");
            _tinMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Greydwarf", "Greydwarf");
            _tinMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Greydwarf (1)", "Greydwarf");
            _tinMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Greydwarf (2)", "Greydwarf");
            // The fourth exterior slot here gets Greydwarf_Shaman where the first tin mine uses
            // Greydwarf_Elite.
            _tinMineLocation02.CreatureSpawner.Add("ExteriorSpawner_GreydwarfShaman (3)", "Greydwarf_Shaman");

            // The two biomes are joined with the bitwise OR, so the value carries both Swamp and
            // Mountain. Coal also lowers the group spacing to 300 and raises the altitude ceiling
            // to 1000.
            _coalMine01 = _mineBundle.LoadAsset<GameObject>("BOM_CoalMine01");
            Location _coalMineLocation01 = new Location(_coalMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Swamp | Heightmap.Biome.Mountain,
                SpawnArea = BiomeArea.Median,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 300f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_coalMine01);
            // Sixteen interior Skeleton keys plus the four exterior ones below, all Skeleton.
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton2", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton3", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton4", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton5", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton6", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton7", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton8", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton9", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton10", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton11", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton12", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton13", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton14", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton15", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("Spawner_Skeleton16", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton (1)", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton (2)", "Skeleton");
            _coalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Skeleton (3)", "Skeleton");

            // Same as the first coal mine except for the Edge area.
            _coalMine02 = _mineBundle.LoadAsset<GameObject>("BOM_CoalMine02");
            Location _coalMineLocation02 = new Location(_coalMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Swamp | Heightmap.Biome.Mountain,
                SpawnArea = BiomeArea.Edge,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 300f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_coalMine02);
            // Twenty-four interior Skeleton keys. The second iron mine is the only other mine with
            // that many interior spawners.
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton2", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton3", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton4", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton5", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton6", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton7", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton8", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton9", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton10", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton11", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton12", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton13", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton14", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton15", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton16", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton17", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton18", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton19", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton20", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton21", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton22", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton23", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("Spawner_Skeleton24", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton (1)", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton (2)", "Skeleton");
            _coalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Skeleton (3)", "Skeleton");

            // Iron pairs Swamp with Plains and goes back to 400 between group members, keeping the
            // 1000 altitude ceiling.
            _ironMine01 = _mineBundle.LoadAsset<GameObject>("BOM_IronMine01");
            Location _ironMineLocation01 = new Location(_ironMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Swamp | Heightmap.Biome.Plains,
                SpawnArea = BiomeArea.Median,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_ironMine01);
            // Twenty interior Draugr keys, followed by four exterior keys that are also Draugr.
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr2", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr3", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr4", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr5", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr6", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr7", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr8", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr9", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr10", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr11", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr12", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr13", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr14", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr15", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr16", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr17", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr18", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr19", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("Spawner_Draugr20", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Draugr", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Draugr (1)", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Draugr (2)", "Draugr");
            _ironMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Draugr (3)", "Draugr");

            // Same as the first iron mine except for the Edge area.
            _ironMine02 = _mineBundle.LoadAsset<GameObject>("BOM_IronMine02");
            Location _ironMineLocation02 = new Location(_ironMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Swamp | Heightmap.Biome.Plains,
                SpawnArea = BiomeArea.Edge,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_ironMine02);
            // Twenty-four interior Draugr keys, four more than the first iron mine.
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr2", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr3", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr4", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr5", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr6", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr7", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr8", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr9", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr10", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr11", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr12", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr13", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr14", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr15", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr16", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr17", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr18", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr19", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr20", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr21", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr22", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr23", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("Spawner_Draugr24", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Draugr", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Draugr (1)", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Draugr (2)", "Draugr");
            _ironMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Draugr (3)", "Draugr");

            // Both silver mines use identical placement, with BiomeArea.Everything instead of a
            // Median/Edge split. They are Mountain only, with ForestThreshold 0 to 1, 300 between
            // group members and a SpawnDistance floor of 350.
            _silverMine01 = _mineBundle.LoadAsset<GameObject>("BOM_SilverMine01");
            Location _silverMineLocation01 = new Location(_silverMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Mountain,
                SpawnArea = BiomeArea.Everything,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 300f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 1f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(350f, 10000f)
            };
            ShaderReplacer.Replace(_silverMine01);
            // The keys are named Spawner_Fenring, but the creature bound to them is Ulv. The
            // second argument decides what spawns, not the key name. There are twenty of them.
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring2", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring3", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring4", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring5", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring6", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring7", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring8", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring9", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring10", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring11", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring12", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring13", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring14", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring15", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring16", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring17", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring18", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring19", "Ulv");
            _silverMineLocation01.CreatureSpawner.Add("Spawner_Fenring20", "Ulv");
            // The four exterior keys get Wolf.
            _silverMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Wolf", "Wolf");
            _silverMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Wolf (1)", "Wolf");
            _silverMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Wolf (2)", "Wolf");
            _silverMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Wolf (3)", "Wolf");

            // Placement here is identical to the first silver mine in every field, so only the
            // prefab and its spawner count differ.
            _silverMine02 = _mineBundle.LoadAsset<GameObject>("BOM_SilverMine02");
            Location _silverMineLocation02 = new Location(_silverMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Mountain,
                SpawnArea = BiomeArea.Everything,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 300f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 1f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(350f, 10000f)
            };
            ShaderReplacer.Replace(_silverMine02);
            // Sixteen interior Ulv keys against twenty in the first silver mine.
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring2", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring3", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring4", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring5", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring6", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring7", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring8", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring9", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring10", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring11", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring12", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring13", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring14", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring15", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("Spawner_Fenring16", "Ulv");
            _silverMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Wolf", "Wolf");
            _silverMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Wolf (1)", "Wolf");
            _silverMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Wolf (2)", "Wolf");
            _silverMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Wolf (3)", "Wolf");

            // Black metal pairs Mistlands with Plains through the bitwise OR, with 400 between
            // group members and the 1000 altitude ceiling.
            _blackMetalMine01 = _mineBundle.LoadAsset<GameObject>("BOM_BlackMetalMine01");
            Location _blackMetalMineLocation01 = new Location(_blackMetalMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Mistlands | Heightmap.Biome.Plains,
                SpawnArea = BiomeArea.Median,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_blackMetalMine01);
            // Eighteen interior Goblin keys.
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin2", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin3", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin4", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin5", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin6", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin7", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin8", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin9", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin10", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin11", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin12", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin13", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin14", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin15", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin16", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin17", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("Spawner_Goblin18", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Goblin", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Goblin (1)", "Goblin");
            _blackMetalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_Goblin (2)", "Goblin");
            // Three exterior slots are Goblin and the fourth is GoblinBrute.
            _blackMetalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_GoblinBrute (3)", "GoblinBrute");

            // Same as the first black-metal mine except for the Edge area.
            _blackMetalMine02 = _mineBundle.LoadAsset<GameObject>("BOM_BlackMetalMine02");
            Location _blackMetalMineLocation02 = new Location(_blackMetalMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.Mistlands | Heightmap.Biome.Plains,
                SpawnArea = BiomeArea.Edge,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 400f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(400f, 10000f)
            };
            ShaderReplacer.Replace(_blackMetalMine02);
            // Sixteen interior Goblin keys.
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin2", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin3", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin4", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin5", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin6", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin7", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin8", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin9", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin10", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin11", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin12", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin13", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin14", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin15", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("Spawner_Goblin16", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Goblin", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Goblin (1)", "Goblin");
            _blackMetalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_Goblin (2)", "Goblin");
            // The fourth exterior slot gets GoblinShaman here where the first black-metal mine
            // uses GoblinBrute.
            _blackMetalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_GoblinShaman (3)", "GoblinShaman");

            // Flametal is AshLands only, with both group spacing and the SpawnDistance floor at
            // 300, the lowest floor of all sixteen mines.
            _flametalMine01 = _mineBundle.LoadAsset<GameObject>("BOM_FlametalMine01");
            Location _flametalMineLocation01 = new Location(_flametalMine01)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.AshLands,
                SpawnArea = BiomeArea.Median,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 300f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(300f, 10000f)
            };
            ShaderReplacer.Replace(_flametalMine01);
            // Twenty interior keys bound to Charred_Melee.
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee2", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee3", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee4", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee5", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee6", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee7", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee8", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee9", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee10", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee11", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee12", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee13", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee14", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee15", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee16", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee17", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee18", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee19", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("Spawner_CharredMelee20", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_CharredMelee", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_CharredMelee (1)", "Charred_Melee");
            _flametalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_CharredMelee (2)", "Charred_Melee");
            // The fourth exterior slot gets Charred_Archer, after three Charred_Melee slots.
            _flametalMineLocation01.CreatureSpawner.Add("ExteriorSpawner_CharredArcher (3)", "Charred_Archer");

            // Same as the first flametal mine except for the Edge area.
            _flametalMine02 = _mineBundle.LoadAsset<GameObject>("BOM_FlametalMine02");
            Location _flametalMineLocation02 = new Location(_flametalMine02)
            {
                CanSpawn = true,
                ClearArea = true,
                Biome = Heightmap.Biome.AshLands,
                SpawnArea = BiomeArea.Edge,
                Count = 70,
                GroupName = "OreMines",
                MinimumDistanceFromGroup = 300f,
                Rotation = Rotation.Slope,
                HeightDelta = new Range(0f, 40f),
                ForestThreshold = new Range(0f, 3f),
                SpawnAltitude = new Range(0.5f, 1000f),
                SpawnDistance = new Range(300f, 10000f)
            };
            ShaderReplacer.Replace(_flametalMine02);
            // Eighteen interior Charred_Melee keys.
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee2", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee3", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee4", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee5", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee6", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee7", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee8", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee9", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee10", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee11", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee12", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee13", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee14", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee15", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee16", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee17", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("Spawner_CharredMelee18", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_CharredMelee", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_CharredMelee (1)", "Charred_Melee");
            _flametalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_CharredMelee (2)", "Charred_Melee");
            // The fourth exterior slot gets Charred_Mage, the only difference in exterior
            // creatures between the two flametal mines.
            _flametalMineLocation02.CreatureSpawner.Add("ExteriorSpawner_CharredMage (3)", "Charred_Mage");

            // This asset is loaded only to go through ShaderReplacer. No Location is built for it
            // and no field keeps it.
            ShaderReplacer.Replace(_mineBundle.LoadAsset<GameObject>("bom_InteriorEnvironmentZoneForce"));

            // Each key is an Item built from a bundle prefab name. That name is the same string
            // InitMine later passes to GetPrefab, so renaming one side without the other leaves
            // GetPrefab with nothing to find for those doors.
            Item _bonemassKey = new Item(_mineBundle, "BOM_BonemassKey");
            // Chance 1.0 with 1 and 1 as the count pair asks for one key from each kill of this
            // creature. The final false is passed as given. InitMine assigns this key to the
            // silver doors.
            _bonemassKey.DropsFrom.Add("Bonemass", 1.0f, 1, 1, false);
            // Set on each of the four keys right after its drop rule.
            _bonemassKey.Configurable = Configurability.Disabled;
            // This key drops from Eikthyr, and InitMine assigns it to both copper and both tin
            // doors.
            Item _eikthyrKey = new Item(_mineBundle, "BOM_EikthyrKey");
            _eikthyrKey.DropsFrom.Add("Eikthyr", 1.0f, 1, 1, false);
            _eikthyrKey.Configurable = Configurability.Disabled;
            // The variable is named for the dragon, but the prefab is BOM_CrystalKey, dropped by
            // "Dragon". It opens the black-metal doors.
            Item _dragonKey = new Item(_mineBundle, "BOM_CrystalKey");
            _dragonKey.DropsFrom.Add("Dragon", 1.0f, 1, 1, false);
            _dragonKey.Configurable = Configurability.Disabled;
            // BOM_LavaKey drops from SeekerQueen and opens the flametal doors. Coal and iron doors
            // use CryptKey, which is not created in this method.
            Item _seekerKey = new Item(_mineBundle, "BOM_LavaKey");
            _seekerKey.DropsFrom.Add("SeekerQueen", 1.0f, 1, 1, false);
            _seekerKey.Configurable = Configurability.Disabled;
            
            // These six sound and effect prefabs are registered by name through ItemManager's
            // PrefabManager, a different class from the Location.PrefabManager used at the top.
            // Nothing in this method ties them to a particular mine.
            ItemManager.PrefabManager.RegisterPrefab(_mineBundle, "bom_sfx_rock_destroyed");
            ItemManager.PrefabManager.RegisterPrefab(_mineBundle, "bom_sfx_rock_hit");
            ItemManager.PrefabManager.RegisterPrefab(_mineBundle, "bom_vfx_RockDestroyed_Obsidian");
            ItemManager.PrefabManager.RegisterPrefab(_mineBundle, "bom_vfx_RockHit_Obsidian");
            ItemManager.PrefabManager.RegisterPrefab(_mineBundle, "bom_sfx_metalgate_close");
            ItemManager.PrefabManager.RegisterPrefab(_mineBundle, "bom_sfx_metalgate_open");
        }
        
        /// <summary>
        /// Runs InitMine when the game's ZNetScene wakes with its prefabs, the keys registered in
        /// Init among them.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
        private static void ZNetScene_Awake(ZNetScene __instance) => InitMine(__instance);

        /// <summary>
        /// The mine location a proxy holds, or null. All sixteen share the group "OreMines".
        /// </summary>
        private static ZoneSystem.ZoneLocation Mine(LocationProxy proxy)
        {
            // The conditional on proxy uses Unity's object test, so a null or destroyed proxy
            // gives null before m_nview is touched. Otherwise the location hash saved in the ZDO
            // under ZoneSystem.s_location is turned back into its ZoneLocation.
            var location = proxy ? ZoneSystem.instance.GetLocation(proxy.m_nview.GetZDO().GetInt(ZoneSystem.s_location)) : null;
            // If the lookup gives null, the null-conditional makes the comparison false. Any group
            // other than exactly "OreMines", vanilla locations included, also yields null.
            return location?.m_group == "OreMines" ? location : null;
        }

        /// <summary>
        /// Runs before Door.Interact and records whether the door was open. Harmony passes this
        /// value as __state to the postfix below, which needs it to tell an opening from a closing.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(Door), nameof(Door.Interact))]
        private static void Door_Interact_Prefix(Door __instance, out bool __state) => __state = __instance.IsOpen();

        /// <summary>
        /// With Consumable Keys On, a mine's door that this interact opened with its key takes
        /// one key from the opener.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Door), nameof(Door.Interact))]
        private static void Door_Interact(Door __instance, Humanoid character, bool __state)
        {
            // The test !__state together with IsOpen() is true only when this interaction moved
            // the door from closed to open, so closing a door or touching an open one costs
            // nothing. Doors with no key item are skipped. GetComponentInParent finds no
            // LocationProxy outside a location, so Mine gives null there and no key is taken.
            if (Plugin._consumableKeys.Value == Plugin.Toggle.On && !__state && __instance.IsOpen() && __instance.m_keyItem &&
                Mine(__instance.GetComponentInParent<LocationProxy>()) != null)
            {
                // One item is removed from the interacting character, matched by the key's shared
                // name. Example: a character holding three keys in a stack of up to ten opens a
                // mine door and is left with two.
                character.GetInventory().RemoveItem(__instance.m_keyItem.m_itemData.m_shared.m_name, 1);
            }
        }

        /// <summary>
        /// Runs each time a mine loads. The first time, it stores the day and rolls each ore vein
        /// against Ore Veins Spawn Chance; the veins that lose stay gone on later loads. With
        /// Enable Mine Reset On, once Reset Day days have passed, the mine is generated anew in
        /// its place, so its veins are back and rolled again and its spawners spawn again.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(LocationProxy), nameof(LocationProxy.SpawnLocation))]
        private static void LocationProxy_SpawnLocation(LocationProxy __instance)
        {
            // Locations that are not ore mines return here, so every other location passes through
            // untouched.
            var location = Mine(__instance);
            if (location == null)
            {
                return;
            }
            // Both the day stamp and the vein flags live on this proxy's ZDO, so every client that
            // loads the same mine reads the same values.
            var zdo = __instance.m_nview.GetZDO();
            // The default -1 means the mine has never been stamped. Any stored day is zero or
            // more, so the test below cleanly separates the first load from later ones.
            int day = zdo.GetInt("BOM_MineDay", -1);
            if (day < 0)
            {
                // Only the stamp is written here. The local day stays -1, which makes the loop
                // below roll every vein during this same load.
                zdo.Set("BOM_MineDay", EnvMan.instance.GetCurrentDay());
            }
            else if (Plugin._enableReset.Value == Plugin.Toggle.On && EnvMan.instance.GetCurrentDay() - day >= Plugin._resetDay.Value)
            {
                // Example: stamped on day 10 with Reset Day 30. On day 39 the difference is 29 and
                // the mine loads as it is; on day 40 it is 30 and the mine is rebuilt. The old
                // proxy object is destroyed through ZNetScene before the new one is placed.
                ZNetScene.instance.Destroy(__instance.gameObject);
                // The replacement takes the old ZDO's position and rotation, which is why it is
                // read here rather than from the destroyed object.
                ZoneSystem.instance.SpawnLocation(location, zdo.GetPosition(), zdo.m_rotation);
                // Returns at once so the vein loop never touches the instance that was just
                // destroyed.
                return;
            }
            // The ore veins are the parts InitMine gives drops to.
            var veins = new List<Component>(__instance.m_instance.GetComponentsInChildren<MineRock>());
            // MineRock veins come first and DropOnDestroyed veins after, and index i becomes the
            // key "BOM_Vein" + i. The order therefore has to stay the same from load to load.
            // Changing the prefab's children or this order would apply the stored rolls to other
            // veins.
            veins.AddRange(__instance.m_instance.GetComponentsInChildren<DropOnDestroyed>());
            // Runs on every load, not just the first, because removed veins come back each time
            // the location is built from its prefab.
            for (int i = 0; i < veins.Count; i++)
            {
                if (day < 0)
                {
                    // Example with Ore Veins Spawn Chance 60: a roll of 42.7 keeps the vein and a
                    // roll of 73.1 removes it. The roll never goes above 100, so a chance of 100
                    // or more keeps every vein.
                    zdo.Set("BOM_Vein" + i, Random.Range(0f, 100f) <= Plugin._oreSpawnChance.Value);
                }
                // The flag is read on first and later loads alike, so a vein that lost its roll is
                // removed again on each rebuild.
                if (!zdo.GetBool("BOM_Vein" + i))
                {
                    // Only this instance's vein object is removed. The stored false flag is what
                    // repeats the removal on later loads.
                    Object.Destroy(veins[i].gameObject);
                }
            }
        }

        /// <summary>
        /// Called from the ZNetScene.Awake postfix with the scene whose prefabs supply the ore,
        /// stone and key items. Each helper works only on its own stored prefab, so the sixteen
        /// calls do not depend on one another's order.
        /// </summary>
        public static void InitMine(ZNetScene zNetScene)
        {
            FlintMine01(zNetScene);
            FlintMine02(zNetScene);
            CopperMine01(zNetScene);
            CopperMine02(zNetScene);
            TinMine01(zNetScene);
            TinMine02(zNetScene);
            CoalMine01(zNetScene);
            CoalMine02(zNetScene);
            IronMine01(zNetScene);
            IronMine02(zNetScene);
            SilverMine01(zNetScene);
            SilverMine02(zNetScene);
            BlackMetalMine01(zNetScene);
            BlackMetalMine02(zNetScene);
            FlametalMine01(zNetScene);
            FlametalMine02(zNetScene);
        }
        
        /// <summary>
        /// Looks up components with includeInactive true, so veins under disabled children are
        /// covered too. Flint mines have their drops rewritten here but get no door key.
        /// </summary>
        private static void FlintMine01(ZNetScene zNetScene)
        {
            var drops = _flintMine01.GetComponentsInChildren<DropOnDestroyed>(true);
            if (drops == null)
            {
                return;
            }
            foreach (var drop in drops)
            {
                // The table is replaced outright, not extended. Its single entry has weight 1, so
                // every pick is Flint, and the 1 to 1 stack gives one Flint per pick. How many
                // picks there are comes from m_dropMin and m_dropMax.
                drop.m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>(1)
                { new DropTable.DropData
                    { m_item = zNetScene.GetPrefab("Flint".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                };
                // The handler keeps this prefab's table in step with later config edits, and the
                // assignment below applies the current value now. Each foreach pass has its own
                // drop variable, so each handler updates its own vein. Example: DropMin 2 and
                // DropMax 4 mean each destroyed vein gives two to four Flint.
                Plugin._flintMineDropMin.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMin = Plugin._flintMineDropMin.Value;
                drop.m_dropWhenDestroyed.m_dropMin = Plugin._flintMineDropMin.Value;
                Plugin._flintMineDropMax.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMax = Plugin._flintMineDropMax.Value;
                drop.m_dropWhenDestroyed.m_dropMax = Plugin._flintMineDropMax.Value;
            }
        }
        /// <summary>
        /// Same steps as the first flint mine on the other prefab. Both read the same two flint
        /// config entries, so one setting drives both variants.
        /// </summary>
        private static void FlintMine02(ZNetScene zNetScene)
        {
            var drops = _flintMine02.GetComponentsInChildren<DropOnDestroyed>(true);
            if (drops == null)
            {
                return;
            }
            foreach (var drop in drops)
            {
                drop.m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>(1)
                { new DropTable.DropData
                    { m_item = zNetScene.GetPrefab("Flint".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                };
                Plugin._flintMineDropMin.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMin = Plugin._flintMineDropMin.Value;
                drop.m_dropWhenDestroyed.m_dropMin = Plugin._flintMineDropMin.Value;
                Plugin._flintMineDropMax.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMax = Plugin._flintMineDropMax.Value;
                drop.m_dropWhenDestroyed.m_dropMax = Plugin._flintMineDropMax.Value;
            }
        }
        /// <summary>
        /// Copper veins are MineRock components, so the table edited is m_dropItems rather than a
        /// DropOnDestroyed table.
        /// </summary>
        private static void CopperMine01(ZNetScene zNetScene)
        {
            var mines = _copperMine01.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // The weights are relative: 0.85 for CopperOre against 1 for Stone gives ore
                    // 0.85 / 1.85, about 46% of each pick. Stone wins the rest.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("CopperOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.85f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    // Copper min and max follow the copper config entries now and on every later
                    // change, through the same handler-then-assign pattern as the flint mines.
                    Plugin._copperMineDropMin.SettingChanged += (a, c) => mine.m_dropItems.m_dropMin = Plugin._copperMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._copperMineDropMin.Value;
                    Plugin._copperMineDropMax.SettingChanged += (a, c) => mine.m_dropItems.m_dropMax = Plugin._copperMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._copperMineDropMax.Value;
                }
            }
            // Only the first Door found, inactive ones included, gets a key. Any further Door
            // keeps whatever the prefab already has.
            var door = _copperMine01.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // GetPrefab finds this key only because Init registered it as an Item before the scene
            // woke. Once m_keyItem is set, the door can trigger the key-consuming Door.Interact
            // postfix.
            door.m_keyItem = zNetScene.GetPrefab("BOM_EikthyrKey".GetStableHashCode()).GetComponent<ItemDrop>();
            // The stack size is read from the config only at this moment, with no SettingChanged
            // handler, so a new value applies the next time InitMine runs. It is 10 when stacking
            // is on and 1 otherwise.
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Same steps as the first copper mine, sharing its drop config entries and its key.
        /// </summary>
        private static void CopperMine02(ZNetScene zNetScene)
        {
            // Uses the same includeInactive lookup as the first copper mine, on the second prefab.
            var mines = _copperMine02.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // Same 0.85 to 1 ore-to-stone weighting as the first copper mine.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("CopperOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.85f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    Plugin._copperMineDropMin.SettingChanged += (a, c) => mine.m_dropItems.m_dropMin = Plugin._copperMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._copperMineDropMin.Value;
                    Plugin._copperMineDropMax.SettingChanged += (a, c) => mine.m_dropItems.m_dropMax = Plugin._copperMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._copperMineDropMax.Value;
                }
            }
            // The door step runs after the drop step whether or not veins were found, because the
            // drop edit sits inside an if-block rather than returning early.
            var door = _copperMine02.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // Gets the same Eikthyr key as the other copper and both tin mines.
            door.m_keyItem = zNetScene.GetPrefab("BOM_EikthyrKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Tin is handled like flint through DropOnDestroyed, but unlike flint it continues to a
        /// door step.
        /// </summary>
        private static void TinMine01(ZNetScene zNetScene)
        {
            var drops = _tinMine01.GetComponentsInChildren<DropOnDestroyed>(true);
            if (drops != null)
            {
                foreach (var drop in drops)
                {
                    // Single TinOre entry with weight 1, so every pick is tin ore.
                    drop.m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>(1)
                    { new DropTable.DropData
                        { m_item = zNetScene.GetPrefab("TinOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    // Both tin mines are driven by the same tin config entries.
                    Plugin._tinMineDropMin.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMin = Plugin._tinMineDropMin.Value;
                    drop.m_dropWhenDestroyed.m_dropMin = Plugin._tinMineDropMin.Value;
                    Plugin._tinMineDropMax.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMax = Plugin._tinMineDropMax.Value;
                    drop.m_dropWhenDestroyed.m_dropMax = Plugin._tinMineDropMax.Value;
                }
            }
            var door = _tinMine01.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // Eikthyr key again, so one key type opens all four copper and tin doors.
            door.m_keyItem = zNetScene.GetPrefab("BOM_EikthyrKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Same steps as the first tin mine on the second prefab.
        /// </summary>
        private static void TinMine02(ZNetScene zNetScene)
        {
            var drops = _tinMine02.GetComponentsInChildren<DropOnDestroyed>(true);
            if (drops != null)
            {
                foreach (var drop in drops)
                {
                    // Single TinOre entry, as in the first tin mine.
                    drop.m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>(1)
                    { new DropTable.DropData
                        { m_item = zNetScene.GetPrefab("TinOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    Plugin._tinMineDropMin.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMin = Plugin._tinMineDropMin.Value;
                    drop.m_dropWhenDestroyed.m_dropMin = Plugin._tinMineDropMin.Value;
                    Plugin._tinMineDropMax.SettingChanged += (a, c) => drop.m_dropWhenDestroyed.m_dropMax = Plugin._tinMineDropMax.Value;
                    drop.m_dropWhenDestroyed.m_dropMax = Plugin._tinMineDropMax.Value;
                }
            }
            var door = _tinMine02.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // Eikthyr key, with the stack size read from the config at this call.
            door.m_keyItem = zNetScene.GetPrefab("BOM_EikthyrKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Coal uses DropOnDestroyed veins with a coal-only table.
        /// </summary>
        private static void CoalMine01(ZNetScene zNetScene)
        {
            var drops = _coalMine01.GetComponentsInChildren<DropOnDestroyed>(true);
            if (drops != null)
            {
                foreach (var drop in drops)
                {
                    // Single Coal entry with weight 1, so every pick is coal.
                    drop.m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>(1)
                    { new DropTable.DropData
                        { m_item = zNetScene.GetPrefab("Coal".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    // The handler spans two lines, but the pattern is the same: update on each
                    // config change, then assign the current value just below.
                    Plugin._coalMineDropMin.SettingChanged += (a, c) =>
                        drop.m_dropWhenDestroyed.m_dropMin = Plugin._coalMineDropMin.Value;
                    drop.m_dropWhenDestroyed.m_dropMin = Plugin._coalMineDropMin.Value;
                    Plugin._coalMineDropMax.SettingChanged += (a, c) =>
                        drop.m_dropWhenDestroyed.m_dropMax = Plugin._coalMineDropMax.Value;
                    drop.m_dropWhenDestroyed.m_dropMax = Plugin._coalMineDropMax.Value;
                }
            }
            var door = _coalMine01.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // CryptKey is looked up by name, the same as the Init keys, but it is not one of them.
            // The stack-size line below is applied to it as well.
            door.m_keyItem = zNetScene.GetPrefab("CryptKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Same steps as the first coal mine on the second prefab.
        /// </summary>
        private static void CoalMine02(ZNetScene zNetScene)
        {
            var drops = _coalMine02.GetComponentsInChildren<DropOnDestroyed>(true);
            if (drops != null)
            {
                foreach (var drop in drops)
                {
                    // Single Coal entry, as in the first coal mine.
                    drop.m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>(1)
                    { new DropTable.DropData
                        { m_item = zNetScene.GetPrefab("Coal".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    Plugin._coalMineDropMin.SettingChanged += (a, c) =>
                        drop.m_dropWhenDestroyed.m_dropMin = Plugin._coalMineDropMin.Value;
                    drop.m_dropWhenDestroyed.m_dropMin = Plugin._coalMineDropMin.Value;
                    Plugin._coalMineDropMax.SettingChanged += (a, c) =>
                        drop.m_dropWhenDestroyed.m_dropMax = Plugin._coalMineDropMax.Value;
                    drop.m_dropWhenDestroyed.m_dropMax = Plugin._coalMineDropMax.Value;
                }
            }
            var door = _coalMine02.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // CryptKey, the same as the first coal mine and both iron mines.
            door.m_keyItem = zNetScene.GetPrefab("CryptKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Iron veins are MineRock components like copper, but with a lower ore weight.
        /// </summary>
        private static void IronMine01(ZNetScene zNetScene)
        {
            var mines = _ironMine01.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // IronOre weight 0.65 against Stone 1 gives ore 0.65 / 1.65, about 39% of each
                    // pick, less than copper's roughly 46%.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("IronOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.65f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    // Iron min and max follow the iron config entries now and on every later
                    // change.
                    Plugin._ironMineDropMin.SettingChanged += (a, c) => mine.m_dropItems.m_dropMin = Plugin._ironMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._ironMineDropMin.Value;
                    Plugin._ironMineDropMax.SettingChanged += (a, c) => mine.m_dropItems.m_dropMax = Plugin._ironMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._ironMineDropMax.Value;
                }
            }
            var door = _ironMine01.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // Iron doors take CryptKey, the same key as the coal doors.
            door.m_keyItem = zNetScene.GetPrefab("CryptKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize =
                Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Same steps as the first iron mine on the second prefab.
        /// </summary>
        private static void IronMine02(ZNetScene zNetScene)
        {
            var mines = _ironMine02.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // Same 0.65 weighting as the first iron mine.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("IronOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.65f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    Plugin._ironMineDropMin.SettingChanged += (a, c) => mine.m_dropItems.m_dropMin = Plugin._ironMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._ironMineDropMin.Value;
                    Plugin._ironMineDropMax.SettingChanged += (a, c) => mine.m_dropItems.m_dropMax = Plugin._ironMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._ironMineDropMax.Value;
                }
            }
            var door = _ironMine02.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // CryptKey, with the stack size set from the current config.
            door.m_keyItem = zNetScene.GetPrefab("CryptKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize =
                Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Silver veins are MineRock components with the same 0.65 ore weight as iron.
        /// </summary>
        private static void SilverMine01(ZNetScene zNetScene)
        {
            var mines = _silverMine01.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // SilverOre 0.65 against Stone 1, about 39% ore per pick.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("SilverOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.65f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    // Both silver mines use the silver config entries.
                    Plugin._silverMineDropMin.SettingChanged += (a, c) => mine.m_dropItems.m_dropMin = Plugin._silverMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._silverMineDropMin.Value;
                    Plugin._silverMineDropMax.SettingChanged += (a, c) => mine.m_dropItems.m_dropMax = Plugin._silverMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._silverMineDropMax.Value;
                }
            }
            var door = _silverMine01.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // BOM_BonemassKey, dropped by Bonemass according to its Init rule, opens both silver
            // doors.
            door.m_keyItem = zNetScene.GetPrefab("BOM_BonemassKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Same steps as the first silver mine on the second prefab.
        /// </summary>
        private static void SilverMine02(ZNetScene zNetScene)
        {
            var mines = _silverMine02.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // Same SilverOre and Stone weighting as the first silver mine.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("SilverOre".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.65f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    Plugin._silverMineDropMin.SettingChanged += (a, c) => mine.m_dropItems.m_dropMin = Plugin._silverMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._silverMineDropMin.Value;
                    Plugin._silverMineDropMax.SettingChanged += (a, c) => mine.m_dropItems.m_dropMax = Plugin._silverMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._silverMineDropMax.Value;
                }
            }
            var door = _silverMine02.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // Bonemass key, the same as the first silver mine.
            door.m_keyItem = zNetScene.GetPrefab("BOM_BonemassKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Black-metal veins are MineRock components dropping BlackMetalScrap.
        /// </summary>
        private static void BlackMetalMine01(ZNetScene zNetScene)
        {
            var mines = _blackMetalMine01.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // BlackMetalScrap 0.85 against Stone 1, about 46% per pick, the same ratio as
                    // copper.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("BlackMetalScrap".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.85f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    // The handler spans two lines with the usual pattern: update on change, then
                    // assign the current value below.
                    Plugin._blackMetalMineDropMin.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMin = Plugin._blackMetalMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._blackMetalMineDropMin.Value;
                    Plugin._blackMetalMineDropMax.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMax = Plugin._blackMetalMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._blackMetalMineDropMax.Value;
                }
            }
            var door = _blackMetalMine01.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // BOM_CrystalKey, the key Init attaches to the "Dragon" drop.
            door.m_keyItem = zNetScene.GetPrefab("BOM_CrystalKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Same steps as the first black-metal mine on the second prefab.
        /// </summary>
        private static void BlackMetalMine02(ZNetScene zNetScene)
        {
            var mines = _blackMetalMine02.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // Same BlackMetalScrap weighting as the first black-metal mine.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("BlackMetalScrap".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.85f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    Plugin._blackMetalMineDropMin.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMin = Plugin._blackMetalMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._blackMetalMineDropMin.Value;
                    Plugin._blackMetalMineDropMax.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMax = Plugin._blackMetalMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._blackMetalMineDropMax.Value;
                }
            }
            var door =_blackMetalMine02.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // Crystal key, the same as the first black-metal mine.
            door.m_keyItem = zNetScene.GetPrefab("BOM_CrystalKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Flametal veins are MineRock components dropping FlametalOreNew.
        /// </summary>
        private static void FlametalMine01(ZNetScene zNetScene)
        {
            var mines = _flametalMine01.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // FlametalOreNew 0.85 against Stone 1, about 46% ore per pick.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("FlametalOreNew".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.85f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    // Both flametal mines use the flametal config entries.
                    Plugin._flametalMineDropMin.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMin = Plugin._flametalMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._flametalMineDropMin.Value;
                    Plugin._flametalMineDropMax.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMax = Plugin._flametalMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._flametalMineDropMax.Value;
                }
            }
            var door = _flametalMine01.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // BOM_LavaKey, the key Init attaches to the SeekerQueen drop.
            door.m_keyItem = zNetScene.GetPrefab("BOM_LavaKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
        /// <summary>
        /// Same steps as the first flametal mine on the second prefab.
        /// </summary>
        private static void FlametalMine02(ZNetScene zNetScene)
        {
            var mines = _flametalMine02.GetComponentsInChildren<MineRock>(true);
            if (mines != null)
            {
                foreach (var mine in mines)
                {
                    // Same FlametalOreNew weighting as the first flametal mine.
                    mine.m_dropItems.m_drops = new List<DropTable.DropData>(2)
                    {
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("FlametalOreNew".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 0.85f },
                        new DropTable.DropData
                            { m_item = zNetScene.GetPrefab("Stone".GetStableHashCode()), m_stackMin = 1, m_stackMax = 1, m_weight = 1f }
                    };
                    Plugin._flametalMineDropMin.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMin = Plugin._flametalMineDropMin.Value;
                    mine.m_dropItems.m_dropMin = Plugin._flametalMineDropMin.Value;
                    Plugin._flametalMineDropMax.SettingChanged += (a, c) =>
                        mine.m_dropItems.m_dropMax = Plugin._flametalMineDropMax.Value;
                    mine.m_dropItems.m_dropMax = Plugin._flametalMineDropMax.Value;
                }
            }
            var door = _flametalMine02.GetComponentInChildren<Door>(true);
            if (door == null)
            {
                return;
            }
            // Lava key, the same as the first flametal mine. Its stack size is the last value
            // InitMine writes.
            door.m_keyItem = zNetScene.GetPrefab("BOM_LavaKey".GetStableHashCode()).GetComponent<ItemDrop>();
            door.m_keyItem.m_itemData.m_shared.m_maxStackSize = Plugin._stackableKeys.Value == Plugin.Toggle.On ? 10 : 1;
        }
    }
}
