// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI), written from this project's callers.
namespace UnityEngine.UI
{
    /// <summary>Shows a sprite; overrideSprite, when set, is shown instead of sprite.</summary>
    public partial class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        Sprite m_OverrideSprite;
        float m_FillAmount = 1f;

        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public bool fillClockwise = true;
        public int fillOrigin;
        public bool preserveAspect;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set { if (m_OverrideSprite != value) { m_OverrideSprite = value; SetAllDirty(); } } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        /// <summary>
        /// With no sprite this gives null; Unity's Image falls back to the material's main texture
        /// or a white texture.
        /// </summary>
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
    }

    /// <summary>Shows a texture with a uv rect.</summary>
    public partial class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get => m_Texture; set { if (m_Texture != value) { m_Texture = value; SetAllDirty(); } } }
        public override Texture mainTexture => m_Texture;
    }
}
