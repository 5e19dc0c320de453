// Stand-in for the Unity engine (UnityEngine.UI.Text and the UnityEngine text types it uses): holds its string, colour and alignment.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
    }

    /// <summary>Lays out a string; with no font metrics here, every character of the string is one generated character.</summary>
    public class TextGenerator
    {
        public int characterCount { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            characterCount = str == null ? 0 : str.Length;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;
        private readonly TextGenerator m_TextCache = new TextGenerator();

        /// <summary>The string shown; null is kept as the empty string, as in Unity.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        /// <summary>Width the text would take: about half of Unity's default 14-point size per character (no font metrics here).</summary>
        public virtual float preferredWidth { get { return m_Text.Length * 7f; } }

        public TextGenerator cachedTextGenerator { get { return m_TextCache; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { generationExtents = extents };
        }

        protected override void OnPopulateMesh(VertexHelper toFill) { }
    }
}
