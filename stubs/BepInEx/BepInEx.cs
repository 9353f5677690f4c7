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

        public BepInPlugin(string GUID, string Name, string Version)
        { this.GUID = GUID; this.Name = Name; this.Version = ParseVersion(Version); }

        // Lenient: keeps the leading "1.2.3" part, pads a lone major number, else 0.0.
        internal static Version ParseVersion(string text)
        {
            var m = Regex.Match(text ?? "", @"\d+(\.\d+){0,3}");
            string v = m.Success ? m.Value : "0.0";
            if (!v.Contains('.')) v += ".0";
            return Version.TryParse(v, out var result) ? result : new Version(0, 0);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; protected set; }
        public DependencyFlags Flags { get; protected set; }
        public Version MinimumVersion { get; protected set; }

        public BepInDependency(string DependencyGUID, DependencyFlags flags = DependencyFlags.HardDependency)
        { this.DependencyGUID = DependencyGUID; Flags = flags; MinimumVersion = new Version(0, 0); }
        public BepInDependency(string guid, string minimumVersion) : this(guid)
        { MinimumVersion = BepInPlugin.ParseVersion(minimumVersion); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInIncompatibility : Attribute
    {
        public string IncompatibilityGUID { get; protected set; }
        public BepInIncompatibility(string IncompatibilityGUID) { this.IncompatibilityGUID = IncompatibilityGUID; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public string ProcessName { get; protected set; }
        public BepInProcess(string ProcessName) { this.ProcessName = ProcessName; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
        public IEnumerable<BepInDependency> Dependencies { get; internal set; } = Array.Empty<BepInDependency>();
        public IEnumerable<BepInIncompatibility> Incompatibilities { get; internal set; } = Array.Empty<BepInIncompatibility>();
        public string Location { get; internal set; }
        internal Type Type;

        internal static PluginInfo FromType(Type t) => new PluginInfo
        {
            Metadata = t.GetCustomAttribute<BepInPlugin>(),
            Dependencies = t.GetCustomAttributes<BepInDependency>().ToList(),
            Incompatibilities = t.GetCustomAttributes<BepInIncompatibility>().ToList(),
            Location = t.Assembly.Location,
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
            Logger = BepInEx.Logging.Logger.CreateLogSource(meta.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), false, meta);
        }
    }

    public static class Paths
    {
        public static string BepInExRootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "BepInEx");
        public static string ConfigPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
        public static string PluginPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins");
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
        public static GameObject ManagerObject { get; private set; }
        static readonly ManualLogSource Log = new ManualLogSource("BepInEx");

        public static void Start(params Assembly[] pluginAssemblies)
        {
            // Gather candidates: concrete BaseUnityPlugin types with [BepInPlugin], first GUID wins.
            var found = new Dictionary<string, PluginInfo>();
            foreach (var asm in pluginAssemblies)
                foreach (var t in TypesOf(asm).OrderBy(t => t.FullName, StringComparer.Ordinal))
                {
                    if (!t.IsClass || t.IsAbstract || !typeof(BaseUnityPlugin).IsAssignableFrom(t)) continue;
                    var info = PluginInfo.FromType(t);
                    if (info.Metadata == null) continue;
                    if (PluginInfos.ContainsKey(info.Metadata.GUID) || found.ContainsKey(info.Metadata.GUID))
                    { Log.LogWarning($"Skipping [{info}] because a plugin with GUID {info.Metadata.GUID} is already present"); continue; }
                    found[info.Metadata.GUID] = info;
                }

            // Incompatibilities against all candidates and already loaded plug-ins.
            foreach (var info in found.Values.ToList())
            {
                var clash = info.Incompatibilities.Select(i => i.IncompatibilityGUID)
                    .Select(g => found.TryGetValue(g, out var o) ? o : PluginInfos.TryGetValue(g, out o) ? o : null)
                    .FirstOrDefault(o => o != null && o != info);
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
                    var missing = info.Dependencies.FirstOrDefault(d => d.Flags.HasFlag(BepInDependency.DependencyFlags.HardDependency)
                        && !(Lookup(found, d.DependencyGUID) is PluginInfo dep && dep.Metadata.Version >= d.MinimumVersion));
                    if (missing == null) continue;
                    Log.LogError($"Could not load [{info}] because it has missing dependencies: {missing.DependencyGUID}" +
                                 (missing.MinimumVersion > new Version(0, 0) ? $" (v{missing.MinimumVersion} or newer)" : ""));
                    found.Remove(info.Metadata.GUID);
                    removed = true;
                }
            }

            // Topological order: dependencies first, otherwise by GUID.
            var order = new List<PluginInfo>();
            var state = new Dictionary<string, int>(); // 1 = visiting, 2 = done
            void Visit(PluginInfo p)
            {
                string g = p.Metadata.GUID;
                    if (state.TryGetValue(g, out int s)) { if (s == 1) Log.LogWarning($"Dependency cycle involving [{p}]"); return; }
                state[g] = 1;
                foreach (var d in p.Dependencies.Select(d => d.DependencyGUID).OrderBy(x => x, StringComparer.Ordinal))
                    if (found.TryGetValue(d, out var dep)) Visit(dep);
                state[g] = 2;
                order.Add(p);
            }
            foreach (var g in found.Keys.OrderBy(x => x, StringComparer.Ordinal)) Visit(found[g]);

            if (!ManagerObject)
            {
                ManagerObject = new GameObject("BepInEx_Manager");
                UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
            }

            foreach (var info in order)
            {
                var lost = info.Dependencies.FirstOrDefault(d => d.Flags.HasFlag(BepInDependency.DependencyFlags.HardDependency)
                    && !PluginInfos.ContainsKey(d.DependencyGUID));
                if (lost != null) { Log.LogError($"Skipping [{info}] because its dependency {lost.DependencyGUID} failed to load"); continue; }

                Log.LogInfo($"Loading [{info}]");
                PluginInfos[info.Metadata.GUID] = info;
                try { info.Instance = (BaseUnityPlugin)ManagerObject.AddComponent(info.Type); }
                catch (Exception e)
                {
                    var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Log.LogError($"Error loading [{info}]: {inner}");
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

        static PluginInfo Lookup(Dictionary<string, PluginInfo> found, string guid) =>
            found.TryGetValue(guid, out var p) ? p : PluginInfos.TryGetValue(guid, out p) ? p : null;

        static IEnumerable<Type> TypesOf(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
