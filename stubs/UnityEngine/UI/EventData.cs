// Stand-in for UnityEngine.EventSystems event data (BaseEventData, PointerEventData, RaycastResult; Unity UI), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
    public abstract partial class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() { m_Used = false; }
        public virtual void Use() { m_Used = true; }
        public virtual bool used => m_Used;
    }

    public partial class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { eligibleForClick = false; pointerId = -1; }

        public GameObject pointerEnter;
        public GameObject lastPress;
        public GameObject rawPointerPress;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public List<GameObject> hovered = new List<GameObject>();
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;
        public bool eligibleForClick;
        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public Vector2 scrollDelta;
        public float clickTime;
        public int clickCount;
        public bool useDragThreshold = true;
        public bool dragging;
        public InputButton button;

        public Camera enterEventCamera => pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera;
        public Camera pressEventCamera => pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera;
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid => module != null && gameObject != null;
        /// <summary>
        /// Clear sets worldNormal to zero here, unlike Unity, whose Clear sets it to Vector3.up.
        /// </summary>
        public void Clear() { this = default; }
    }
}
