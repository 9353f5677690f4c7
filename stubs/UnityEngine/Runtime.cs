// Stand-in for the Unity engine (UnityEngine): message dispatch, Frame stepping, Time, Debug, attributes. Not Unity's code.
using System;
using System.Collections.Generic;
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
            // A message method that returns IEnumerator, such as a coroutine Start, only has its
            // enumerator created here, so its body never runs. Unity starts such a method as a
            // coroutine.
            try { m.Invoke(target, null); }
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

    // Stand-in only: drives the frame loop (Start, Update, invokes).
    public static class Frame
    {
        public static void Step(float deltaTime = 0.02f)
        {
            Time.time += deltaTime; Time.frameCount++;
            var mbs = Object.Live().OfType<MonoBehaviour>().Where(m => m.live).ToArray();
            foreach (var m in mbs) if (m.live && !m.started) { m.started = true; Lifecycle.Send(m, "Start"); }
            foreach (var m in mbs) if (m.live && m.started) Lifecycle.Send(m, "Update");
            MonoBehaviour.RunInvokes();
        }
        public static void Run(float seconds, float deltaTime = 0.02f) { for (int i = (int)Math.Ceiling(seconds / deltaTime - 1e-4); i > 0; i--) Step(deltaTime); }
        // Destroys every placed GameObject, clears invokes and resets the clock.
        public static void Reset()
        {
            foreach (var o in Object.Live())
                if (o is GameObject g && !g.destroyed && g.transform.parentT is null && g.Placed) Object.Destroy(g);
            MonoBehaviour.ClearAll();
            Time.time = 0; Time.frameCount = 0;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    // Everything goes to Console.Out with a short prefix.
    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}
