// Stand-in for UnityEngine.RectTransform (Unity engine), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine
{
    /// <summary>
    /// Anchors, pivot and sizeDelta are stored; rect comes from the parent's rect (a root screen-space canvas uses the
    /// Screen size). anchoredPosition is read from and written to localPosition against the anchor reference point.
    /// Changing anchors, pivot or size keeps this and every child's anchoredPosition, as Unity does.
    /// </summary>
    public partial class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => m_AnchorMin; set => Change(() => m_AnchorMin = value, true); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Change(() => m_AnchorMax = value, true); }
        public Vector2 pivot { get => m_Pivot; set => Change(() => m_Pivot = value, true); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Change(() => m_SizeDelta = value, false); }

        public Rect rect
        {
            get
            {
                Vector2 size = RectSize();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference(); Vector3 p = localPosition; return new Vector2(p.x - r.x, p.y - r.y); }
            set { Vector2 r = AnchorReference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { Vector2 r = AnchorReference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, value.z); }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Mul(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 ap = anchoredPosition;
                sizeDelta = m_SizeDelta - offset;
                anchoredPosition = ap + Mul(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Mul(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 ap = anchoredPosition;
                sizeDelta = m_SizeDelta + offset;
                anchoredPosition = ap + Mul(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentRect().size;
            Vector2 sd = m_SizeDelta;
            if (axis == Axis.Horizontal)
                sd.x = size - parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
            else
                sd.y = size - parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Vector2 min = m_AnchorMin, max = m_AnchorMax, sd = m_SizeDelta, ap = anchoredPosition;
            float piv = vertical ? m_Pivot.y : m_Pivot.x;
            float pos = end ? -inset - size * (1f - piv) : inset + size * piv;
            if (vertical) { min.y = max.y = anchor; sd.y = size; ap.y = pos; }
            else { min.x = max.x = anchor; sd.x = size; ap.x = pos; }
            anchorMin = min;
            anchorMax = max;
            sizeDelta = sd;
            anchoredPosition = ap;
        }

        /// <summary>
        /// A null array, or one with fewer than four elements, throws here. Unity instead logs an
        /// error and returns without filling it.
        /// </summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Canvas.DriveRootOf(this);
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void ForceUpdateRectTransforms() { Canvas.DriveRootOf(this); }

        Vector2 RectSize()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null && canvas.isRootCanvas && canvas.renderMode != RenderMode.WorldSpace)
                return canvas.ScreenSize();
            return m_SizeDelta + Mul(ParentRect().size, m_AnchorMax - m_AnchorMin);
        }

        Rect ParentRect()
        {
            var p = parent as RectTransform;
            return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        /// <summary>Local position (in the parent's space) of the anchor point that the pivot sits on when anchoredPosition is zero.</summary>
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            Vector2 a = m_AnchorMin + Mul(m_AnchorMax - m_AnchorMin, m_Pivot);
            return new Vector2(pr.xMin + a.x * pr.width, pr.yMin + a.y * pr.height);
        }

        /// <summary>
        /// Change only writes the value and restores the kept anchoredPositions. It sends no
        /// OnRectTransformDimensionsChange, which Unity sends to a RectTransform's components when
        /// its rect changes, so a size, anchor or pivot change does not by itself mark a
        /// LayoutGroup dirty.
        /// </summary>
        void Change(System.Action set, bool keepOwn)
        {
            var kept = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, kept);
            Vector2 own = keepOwn ? anchoredPosition : default;
            set();
            if (keepOwn)
                anchoredPosition = own;
            foreach (var kv in kept)
                kv.Key.anchoredPosition = kv.Value;
        }

        static void Collect(Transform t, List<KeyValuePair<RectTransform, Vector2>> kept)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (c is RectTransform rc)
                    kept.Add(new KeyValuePair<RectTransform, Vector2>(rc, rc.anchoredPosition));
                Collect(c, kept);
            }
        }

        static Vector2 Mul(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
    }
}
