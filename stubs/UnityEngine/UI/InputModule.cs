// Stand-in for UnityEngine.EventSystems.BaseInputModule and StandaloneInputModule (Unity UI), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract partial class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
    }

    /// <summary>
    /// Turns the left mouse button of Input into pointer events: down, up and click on the raycast hit, and
    /// initialize-potential-drag, begin-drag, drag and end-drag once the pointer moves past the drag threshold.
    /// </summary>
    public partial class StandaloneInputModule : BaseInputModule
    {
        PointerEventData m_Pointer;

        /// <summary>
        /// Only the left mouse button is read; Unity's module also sends enter, exit, scroll and
        /// navigation events and handles touch.
        /// </summary>
        public override void Process()
        {
            EventSystem es = eventSystem;
            Vector3 mp = Input.mousePosition;
            Vector2 pos = new Vector2(mp.x, mp.y);
            var data = m_Pointer ??= new PointerEventData(es) { position = pos };
            data.delta = pos - data.position;
            data.position = pos;
            var hits = new List<RaycastResult>();
            es.RaycastAll(data, hits);
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default;
            GameObject hit = data.pointerCurrentRaycast.gameObject;

            if (Input.GetMouseButtonDown(0))
            {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.pressPosition = pos;
                data.pointerPressRaycast = data.pointerCurrentRaycast;
                GameObject press = ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerDownHandler);
                data.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
                data.rawPointerPress = hit;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hit);
                if (data.pointerDrag != null)
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
            if (Input.GetMouseButton(0) && data.pointerDrag != null)
            {
                if (!data.dragging && (!data.useDragThreshold || (pos - data.pressPosition).sqrMagnitude >= es.pixelDragThreshold * es.pixelDragThreshold))
                {
                    // On drag start Unity also sends pointer-up to a different pressed object and
                    // cancels its click; here that click can still fire.
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
                if (data.dragging && data.delta.sqrMagnitude > 0f)
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
            if (Input.GetMouseButtonUp(0))
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                if (data.pointerPress != null && data.eligibleForClick && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit))
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                // Unity sends a drop to the object under the pointer here.
                if (data.pointerDrag != null && data.dragging)
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                data.eligibleForClick = false;
                data.dragging = false;
                data.pointerPress = data.rawPointerPress = data.pointerDrag = null;
            }
        }
    }
}
