// Stand-in for the Unity engine (UnityEngine): UnityEngine.UI, TMPro and UnityEngine.InputSystem placeholder types (data only). Not Unity's code.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public virtual Color color { get; set; } = Color.white; public virtual Material material { get; set; } }
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get; set; } = 1;
    }
    public class Text : Graphic { public virtual string text { get; set; } = ""; public int fontSize { get; set; } = 14; }
    public class RawImage : Graphic { public Texture texture { get; set; } }
    public class LayoutElement : Behaviour { }
    public class HorizontalLayoutGroup : Behaviour { }
    public class VerticalLayoutGroup : Behaviour { }
    public class ContentSizeFitter : Behaviour { }
    public class Button : Behaviour { }
}

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public enum TextAlignmentOptions { Center, Left, Right, Top, Bottom, Midline, TopLeft, TopRight, BottomLeft, BottomRight, Justified, Flush }

    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public FontStyles fontStyle { get; set; }
        public float fontSize { get; set; } = 36;
        public float fontSizeMin { get; set; } = 18;
        public float fontSizeMax { get; set; } = 72;
        public bool enableAutoSizing { get; set; }
        public bool richText { get; set; } = true;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public void SetText(string sourceText) => text = sourceText;
        // Text with rich-text tags <...> removed.
        public string GetParsedText() => richText ? Regex.Replace(text ?? "", "<[^>]*>", "") : text ?? "";
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}

namespace UnityEngine.InputSystem
{
    public enum Key { None }
}
