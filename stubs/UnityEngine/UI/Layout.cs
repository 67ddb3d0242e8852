// Stand-in for UnityEngine.UI layout (LayoutGroup, GridLayoutGroup, LayoutRebuilder), UnityEngine.RectOffset and TextAnchor (Unity UI), written from this project's callers.
using System.Collections.Generic;
using UnityEngine.EventSystems;
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    [System.Serializable]
    public partial class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Positions the active child RectTransforms; runs when marked dirty (enable, property change) in LateUpdate, or at once through LayoutRebuilder.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        bool m_Dirty;

        public RectOffset padding { get => m_Padding; set { m_Padding = value; SetDirty(); } }
        public TextAnchor childAlignment { get => m_ChildAlignment; set { m_ChildAlignment = value; SetDirty(); } }
        protected RectTransform rectTransform => (RectTransform)transform;

        /// <summary>
        /// Unity also leaves out children whose ILayoutIgnorer reports ignoreLayout. This list
        /// keeps every active RectTransform child and is built anew on each read.
        /// </summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform)
                    if (t is RectTransform rt && t.gameObject.activeInHierarchy)
                        list.Add(rt);
                return list;
            }
        }

        internal abstract void SetLayout();

        protected void SetDirty() { m_Dirty = true; }
        protected override void OnEnable() { base.OnEnable(); SetDirty(); }
        protected override void OnRectTransformDimensionsChange() { SetDirty(); }
        protected virtual void OnTransformChildrenChanged() { SetDirty(); }

        protected virtual void LateUpdate()
        {
            if (!m_Dirty)
                return;
            m_Dirty = false;
            SetLayout();
        }

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            Rect r = rectTransform.rect;
            float surplus = (axis == 0 ? r.width : r.height) - required;
            float alignment = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
        }

        /// <summary>
        /// Unity also adds the child to the group's driven-properties tracker, so the child's
        /// anchors, position and size show as driven. This stub only moves the child.
        /// </summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect != null)
                rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }
    }

    /// <summary>Lays children out in cells of cellSize with spacing, filling rows or columns as Unity's grid does.</summary>
    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;
        /// <summary>
        /// startCorner and startAxis are plain fields here, so setting them does not mark the group
        /// dirty. Unity's properties for them do, and the grid is laid out again.
        /// </summary>
        public Corner startCorner;
        public Axis startAxis;

        public Vector2 cellSize { get => m_CellSize; set { m_CellSize = value; SetDirty(); } }
        public Vector2 spacing { get => m_Spacing; set { m_Spacing = value; SetDirty(); } }
        public Constraint constraint { get => m_Constraint; set { m_Constraint = value; SetDirty(); } }
        public int constraintCount { get => m_ConstraintCount; set { m_ConstraintCount = Mathf.Max(1, value); SetDirty(); } }

        internal override void SetLayout()
        {
            List<RectTransform> children = rectChildren;
            int count = children.Count;
            Rect r = rectTransform.rect;
            int cellCountX, cellCountY;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                cellCountX = m_ConstraintCount;
                cellCountY = count > cellCountX ? (count + cellCountX - 1) / cellCountX : 1;
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                cellCountY = m_ConstraintCount;
                cellCountX = count > cellCountY ? (count + cellCountY - 1) / cellCountY : 1;
            }
            else
            {
                cellCountX = m_CellSize.x + m_Spacing.x <= 0f ? int.MaxValue
                    : Mathf.Max(1, Mathf.FloorToInt((r.width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
                cellCountY = m_CellSize.y + m_Spacing.y <= 0f ? int.MaxValue
                    : Mathf.Max(1, Mathf.FloorToInt((r.height - padding.vertical + m_Spacing.y + 0.001f) / (m_CellSize.y + m_Spacing.y)));
            }
            int cornerX = (int)startCorner % 2, cornerY = (int)startCorner / 2;
            int perMainAxis, actualX, actualY;
            if (startAxis == Axis.Horizontal)
            {
                perMainAxis = cellCountX;
                actualX = Mathf.Clamp(cellCountX, 1, count);
                actualY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt(count / (float)perMainAxis));
            }
            else
            {
                perMainAxis = cellCountY;
                actualY = Mathf.Clamp(cellCountY, 1, count);
                actualX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt(count / (float)perMainAxis));
            }
            float startX = GetStartOffset(0, actualX * m_CellSize.x + (actualX - 1) * m_Spacing.x);
            float startY = GetStartOffset(1, actualY * m_CellSize.y + (actualY - 1) * m_Spacing.y);
            for (int i = 0; i < count; i++)
            {
                int posX = startAxis == Axis.Horizontal ? i % perMainAxis : i / perMainAxis;
                int posY = startAxis == Axis.Horizontal ? i / perMainAxis : i % perMainAxis;
                if (cornerX == 1)
                    posX = actualX - 1 - posX;
                if (cornerY == 1)
                    posY = actualY - 1 - posY;
                SetChildAlongAxis(children[i], 0, startX + (m_CellSize.x + m_Spacing.x) * posX, m_CellSize.x);
                SetChildAlongAxis(children[i], 1, startY + (m_CellSize.y + m_Spacing.y) * posY, m_CellSize.y);
            }
        }
    }

    public static partial class LayoutRebuilder
    {
        /// <summary>Runs every enabled layout group in the subtree now, parents before children.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
                return;
            // Only LayoutGroup components run here. Unity also runs other layout controllers such
            // as ContentSizeFitter and first computes the minimum, preferred and flexible sizes;
            // this stub does neither.
            foreach (var group in layoutRoot.GetComponentsInChildren<LayoutGroup>())
                if (group.isActiveAndEnabled)
                    group.SetLayout();
        }
    }
}
