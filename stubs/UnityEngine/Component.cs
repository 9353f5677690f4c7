// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (Invoke, coroutines) and yield instructions. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        public GameObject gameObject => go; public Transform transform => go?.transform;
        public override string name { get => go is null ? base.name : go.name; set { if (go is null) base.name = value; else go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>(); public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component); public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(); public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>();
        internal override bool InScene() => !(go is null) && go.InScene();
        internal override void DestroyNow()
        {
            if (this is Transform && !(go is null) && !go.dying) { dying = false; Debug.LogWarning("Destroying the Transform component is not permitted."); return; }
            Teardown();
            go?.components.Remove(this);
        }
        internal void Teardown()
        {
            dying = true;
            if (this is Behaviour b && b.live) { b.live = false; Lifecycle.Send(this, "OnDisable"); }
            if (awoken) Lifecycle.Send(this, "OnDestroy");
            destroyed = true;
            if (this is MonoBehaviour mb) mb.CancelAll();
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true, live; // live: OnEnable delivered (placed, active in hierarchy, enabled)
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (value && !live && awoken && !(go is null) && go.InWorld && !dying) { live = true; Lifecycle.Send(this, "OnEnable"); }
                else if (!value && live) { live = false; Lifecycle.Send(this, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled => on && !(go is null) && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        const float Eps = 1e-4f;
        sealed class Inv { public MonoBehaviour mb; public string name; public float due, rate; public bool dead; }
        static readonly List<Inv> invokes = new List<Inv>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        public static void print(object message) => Debug.Log(message);
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invokes.Add(new Inv { mb = this, name = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Cancel(i => ReferenceEquals(i.mb, this));
        public void CancelInvoke(string methodName) => Cancel(i => ReferenceEquals(i.mb, this) && i.name == methodName);
        public bool IsInvoking(string methodName) => invokes.Any(i => ReferenceEquals(i.mb, this) && i.name == methodName);
        public bool IsInvoking() => invokes.Any(i => ReferenceEquals(i.mb, this));
        static void Cancel(Predicate<Inv> p) { foreach (var i in invokes) if (p(i)) i.dead = true; invokes.RemoveAll(p); }
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null) throw new NullReferenceException("routine is null");
            if (go is null || !go.InWorld) { Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!"); return null; }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine); routines.Add(c); Advance(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (!(routine is null)) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines) if (ReferenceEquals(c.owner, this) && ReferenceEquals(c.root, routine)) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in routines) if (ReferenceEquals(c.owner, this)) c.done = true; }
        internal void CancelAll() { CancelInvoke(); StopAllCoroutines(); }
        internal static void ClearAll() { Cancel(i => true); foreach (var c in routines) c.done = true; routines.Clear(); }
        // Fires every due invoke (repeating ones as often as they are due); only while the behaviour is live.
        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
                for (int guard = 0; !i.dead && i.due <= Time.time + Eps && guard < 10000; guard++)
                {
                    if (i.rate > 0) i.due += i.rate; else { i.dead = true; invokes.Remove(i); }
                    if (!i.mb.live) continue;
                    var m = Lifecycle.Find(i.mb.GetType(), i.name);
                    if (m is null) Debug.LogError($"Trying to Invoke method: {i.mb.GetType().Name}.{i.name} couldn't be called.");
                    else Lifecycle.Call(i.mb, m);
                }
        }
        internal static void RunCoroutines()
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done || !c.owner.live || Time.frameCount < c.frame || c.until > Time.time + Eps || (c.waitFor != null && !c.waitFor.done)) continue;
                if (c.cond != null)
                {
                    bool ok;
                    try { ok = c.cond(); } catch (Exception e) { Debug.LogException(e); c.done = true; continue; }
                    if (!ok) continue;
                    c.cond = null;
                }
                Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }
        // Runs a coroutine until its next yield; nested IEnumerators run as sub-coroutines.
        static void Advance(Coroutine c)
        {
            c.waitFor = null; c.until = 0;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
                c.frame = Time.frameCount + 1;
                switch (top.Current)
                {
                    case IEnumerator sub: c.stack.Push(sub); continue;
                    case WaitForSeconds w: c.until = Time.time + w.seconds; return;
                    case Coroutine other: c.waitFor = other; return;
                    case WaitUntil wu: c.cond = wu.predicate; return;
                    case WaitWhile ww: c.cond = () => !ww.predicate(); return;
                    default: return;
                }
            }
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame; // earliest frame to resume
        internal float until; // earliest Time.time to resume
        internal Coroutine waitFor;
        internal Func<bool> cond;
        internal bool done;
        internal Coroutine() { }
    }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitUntil : YieldInstruction { internal readonly Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }
    public sealed class WaitWhile : YieldInstruction { internal readonly Func<bool> predicate; public WaitWhile(Func<bool> predicate) { this.predicate = predicate; } }
}
