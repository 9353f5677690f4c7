// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, hierarchy searches, placed vs asset). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, active = true; // asset: only meaningful on a hierarchy root
        readonly Transform tr;
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
            : this(name, components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), false)
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, Type transformType, bool asset) { this.name = name; this.asset = asset; tr = (Transform)Raw(transformType); }
        // Stand-in only: creates a prefab/asset GameObject (not placed in the scene, gets no messages).
        public static GameObject CreateAsset(string name) => new GameObject(name, typeof(Transform), true) { isAsset = true };
        public Transform transform => tr;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parentT is null || tr.parentT.gameObject.activeInHierarchy);
        internal bool Placed => !destroyed && !tr.root.gameObject.asset;
        internal bool InWorld => Placed && activeInHierarchy;
        internal override bool InScene() => InWorld;
        public void SetActive(bool value) { if (active == value) return; bool was = InWorld; active = value; Lifecycle.Changed(this, was); }
        internal Component Raw(Type t) { var c = (Component)Activator.CreateInstance(t, true); c.go = this; components.Add(c); return c; }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return componentType.IsInstanceOfType(tr) ? tr : null;
            for (var b = componentType; b != null; b = b.BaseType)
                if (b.IsDefined(typeof(DisallowMultipleComponent), false) && components.Any(b.IsInstanceOfType))
                {
                    Debug.LogWarning($"Can't add component '{componentType.Name}' to {name} because such a component is already added to the game object!");
                    return null;
                }
            var c = Raw(componentType);
            if (InWorld) Lifecycle.Wake(c);
            return c;
        }
        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        /// <summary>
        /// Unlike this stub, Unity's GetComponentInParent without includeInactive skips inactive
        /// GameObjects; here every ancestor is searched.
        /// </summary>
        public T GetComponentInParent<T>() => Ancestors().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var ch in tr.children.ToArray())
                foreach (var g in ch.gameObject.Tree(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Ancestors() { for (var t = tr; !(t is null); t = t.parentT) yield return t.gameObject; }
        // Children first, then own components; detaches from the parent.
        internal override void DestroyNow()
        {
            foreach (var ch in tr.children.ToArray())
                if (!ch.gameObject.dying) { ch.gameObject.dying = true; ch.gameObject.DestroyNow(); }
            foreach (var c in components.ToArray()) c.Teardown(siblingsAlive: true);
            foreach (var c in components) c.destroyed = true;
            components.Clear(); destroyed = true; tr.Attach(null);
        }
    }
}
