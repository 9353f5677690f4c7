// Stand-in for BepInEx: plug-in attributes, base class, paths and the chainloader. Not BepInEx's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; protected set; }
        public string Name { get; protected set; }
        public Version Version { get; protected set; }

        // The version is read leniently: its leading "1.2.3" part, a lone major number padded, else 0.0.
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            string v = Regex.Match(Version ?? "", @"\d+(\.\d+){0,3}").Value;
            this.Version = new Version(v.Length == 0 ? "0.0" : v.Contains('.') ? v : v + ".0");
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; protected set; }
        public DependencyFlags Flags { get; protected set; }

        /// <summary>
        /// Versions are not checked in this stub; BepInEx's BepInDependency can also carry a
        /// minimum version, and a dependency older than that stops the plug-in from loading.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags flags = DependencyFlags.HardDependency)
        { this.DependencyGUID = DependencyGUID; Flags = flags; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInIncompatibility : Attribute
    {
        public string IncompatibilityGUID { get; protected set; }
        public BepInIncompatibility(string IncompatibilityGUID) { this.IncompatibilityGUID = IncompatibilityGUID; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
        public IEnumerable<BepInDependency> Dependencies { get; internal set; }
        public IEnumerable<BepInIncompatibility> Incompatibilities { get; internal set; }
        internal Type Type;

        internal static PluginInfo FromType(Type t) => new PluginInfo
        {
            Metadata = t.GetCustomAttribute<BepInPlugin>(),
            Dependencies = t.GetCustomAttributes<BepInDependency>().ToList(),
            Incompatibilities = t.GetCustomAttributes<BepInIncompatibility>().ToList(),
            Type = t,
        };

        public override string ToString() => $"{Metadata?.Name} {Metadata?.Version}";
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }
        public PluginInfo Info { get; }

        protected BaseUnityPlugin()
        {
            var meta = GetType().GetCustomAttribute<BepInPlugin>()
                ?? throw new InvalidOperationException($"{GetType().FullName} has no BepInPlugin attribute");
            if (!Bootstrap.Chainloader.PluginInfos.TryGetValue(meta.GUID, out var info) || info.Type != GetType())
                info = PluginInfo.FromType(GetType());
            info.Instance = this;
            Info = info;
            Logger = new ManualLogSource(meta.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), false, meta);
        }
    }

    public static class Paths
    {
        /// <summary>
        /// This folder sits beside the running program and anyone may set it; in BepInEx it lies
        /// under the game's BepInEx folder and only BepInEx sets it.
        /// </summary>
        public static string ConfigPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
    }

    public static class Utility
    {
        public static bool IsNullOrWhiteSpace(this string self) => string.IsNullOrWhiteSpace(self);
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
        static GameObject ManagerObject;
        static readonly ManualLogSource Log = new ManualLogSource("BepInEx");

        /// <summary>
        /// This Start takes the plug-in assemblies as arguments; BepInEx's own Start takes none and
        /// finds plug-ins by scanning its plugins folder.
        /// </summary>
        public static void Start(params Assembly[] pluginAssemblies)
        {
            // Gather candidates: concrete BaseUnityPlugin types with [BepInPlugin], first GUID wins.
            var found = new Dictionary<string, PluginInfo>();
            foreach (var t in pluginAssemblies.SelectMany(a => a.GetTypes()).OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                if (t.IsAbstract || !typeof(BaseUnityPlugin).IsAssignableFrom(t)) continue;
                var info = PluginInfo.FromType(t);
                if (info.Metadata == null) continue;
                // On a repeated GUID, the type that comes first by full name wins here; BepInEx
                // instead keeps the highest version and skips the others.
                if (PluginInfos.ContainsKey(info.Metadata.GUID) || found.ContainsKey(info.Metadata.GUID))
                { Log.LogWarning($"Skipping [{info}] because a plugin with GUID {info.Metadata.GUID} is already present"); continue; }
                found[info.Metadata.GUID] = info;
            }

            // Incompatibilities against all candidates and already loaded plug-ins.
            foreach (var info in found.Values.ToList())
            {
                var clash = info.Incompatibilities.Select(i => Lookup(found, i.IncompatibilityGUID)).FirstOrDefault(o => o != null && o != info);
                if (clash == null) continue;
                Log.LogError($"Could not load [{info}] because it is incompatible with: [{clash}]");
                found.Remove(info.Metadata.GUID);
            }

            // Missing hard dependencies (repeat: removing one may orphan another).
            for (bool removed = true; removed;)
            {
                removed = false;
                foreach (var info in found.Values.ToList())
                {
                    var missing = info.Dependencies.FirstOrDefault(d => IsHard(d) && Lookup(found, d.DependencyGUID) == null);
                    if (missing == null) continue;
                    Log.LogError($"Could not load [{info}] because it has missing dependencies: {missing.DependencyGUID}");
                    found.Remove(info.Metadata.GUID);
                    removed = true;
                }
            }

            // Topological order: dependencies first, otherwise by GUID.
            var order = new List<PluginInfo>();
            var visited = new HashSet<string>();
            void Visit(PluginInfo p)
            {
                if (!visited.Add(p.Metadata.GUID)) return;
                foreach (var d in p.Dependencies.Select(d => d.DependencyGUID).OrderBy(x => x, StringComparer.Ordinal))
                    if (found.TryGetValue(d, out var dep)) Visit(dep);
                order.Add(p);
            }
            foreach (var g in found.Keys.OrderBy(x => x, StringComparer.Ordinal)) Visit(found[g]);

            if (!ManagerObject) ManagerObject = new GameObject("BepInEx_Manager");

            foreach (var info in order)
            {
                var lost = info.Dependencies.FirstOrDefault(d => IsHard(d) && !PluginInfos.ContainsKey(d.DependencyGUID));
                if (lost != null) { Log.LogError($"Skipping [{info}] because its dependency {lost.DependencyGUID} failed to load"); continue; }

                Log.LogInfo($"Loading [{info}]");
                PluginInfos[info.Metadata.GUID] = info;
                try { info.Instance = (BaseUnityPlugin)ManagerObject.AddComponent(info.Type); }
                catch (Exception e)
                {
                    Log.LogError($"Error loading [{info}]: {e.InnerException ?? e}");
                    PluginInfos.Remove(info.Metadata.GUID);
                }
            }
            Log.LogMessage("Chainloader startup complete");
        }

        public static void Stop()
        {
            if (ManagerObject) UnityEngine.Object.Destroy(ManagerObject);
            ManagerObject = null;
            PluginInfos.Clear();
        }

        static bool IsHard(BepInDependency d) => d.Flags.HasFlag(BepInDependency.DependencyFlags.HardDependency);

        static PluginInfo Lookup(Dictionary<string, PluginInfo> found, string guid) =>
            found.TryGetValue(guid, out var p) ? p : PluginInfos.TryGetValue(guid, out p) ? p : null;
    }
}
