// Stand-in for the Unity engine (UnityEngine): Object base class, object registry, Instantiate/Destroy, Resources. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        static readonly List<Object> registry = new List<Object>(); // every live Object, in creation order
        string objName = "";
        internal bool destroyed, dying, isAsset;
        public Object() { registry.Add(this); }
        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        // Fake null: a destroyed Object compares equal to null.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        internal static List<Object> Live() { registry.RemoveAll(o => o.destroyed); return new List<Object>(registry); }
        internal virtual bool InScene() => !isAsset;
        internal virtual void DestroyNow() => destroyed = true;
        // Destruction is immediate in this stand-in (Unity defers it to the end of the frame).
        public static void Destroy(Object obj) { if (!Dead(obj) && !obj.dying) { obj.dying = true; obj.DestroyNow(); } }
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Live().OfType<T>().Where(o => o.InScene()).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);
        static Object Clone(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject or a Component can be cloned here: any other Object, such as a
            // Material, fails this cast with an InvalidCastException. Unity's Instantiate clones
            // any Object.
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcGo, null, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map.ToArray()) if (kv.Key is Component sc) CopyFields(sc, kv.Value, sc.GetType(), false, map, 0);
            root.asset = false;
            if (!(parent is null) && !parent.destroyed) root.transform.Attach(parent);
            if (place) { root.transform.position = pos; root.transform.rotation = rot; }
            if (root.InWorld) Lifecycle.Activate(root);
            return map[original];
        }
        // Builds the copy as an asset-rooted hierarchy so no messages run until it is complete.
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType(), parent is null) { active = src.active };
            Transform st = src.transform, dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation;
            if (!(parent is null)) dt.Attach(parent);
            map[src] = go; map[st] = dt;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var n = map[c] = go.Raw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).on = b.on;
            }
            foreach (var ch in st.children) CloneTree(ch.gameObject, dt, map);
            return go;
        }
        static bool StopType(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        // Copies fields the way Unity serialises them (see CopyValue for the per-value rules).
        static void CopyFields(object src, object dst, Type t, bool all, Dictionary<Object, Object> map, int depth)
        {
            for (; t != null && !StopType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (all || f.IsPublic || t.Assembly == typeof(Object).Assembly || f.IsDefined(typeof(SerializeField), false)))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone. Unity gives a null field of a [Serializable]
            // class type a new default instance when it copies it.
            if (v is null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a && a.Rank == 1)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            { var nl = (IList)Activator.CreateInstance(t); foreach (var x in (IList)v) nl.Add(CopyValue(x, map, depth)); return nl; }
            if (depth < 10 && t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, n, t, true, map, depth + 1);
                return n;
            }
            // Any other reference value is shared by reference with the original. This covers a
            // Dictionary, a multi-dimensional array, or a class without [Serializable] or from a
            // System namespace. Unity does not serialise such fields, so the clone keeps whatever
            // its own construction put there.
            return v;
        }
    }

    public class Resources
    {
        // Everything alive, including assets/prefabs and inactive objects.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live().OfType<T>().ToArray();
    }
}
