// Stand-in for the Unity engine (UnityEngine): message dispatch, Frame stepping, Time, Debug, Application, PlayerPrefs, LayerMask, attributes. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Unity messages (Awake, Start, Update...) found by name via reflection, whatever their access.
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type t, string n)
        {
            if (cache.TryGetValue((t, n), out var m)) return m;
            for (var b = t; b != null && m is null; b = b.BaseType)
                m = b.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return cache[(t, n)] = m;
        }
        internal static void Send(Object target, string n) { var m = Find(target.GetType(), n); if (!(m is null)) Call(target, m); }
        // Exceptions are logged like Unity does and never stop other objects.
        internal static void Call(Object target, MethodInfo m)
        {
            try
            {
                var r = m.Invoke(target, null);
                if (m.Name == "Start" && r is IEnumerator e && target is MonoBehaviour mb && !mb.destroyed) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.on && !b.live && !b.dying && !b.destroyed && b.go.InWorld) { b.live = true; Send(b, "OnEnable"); }
        }
        // Parents before children, components in order.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.InWorld) return;
                if (!c.dying && !c.destroyed && ReferenceEquals(c.go, go)) Wake(c);
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.InWorld) Activate(ch.gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            if (go.InWorld) return;
            foreach (var c in go.components.ToArray()) if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable"); }
            foreach (var ch in go.transform.children.ToArray()) Deactivate(ch.gameObject);
        }
        internal static void Changed(GameObject go, bool was) { bool now = go.InWorld; if (!was && now) Activate(go); else if (was && !now) Deactivate(go); }
    }

    // Stand-in only: drives the frame loop (Start, Update, LateUpdate, invokes, coroutines).
    public static class Frame
    {
        public static int Count => Time.frameCount;
        public static void Step(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime * Time.timeScale; Time.unscaledDeltaTime = deltaTime;
            Time.time += Time.deltaTime; Time.unscaledTime += deltaTime; Time.frameCount++;
            var mbs = Object.Live().OfType<MonoBehaviour>().Where(m => m.live).ToArray();
            foreach (var m in mbs) if (m.live && !m.started) { m.started = true; Lifecycle.Send(m, "Start"); }
            foreach (var m in mbs) if (m.live && m.started) Lifecycle.Send(m, "Update");
            foreach (var m in mbs) if (m.live && m.started) Lifecycle.Send(m, "LateUpdate");
            MonoBehaviour.RunInvokes(); MonoBehaviour.RunCoroutines();
        }
        public static void Run(float seconds, float deltaTime = 0.02f) { for (int i = (int)Math.Ceiling(seconds / deltaTime - 1e-4); i > 0; i--) Step(deltaTime); }
        // Destroys every placed GameObject, clears invokes/coroutines and resets the clock.
        public static void Reset()
        {
            foreach (var o in Object.Live())
                if (o is GameObject g && !g.destroyed && g.transform.parentT is null && g.Placed) Object.Destroy(g);
            MonoBehaviour.ClearAll();
            Time.time = Time.unscaledTime = 0; Time.deltaTime = Time.unscaledDeltaTime = 0.02f; Time.frameCount = 0; Time.timeScale = 1;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; } = 0.02f;
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    // Everything goes to Console.Out; warnings/errors/exceptions get a short prefix.
    public static class Debug
    {
        static string S(object m) => m?.ToString() ?? "Null";
        public static void Log(object message) => Console.WriteLine(S(message));
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + S(message));
        public static void LogError(object message) => Console.WriteLine("[Error] " + S(message));
        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }

    public static class Application
    {
        public static bool isPlaying { get; set; } = true;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn");
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    // In-memory only.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> d = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => d.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => d.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => d.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => d[key] = value; public static void SetFloat(string key, float value) => d[key] = value;
        public static void SetString(string key, string value) => d[key] = value; public static bool HasKey(string key) => d.ContainsKey(key);
        public static void DeleteKey(string key) => d.Remove(key); public static void DeleteAll() => d.Clear();
        public static void Save() { }
    }

    // Built-in layer names; unknown names are given free layers 8..31 on first use.
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            if (!names.Contains(layerName) && names.Count < 32) names.Add(layerName);
            return names.IndexOf(layerName);
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Count ? names[layer] : "";
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public readonly int minLines, maxLines;
        public TextAreaAttribute() : this(3, 3) { }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }
}
