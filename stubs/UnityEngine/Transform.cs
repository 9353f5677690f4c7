// Stand-in for the Unity engine (UnityEngine): Transform hierarchy and positions, RectTransform. Not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        public Vector3 position
        {
            // World position and rotation ignore scale, because this stub has no scale. In Unity a
            // parent's scale also multiplies the local position.
            get => parentT is null ? localPosition : parentT.position + parentT.rotation * localPosition;
            set => localPosition = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
        }
        public Quaternion rotation
        {
            get => parentT is null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!(p is null) && p.destroyed) p = null;
            if (ReferenceEquals(p, parentT)) return;
            for (var t = p; !(t is null); t = t.parentT)
                if (ReferenceEquals(t, this)) { Debug.LogError("Can't parent " + name + " under its own child."); return; }
            var g = gameObject;
            bool was = g.InWorld;
            Vector3 wp = position; Quaternion wr = rotation;
            Attach(p);
            if (worldPositionStays) { position = wp; rotation = wr; }
            Lifecycle.Changed(g, was);
        }
        internal void Attach(Transform p) { parentT?.children.Remove(this); parentT = p; p?.children.Add(this); }
        public Transform root { get { var t = this; while (!(t.parentT is null)) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string n) { var t = this; foreach (var part in n.Split('/')) if ((t = t?.children.FirstOrDefault(c => c.name == part)) is null) return null; return t; }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform { }
}
