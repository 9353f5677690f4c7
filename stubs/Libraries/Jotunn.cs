// Stand-in for Jotunn: plug-in entry, config-manager tags, network compatibility attribute and asset bundle loading. Not Jotunn's code.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

public static class JotunnLib
{
    public const string ModGuid = "com.jotunn.jotunn";
    public const string ModName = "Jotunn";
    public const string Version = "2.20.0";
}

namespace Jotunn
{
    [BepInPlugin(JotunnLib.ModGuid, JotunnLib.ModName, JotunnLib.Version)]
    public class Main : BaseUnityPlugin
    {
        private void Awake() => Logger.LogInfo("Jotunn stand-in loaded");
    }
}

namespace Jotunn.Configs
{
    // Tag object placed in ConfigDescription.Tags for config manager UIs; only carries data here.
    public class ConfigurationManagerAttributes
    {
        public bool? IsAdminOnly, Browsable, ReadOnly, IsAdvanced;
        public int? Order;
        public string Category, DispName;
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        NotEnforced, VersionCheckOnly, EveryoneMustHaveMod, ClientMustHaveMod, ServerMustHaveMod, NoNeedForSync, OnlySyncWhenInstalled
    }

    public enum VersionStrictness { None, Major, Minor, Patch }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public CompatibilityLevel Level { get; }
        public VersionStrictness Strictness { get; }
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        { Level = enforceModOnClients; Strictness = enforceSameVersion; }
    }

    public static class AssetUtils
    {
        static readonly ManualLogSource Log = new ManualLogSource("Jotunn");

        // Loads an asset bundle embedded as a manifest resource whose name ends with bundleName.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AssetBundle LoadAssetBundleFromResources(string bundleName, Assembly resourceAssembly = null)
        {
            resourceAssembly ??= Assembly.GetCallingAssembly();
            string name = resourceAssembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(bundleName, StringComparison.Ordinal));
            if (name == null)
            {
                Log.LogError($"AssetBundle {bundleName} not found in assembly manifest of {resourceAssembly.GetName().Name}");
                return null;
            }
            return AssetBundle.LoadFromStream(resourceAssembly.GetManifestResourceStream(name));
        }
    }
}
