// Stand-in for the Unity engine (UnityEngine): UnityEngine.UI, TMPro and UnityEngine.InputSystem placeholder types (data only). Not Unity's code.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color { get; set; } = Color.white; public Material material { get; set; } }
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
    }
}

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, SmallCaps = 32 }

    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public FontStyles fontStyle { get; set; }
    }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.InputSystem
{
    public enum Key { None }
}
