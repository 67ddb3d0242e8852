// Stand-in for UnityEngine.EventSystems.EventSystem and BaseRaycaster (Unity UI), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
    /// <summary>Raycasters register while enabled; the event system asks all of them and sorts the hits front to back.</summary>
    public abstract partial class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable() { base.OnEnable(); if (!s_Raycasters.Contains(this)) s_Raycasters.Add(this); }
        protected override void OnDisable() { s_Raycasters.Remove(this); base.OnDisable(); }
    }

    public partial class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        GameObject m_Selected;
        bool m_Selecting;

        public int pixelDragThreshold = 10;
        public GameObject firstSelectedGameObject;

        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            // A system that is not in the list is inserted at the front here; Unity logs an error
            // and leaves the list unchanged.
            set { if (value == null) return; s_Systems.Remove(value); s_Systems.Insert(0, value); }
        }

        public GameObject currentSelectedGameObject => m_Selected;
        public bool alreadySelecting => m_Selecting;

        protected override void OnEnable() { base.OnEnable(); if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

        protected virtual void Update()
        {
            if (current != this)
                return;
            var module = GetComponent<BaseInputModule>();
            if (module != null && module.IsActive())
                module.Process();
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting || selected == m_Selected)
                return;
            m_Selecting = true;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster.s_Raycasters.RemoveAll(r => r == null);
            foreach (var r in BaseRaycaster.s_Raycasters.ToArray())
                if (r.IsActive())
                    r.Raycast(eventData, raycastResults);
            raycastResults.Sort(Compare);
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            // Raycasts afresh at the current mouse or touch point; Unity instead asks the current
            // input module about its last pointer data for that id.
            Vector3 p = pointerId >= 0 && pointerId < Input.touchCount ? (Vector3)Input.GetTouch(pointerId).position : Input.mousePosition;
            var hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = new Vector2(p.x, p.y), pointerId = pointerId }, hits);
            return hits.Count > 0;
        }

        static int Compare(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module)
            {
                Camera ca = a.module.eventCamera, cb = b.module.eventCamera;
                if (ca != null && cb != null && ca.depth != cb.depth)
                    return cb.depth.CompareTo(ca.depth);
                if (a.module.sortOrderPriority != b.module.sortOrderPriority)
                    return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (a.module.renderOrderPriority != b.module.renderOrderPriority)
                    return b.module.renderOrderPriority.CompareTo(a.module.renderOrderPriority);
            }
            // Sorting layer IDs are compared as raw numbers here; Unity first maps each ID to its
            // layer order with SortingLayer.GetLayerValueFromID.
            if (a.sortingLayer != b.sortingLayer)
                return b.sortingLayer.CompareTo(a.sortingLayer);
            if (a.sortingOrder != b.sortingOrder)
                return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.depth != b.depth)
                return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance)
                return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }
    }
}
