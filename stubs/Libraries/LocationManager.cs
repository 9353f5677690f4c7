// Stand-in for the LocationManager library: adds locations with their rules to the world's location list, and creatures to their spawners. Not LocationManager's code.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace LocationManager
{
    public struct Range
    {
        public float min;
        public float max;

        public Range(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public enum Rotation { Fixed, Random, Slope }

    public class Location
    {
        public static bool ConfigurationEnabled = true;
        private static readonly List<Location> RegisteredLocations = new();
        public readonly GameObject Prefab;
        public bool CanSpawn = true;
        public bool ClearArea;
        public Heightmap.Biome Biome = Heightmap.Biome.Meadows;
        public Heightmap.BiomeArea SpawnArea = Heightmap.BiomeArea.Everything;
        public int Count = 1;
        public string GroupName = "";
        public float MinimumDistanceFromGroup;
        public Rotation Rotation = Rotation.Random;
        public Range HeightDelta = new(0, 2);
        public Range ForestThreshold = new(0, 1);
        public Range SpawnAltitude = new(-1000, 1000);
        public Range SpawnDistance = new(0, 10000);
        /// <summary>Child name of a spawner in the prefab, and the creature it places.</summary>
        public readonly Dictionary<string, string> CreatureSpawner = new();

        static Location()
        {
            new Harmony("LocationManager.StandIn").Patch(AccessTools.Method(typeof(ZoneSystem), nameof(ZoneSystem.Awake)),
                postfix: new HarmonyMethod(AccessTools.Method(typeof(Location), nameof(AddLocations))));
        }

        public Location(GameObject location)
        {
            Prefab = location;
            RegisteredLocations.Add(this);
        }

        private static void AddLocations(ZoneSystem __instance)
        {
            foreach (var location in RegisteredLocations)
            {
                __instance.m_locations.Add(new ZoneSystem.ZoneLocation
                {
                    m_enable = location.CanSpawn, m_prefabName = location.Prefab.name, m_prefab = location.Prefab, m_biome = location.Biome,
                    m_biomeArea = location.SpawnArea, m_quantity = location.Count, m_group = location.GroupName,
                    m_minDistanceFromSimilar = location.MinimumDistanceFromGroup, m_randomRotation = location.Rotation == Rotation.Random,
                    m_slopeRotation = location.Rotation == Rotation.Slope, m_minTerrainDelta = location.HeightDelta.min,
                    m_maxTerrainDelta = location.HeightDelta.max, m_forestTresholdMin = location.ForestThreshold.min,
                    m_forestTresholdMax = location.ForestThreshold.max, m_minAltitude = location.SpawnAltitude.min,
                    m_maxAltitude = location.SpawnAltitude.max, m_minDistance = location.SpawnDistance.min,
                    m_maxDistance = location.SpawnDistance.max, m_clearArea = location.ClearArea
                });
                foreach (var (child, creature) in location.CreatureSpawner)
                {
                    var spawnerObject = FindChild(location.Prefab.transform, child);
                    if (!spawnerObject) continue;
                    var spawner = spawnerObject.GetComponent<CreatureSpawner>() ?? spawnerObject.gameObject.AddComponent<CreatureSpawner>();
                    spawner.m_creaturePrefab = ZNetScene.instance.GetPrefab(creature);
                }
            }
        }

        private static Transform FindChild(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                var found = child.name == name ? child : FindChild(child, name);
                if (found) return found;
            }
            return null;
        }

        public static class PrefabManager
        {
            private static readonly Dictionary<string, AssetBundle> Bundles = new();

            /// <summary>Loads the calling plug-in's embedded bundle {folderName}/{assetBundleFileName}, once.</summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets")
            {
                var assembly = Assembly.GetCallingAssembly();
                string resource = assembly.GetName().Name + "." + folderName + "." + assetBundleFileName;
                if (Bundles.TryGetValue(resource, out var bundle) && bundle) return bundle;
                using Stream stream = assembly.GetManifestResourceStream(resource) ?? throw new FileNotFoundException(resource);
                return Bundles[resource] = AssetBundle.LoadFromStream(stream);
            }
        }
    }
}
