// Stand-in for UnityEngine.UI.Text (Unity UI), written from this project's callers.
namespace UnityEngine.UI
{
    /// <summary>Text string, font and layout settings, stored and read back (no glyphs are laid out).</summary>
    public partial class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;

        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public float lineSpacing = 1f;

        public virtual string text { get => m_Text; set { value = value ?? ""; if (m_Text != value) { m_Text = value; SetVerticesDirty(); } } }
        public Font font { get => m_Font; set { if (m_Font != value) { m_Font = value; SetAllDirty(); } } }
        public override Texture mainTexture => m_Font != null && m_Font.material != null ? m_Font.material.mainTexture : null;
    }
}
