using UnityEngine;

namespace OreMines.Functions
{
    /// <summary>
    /// Shaders in the bundle are only stand-ins of the game's own. Each material under the prefab
    /// gets the game's shader of the same name.
    /// </summary>
    public static class ShaderReplacer
    {
        public static void Replace(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return;
            }
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material material in renderer.sharedMaterials)
                {
                    if (material != null && material.shader != null)
                    {
                        material.shader = Shader.Find(material.shader.name);
                    }
                }
            }
        }
    }
}
