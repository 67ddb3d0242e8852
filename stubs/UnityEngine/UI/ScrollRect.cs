// Stand-in for UnityEngine.UI.ScrollRect (Unity UI), written from this project's callers.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    /// <summary>
    /// Drags the content inside the viewport, keeps it in bounds (elastic or clamped), carries the release velocity
    /// with inertia in LateUpdate, and reports the normalized position through onValueChanged when it changed.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public partial class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        protected Vector2 m_PointerStartLocalCursor;
        protected Vector2 m_ContentStartPosition;
        protected Bounds m_ContentBounds;
        protected Bounds m_ViewBounds;
        Vector2 m_Velocity;
        bool m_Dragging;
        bool m_Scrolling;
        Vector2 m_PrevPosition;
        Bounds m_PrevContentBounds;
        Bounds m_PrevViewBounds;

        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        protected RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;
        public RectTransform rectTransform => (RectTransform)transform;

        public void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null)
                return;
            UpdateBounds();
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
                return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 localCursor))
                return;
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - content.anchoredPosition);
            position += offset;
            if (movementType == MovementType.Elastic)
            {
                if (offset.x != 0f)
                    position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
                if (offset.y != 0f)
                    position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null)
                return;
            UpdateBounds();
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (vertical && !horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                    delta.y = delta.x;
                delta.x = 0f;
            }
            if (horizontal && !vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
                    delta.x = delta.y;
                delta.y = 0f;
            }
            if (data.IsScrolling())
                m_Scrolling = true;
            Vector2 position = content.anchoredPosition + delta * scrollSensitivity;
            if (movementType == MovementType.Clamped)
                position += CalculateOffset(position - content.anchoredPosition);
            SetContentAnchoredPosition(position);
            UpdateBounds();
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 current = content.anchoredPosition;
            if (!horizontal)
                position.x = current.x;
            if (!vertical)
                position.y = current.y;
            if (position != current)
            {
                content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        protected virtual void LateUpdate()
        {
            if (content == null)
                return;
            // Before reading bounds, Unity first makes sure the canvas layout has been rebuilt and
            // forces a canvas update if it has not. This stub skips that, so bounds come from the
            // rects as they stand now.
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (deltaTime > 0f)
            {
                if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
                {
                    Vector2 position = content.anchoredPosition;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float pos = Get(position, axis), off = Get(offset, axis), speed = Get(m_Velocity, axis);
                        if (movementType == MovementType.Elastic && off != 0f)
                        {
                            pos = Mathf.SmoothDamp(pos, pos + off, ref speed, m_Scrolling ? elasticity * 3f : elasticity, Mathf.Infinity, deltaTime);
                            if (Mathf.Abs(speed) < 1f)
                                speed = 0f;
                        }
                        else if (inertia)
                        {
                            speed *= Mathf.Pow(decelerationRate, deltaTime);
                            if (Mathf.Abs(speed) < 1f)
                                speed = 0f;
                            pos += speed * deltaTime;
                        }
                        else
                            speed = 0f;
                        position = Set(position, axis, pos);
                        m_Velocity = Set(m_Velocity, axis, speed);
                    }
                    if (movementType == MovementType.Clamped)
                        position += CalculateOffset(position - content.anchoredPosition);
                    SetContentAnchoredPosition(position);
                }
                if (m_Dragging && inertia)
                {
                    Vector2 newVelocity = (content.anchoredPosition - m_PrevPosition) / deltaTime;
                    m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10f);
                }
            }
            if (m_ViewBounds.center != m_PrevViewBounds.center || m_ViewBounds.size != m_PrevViewBounds.size
                || m_ContentBounds.center != m_PrevContentBounds.center || m_ContentBounds.size != m_PrevContentBounds.size
                || content.anchoredPosition != m_PrevPosition)
            {
                // Unity also passes the new position to any assigned horizontal and vertical
                // scrollbars and updates their visibility here. This stub has no scrollbar
                // members, so onValueChanged is the only notification.
                m_OnValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = content.anchoredPosition;
                m_PrevViewBounds = m_ViewBounds;
                m_PrevContentBounds = m_ContentBounds;
            }
            m_Scrolling = false;
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float viewMin = Get(m_ViewBounds.min, axis), contentMin = Get(m_ContentBounds.min, axis);
            float hidden = Get(m_ContentBounds.size, axis) - Get(m_ViewBounds.size, axis);
            if (hidden <= 0.0001f)
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (content == null)
                return;
            // Unity forces a pending layout rebuild before this step, and this stub does not. A
            // value set right after the content changes therefore works from the content's current
            // rect, not the one a later layout pass will give it.
            UpdateBounds();
            float hidden = Get(m_ContentBounds.size, axis) - Get(m_ViewBounds.size, axis);
            float contentBoundsMin = Get(m_ViewBounds.min, axis) - value * hidden;
            Vector3 local = content.localPosition;
            float target = Get(local, axis) + contentBoundsMin - Get(m_ContentBounds.min, axis);
            if (Mathf.Abs(Get(local, axis) - target) > 0.01f)
            {
                content.localPosition = axis == 0 ? new Vector3(target, local.y, local.z) : new Vector3(local.x, target, local.z);
                m_Velocity = Set(m_Velocity, axis, 0f);
                UpdateBounds();
            }
        }

        protected void UpdateBounds()
        {
            Rect vr = viewRect.rect;
            m_ViewBounds = new Bounds(new Vector3(vr.center.x, vr.center.y, 0f), new Vector3(vr.width, vr.height, 0f));
            m_ContentBounds = GetBounds();
            if (content == null)
                return;
            Vector3 size = m_ContentBounds.size, center = m_ContentBounds.center;
            AdjustBounds(ref size, ref center);
            if (movementType == MovementType.Clamped)
            {
                Vector2 delta = Vector2.zero;
                Vector3 vmin = m_ViewBounds.min, vmax = m_ViewBounds.max;
                Vector3 cmin = center - size * 0.5f, cmax = center + size * 0.5f;
                if (vmax.x > cmax.x)
                    delta.x = Math.Min(vmin.x - cmin.x, vmax.x - cmax.x);
                else if (vmin.x < cmin.x)
                    delta.x = Math.Max(vmin.x - cmin.x, vmax.x - cmax.x);
                if (vmin.y < cmin.y)
                    delta.y = Math.Max(vmin.y - cmin.y, vmax.y - cmax.y);
                else if (vmax.y > cmax.y)
                    delta.y = Math.Min(vmin.y - cmin.y, vmax.y - cmax.y);
                if (delta.sqrMagnitude > float.Epsilon)
                {
                    center = m_ContentBounds.center + new Vector3(delta.x, delta.y, 0f);
                    size = m_ContentBounds.size;
                    AdjustBounds(ref size, ref center);
                }
            }
            m_ContentBounds = new Bounds(center, size);
        }

        void AdjustBounds(ref Vector3 contentSize, ref Vector3 contentPos)
        {
            Vector2 pivot = content.pivot;
            Vector3 excess = m_ViewBounds.size - contentSize;
            if (excess.x > 0f)
            {
                contentPos.x -= excess.x * (pivot.x - 0.5f);
                contentSize.x = m_ViewBounds.size.x;
            }
            if (excess.y > 0f)
            {
                contentPos.y -= excess.y * (pivot.y - 0.5f);
                contentSize.y = m_ViewBounds.size.y;
            }
        }

        Bounds GetBounds()
        {
            if (content == null)
                return new Bounds();
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (var c in corners)
            {
                Vector3 p = viewRect.InverseTransformPoint(c);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted)
                return offset;
            Vector3 min = m_ContentBounds.min, max = m_ContentBounds.max;
            if (horizontal)
            {
                float minOffset = m_ViewBounds.min.x - (min.x + delta.x), maxOffset = m_ViewBounds.max.x - (max.x + delta.x);
                if (minOffset < -0.001f)
                    offset.x = minOffset;
                else if (maxOffset > 0.001f)
                    offset.x = maxOffset;
            }
            if (vertical)
            {
                float minOffset = m_ViewBounds.min.y - (min.y + delta.y), maxOffset = m_ViewBounds.max.y - (max.y + delta.y);
                if (maxOffset > 0.001f)
                    offset.y = maxOffset;
                else if (minOffset < -0.001f)
                    offset.y = minOffset;
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : v.y; }
        static Vector2 Set(Vector2 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }

        /// <summary>
        /// Unity's OnDisable also clears its driven-properties tracker and marks the layout for
        /// rebuild. Here only the drag, scroll and velocity state is reset.
        /// </summary>
        protected override void OnDisable() { m_Dragging = false; m_Scrolling = false; m_Velocity = Vector2.zero; base.OnDisable(); }
    }
}
