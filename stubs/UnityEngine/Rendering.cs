// Stand-in for the Unity engine (UnityEngine): Shader, Material, textures, renderers (data only, no rendering). Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        // One cached Shader per name; never null for a non-empty name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!shaders.TryGetValue(name, out var s) || s.destroyed) shaders[name] = s = new Shader { name = name, isAsset = true };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; }
    }

    public class Texture2D : Object { public Texture2D(int width, int height) { } }
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
    }
}

namespace UnityEngine.Rendering.VirtualTexturing
{
    // Only imported with `using static`.
    public static class Debugging { }
}
