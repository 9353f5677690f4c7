// Stand-in for the ItemManager library: registers items and prefabs with the game's ObjectDB and ZNetScene, and items as creature drops. Not ItemManager's code.
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace ItemManager
{
    public enum Configurability { Disabled = 0, Recipe = 1, Stats = 2, Drop = 4, Trader = 8, Full = Recipe | Drop | Stats | Trader }

    public class DropTargets
    {
        internal readonly List<(string creature, float chance, int min, int max, bool levelMultiplier)> Drops = new();

        public void Add(string creatureName, float chance, int min = 1, int? max = null, bool levelMultiplier = true) =>
            Drops.Add((creatureName, chance, min, max ?? min, levelMultiplier));
    }

    public class Item
    {
        internal static readonly List<Item> RegisteredItems = new();
        public readonly GameObject Prefab;
        public readonly DropTargets DropsFrom = new();
        public Configurability Configurable = Configurability.Full;

        public Item(AssetBundle bundle, string prefabName) : this(PrefabManager.RegisterPrefab(bundle, prefabName, true)) { }

        public Item(GameObject prefab)
        {
            Prefab = prefab;
            RegisteredItems.Add(this);
        }
    }

    public static class PrefabManager
    {
        private static readonly List<GameObject> ObjectDBPrefabs = new();
        private static readonly List<GameObject> ZNetScenePrefabs = new();

        static PrefabManager()
        {
            var harmony = new Harmony("ItemManager.StandIn");
            harmony.Patch(AccessTools.Method(typeof(ObjectDB), nameof(ObjectDB.Awake)), new HarmonyMethod(AccessTools.Method(typeof(PrefabManager), nameof(Patch_ObjectDBAwake))));
            harmony.Patch(AccessTools.Method(typeof(ZNetScene), nameof(ZNetScene.Awake)), new HarmonyMethod(AccessTools.Method(typeof(PrefabManager), nameof(Patch_ZNetSceneAwake))),
                new HarmonyMethod(AccessTools.Method(typeof(PrefabManager), nameof(Patch_ZNetSceneAwakePost))) { priority = Priority.First });
        }

        public static GameObject RegisterPrefab(AssetBundle assets, string prefabName, bool addToObjectDb = false) =>
            RegisterPrefab(assets.LoadAsset<GameObject>(prefabName), addToObjectDb);

        public static GameObject RegisterPrefab(GameObject prefab, bool addToObjectDb = false)
        {
            if (addToObjectDb) ObjectDBPrefabs.Add(prefab);
            ZNetScenePrefabs.Add(prefab);
            return prefab;
        }

        private static void Patch_ObjectDBAwake(ObjectDB __instance)
        {
            foreach (var prefab in ObjectDBPrefabs)
                if (!__instance.m_items.Contains(prefab)) __instance.m_items.Add(prefab);
        }

        private static void Patch_ZNetSceneAwake(ZNetScene __instance)
        {
            foreach (var prefab in ZNetScenePrefabs)
                if (!__instance.m_prefabs.Contains(prefab)) __instance.m_prefabs.Add(prefab);
        }

        /// <summary>Each item joins the drops of the creatures it drops from.</summary>
        private static void Patch_ZNetSceneAwakePost(ZNetScene __instance)
        {
            foreach (var item in Item.RegisteredItems)
                foreach (var drop in item.DropsFrom.Drops)
                {
                    var creature = __instance.GetPrefab(drop.creature);
                    if (!creature) continue;
                    var drops = creature.GetComponent<CharacterDrop>() ?? creature.AddComponent<CharacterDrop>();
                    if (drops.m_drops.Exists(d => d.m_prefab == item.Prefab)) continue;
                    drops.m_drops.Add(new CharacterDrop.Drop
                        { m_prefab = item.Prefab, m_chance = drop.chance, m_amountMin = drop.min, m_amountMax = drop.max, m_levelMultiplier = drop.levelMultiplier });
                }
        }
    }
}
