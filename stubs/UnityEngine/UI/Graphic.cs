// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, VertexHelper, CanvasUpdate, ICanvasElement (Unity UI), written from this project's callers.
using System.Collections.Generic;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public partial interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    /// <summary>Vertices and triangles a graphic emits on rebuild; kept in lists, not drawn.</summary>
    public partial class VertexHelper : System.IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color> m_Colors = new List<Color>();
        readonly List<Vector2> m_Uv0 = new List<Vector2>();
        readonly List<int> m_Indices = new List<int>();
        public int currentVertCount => m_Positions.Count;
        public int currentIndexCount => m_Indices.Count;
        public void Clear() { m_Positions.Clear(); m_Colors.Clear(); m_Uv0.Clear(); m_Indices.Clear(); }
        public void AddVert(Vector3 position, Color color, Vector2 uv0) { m_Positions.Add(position); m_Colors.Add(color); m_Uv0.Add(uv0); }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void Dispose() { Clear(); }
    }

    /// <summary>
    /// Colour, material and raycast target of a UI element. Rebuild(PreRender) runs OnPopulateMesh when the vertices
    /// are dirty. Raycast applies the ICanvasRaycastFilter and CanvasGroup components up the hierarchy as Unity does.
    /// </summary>
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract partial class Graphic : UIBehaviour, ICanvasElement
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        bool m_VertsDirty;
        bool m_MaterialDirty;

        public virtual Color color { get => m_Color; set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material defaultMaterial => Canvas.GetDefaultCanvasMaterial();
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set { if (m_Material != value) { m_Material = value; SetMaterialDirty(); } } }
        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// The dirty setters here only raise flags; Unity's also return early for an inactive
        /// graphic and register it with CanvasUpdateRegistry, so here Rebuild runs only when
        /// something calls it.
        /// </summary>
        public virtual void SetVerticesDirty() { m_VertsDirty = true; }
        public virtual void SetMaterialDirty() { m_MaterialDirty = true; }

        public virtual void Rebuild(CanvasUpdate update)
        {
            // Unity's Rebuild also returns early while the canvas renderer is culled.
            if (update != CanvasUpdate.PreRender)
                return;
            if (m_VertsDirty)
            {
                UpdateGeometry();
                m_VertsDirty = false;
            }
            if (m_MaterialDirty)
            {
                UpdateMaterial();
                m_MaterialDirty = false;
            }
        }

        protected virtual void UpdateGeometry()
        {
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                canvasRenderer.vertexCount = vh.currentVertCount;
            }
        }

        /// <summary>
        /// Only the colour reaches the renderer here; Unity's UpdateMaterial gives it
        /// materialForRendering and mainTexture instead.
        /// </summary>
        protected virtual void UpdateMaterial() { canvasRenderer.SetColor(m_Color); }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), m_Color, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), m_Color, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), m_Color, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), m_Color, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
                return false;
            bool ignoreParentGroups = false;
            for (Transform t = transform; t != null; )
            {
                bool continueTraversal = true;
                foreach (var c in t.GetComponents<Component>())
                {
                    if (c is Canvas cv && cv.overrideSorting)
                        continueTraversal = false;
                    if (!(c is ICanvasRaycastFilter filter) || (c is Behaviour b && !b.isActiveAndEnabled))
                        continue;
                    bool valid = true;
                    if (c is CanvasGroup group)
                    {
                        if (!ignoreParentGroups && group.ignoreParentGroups)
                        {
                            ignoreParentGroups = true;
                            valid = filter.IsRaycastLocationValid(sp, eventCamera);
                        }
                        else if (!ignoreParentGroups)
                            valid = filter.IsRaycastLocationValid(sp, eventCamera);
                    }
                    else
                        valid = filter.IsRaycastLocationValid(sp, eventCamera);
                    if (!valid)
                        return false;
                }
                t = continueTraversal ? t.parent : null;
            }
            return true;
        }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
        public bool maskable = true;
        public bool isMaskingGraphic;
    }
}
