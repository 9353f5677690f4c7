// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (Invoke). Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        public GameObject gameObject => go; public Transform transform => go?.transform;
        public override string name { get => go is null ? base.name : go.name; set { if (go is null) base.name = value; else go.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>(); public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        internal override bool InScene() => !(go is null) && go.InScene();
        internal override void DestroyNow()
        {
            if (this is Transform && !(go is null) && !go.dying) { dying = false; Debug.LogWarning("Destroying the Transform component is not permitted."); return; }
            Teardown();
            go?.components.Remove(this);
        }
        // With siblings, the GameObject marks them destroyed after all their OnDestroy ran, as Unity does.
        internal void Teardown(bool siblingsAlive = false)
        {
            dying = true;
            if (this is Behaviour b && b.live) { b.live = false; Lifecycle.Send(this, "OnDisable"); }
            if (awoken) Lifecycle.Send(this, "OnDestroy");
            destroyed = !siblingsAlive;
            if (this is MonoBehaviour mb) mb.CancelInvoke();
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
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        sealed class Inv { public MonoBehaviour mb; public string name; public float due, rate; public bool dead; }
        static readonly List<Inv> invokes = new List<Inv>();
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invokes.Add(new Inv { mb = this, name = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Cancel(i => ReferenceEquals(i.mb, this));
        public void CancelInvoke(string methodName) => Cancel(i => ReferenceEquals(i.mb, this) && i.name == methodName);
        static void Cancel(Predicate<Inv> p) { foreach (var i in invokes) if (p(i)) i.dead = true; invokes.RemoveAll(p); }
        internal static void ClearAll() => Cancel(i => true);
        // Fires every due invoke (repeating ones as often as they are due); only while the behaviour is live.
        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
                for (int guard = 0; !i.dead && i.due <= Time.time + 1e-4f && guard < 10000; guard++)
                {
                    if (i.rate > 0) i.due += i.rate; else { i.dead = true; invokes.Remove(i); }
                    // A due invoke is used up but not called while its behaviour is not live. This
                    // differs from Unity, where Invoke and InvokeRepeating still fire on a
                    // MonoBehaviour that has been disabled.
                    if (!i.mb.live) continue;
                    var m = Lifecycle.Find(i.mb.GetType(), i.name);
                    if (m is null) Debug.LogError($"Trying to Invoke method: {i.mb.GetType().Name}.{i.name} couldn't be called.");
                    else Lifecycle.Call(i.mb, m);
                }
        }
    }
}
