// Stand-in for TMPro (TextMeshPro package: TMP_Text, TextMeshProUGUI, TMP_FontAsset, TextAlignmentOptions), written from this project's callers.
using UnityEngine;
using UnityEngine.UI;
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    /// <summary>A font asset: its atlas material is what texts using it share.</summary>
    public partial class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    /// <summary>
    /// Text, font and alignment are stored. fontSharedMaterial defaults to the font's material; reading fontMaterial
    /// makes (once) an instance of the shared material for this text, as TextMeshPro does.
    /// </summary>
    public abstract partial class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        protected Material m_sharedMaterial;
        Material m_fontMaterialInstance;

        public float fontSize = 36f;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public bool richText = true;
        public bool enableWordWrapping = true;

        public virtual string text { get => m_text; set { value = value ?? ""; if (m_text != value) { m_text = value; SetVerticesDirty(); } } }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set { if (m_fontAsset != value) { m_fontAsset = value; m_sharedMaterial = value != null ? value.material : null; m_fontMaterialInstance = null; SetAllDirty(); } }
        }

        public virtual Material fontSharedMaterial
        {
            get => m_sharedMaterial != null ? m_sharedMaterial : m_fontAsset != null ? m_fontAsset.material : null;
            set { m_sharedMaterial = value; m_fontMaterialInstance = null; SetMaterialDirty(); }
        }

        /// <summary>
        /// Holds one material at most: an empty array when there is none, and the setter keeps only
        /// the first element. TextMeshPro's own getter also lists the materials of sub-meshes for
        /// fallback fonts and sprites.
        /// </summary>
        public virtual Material[] fontSharedMaterials
        {
            get { Material m = fontSharedMaterial; return m != null ? new[] { m } : new Material[0]; }
            set { fontSharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        }

        public virtual Material fontMaterial
        {
            get
            {
                if (m_fontMaterialInstance == null && fontSharedMaterial != null)
                    m_fontMaterialInstance = new Material(fontSharedMaterial);
                return m_fontMaterialInstance;
            }
            set { m_sharedMaterial = value; m_fontMaterialInstance = value; SetMaterialDirty(); }
        }

        public override Material material { get => fontSharedMaterial; set => fontSharedMaterial = value; }
        public override Texture mainTexture => fontSharedMaterial != null ? fontSharedMaterial.mainTexture : null;
    }

    public partial class TextMeshProUGUI : TMP_Text { }
}
