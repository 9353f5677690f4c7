// Stand-in for the Unity engine (UnityEngine): Shader, Material, textures, renderers, physics/scene components (data only, no rendering). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> idNames = new List<string>();
        internal Shader() { }
        // One cached Shader per name; never null for a non-empty name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!shaders.TryGetValue(name, out var s) || s.destroyed) shaders[name] = s = new Shader { name = name, isAsset = true };
            return s;
        }
        public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out int i)) { ids[name] = i = idNames.Count; idNames.Add(name); } return i; }
        internal static string IdName(int id) => id >= 0 && id < idNames.Count ? idNames[id] : "";
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public string[] shaderKeywords { get; set; } = new string[0];
        public int renderQueue { get; set; } = 2000;
        public Material(Shader shader) { this.shader = shader; props["_Color"] = Color.white; props["_MainTex"] = null; props["_EmissionColor"] = Color.black; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; renderQueue = source.renderQueue; shaderKeywords = (string[])source.shaderKeywords.Clone();
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        internal override Object CloneObject() => new Material(this);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public bool HasProperty(string name) => props.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(Shader.IdName(nameID));
        public void SetColor(string name, Color value) => props[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.IdName(nameID), value);
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : default;
        public Color GetColor(int nameID) => GetColor(Shader.IdName(nameID));
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdName(nameID), value);
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
        public float GetFloat(int nameID) => GetFloat(Shader.IdName(nameID));
        public void SetInt(string name, int value) => SetFloat(name, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
        public void EnableKeyword(string keyword) { if (!IsKeywordEnabled(keyword)) shaderKeywords = shaderKeywords.Append(keyword).ToArray(); }
        public void DisableKeyword(string keyword) => shaderKeywords = shaderKeywords.Where(k => k != keyword).ToArray();
        public bool IsKeywordEnabled(string keyword) => shaderKeywords.Contains(keyword);
    }

    public class Texture : Object { public int width { get; set; } public int height { get; set; } }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
    public class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; private set; } public Rect rect { get; private set; } public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }
    public class Mesh : Object { }
    public class MeshFilter : Component { public Mesh sharedMesh { get; set; } public Mesh mesh { get => sharedMesh; set => sharedMesh = value; } }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        [NonSerialized] bool instanced;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = value is null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; instanced = false; }
        }
        // Like Unity, reading material(s) makes per-renderer copies once.
        public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; instanced = true; } }
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < mats.Length; i++)
                if (!(mats[i] is null)) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
        }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }

    public class Collider : Component { public bool enabled { get; set; } = true; public bool isTrigger { get; set; } }
    public class BoxCollider : Collider { public Vector3 center { get; set; } public Vector3 size { get; set; } = Vector3.one; }
    public class Rigidbody : Component { public bool isKinematic { get; set; } public bool useGravity { get; set; } = true; public Vector3 velocity { get; set; } }
    public class Canvas : Behaviour { }
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        // First enabled, placed, active camera tagged "MainCamera".
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }
    public class Light : Behaviour { public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1; public float range { get; set; } = 10; }
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true; public void Stop() => isPlaying = false;
    }
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true; public void Stop() => isPlaying = false;
    }
    public class Animator : Behaviour { public float speed { get; set; } = 1; }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Rendering.VirtualTexturing
{
    // Only imported with `using static`.
    public static class Debugging { }
}
