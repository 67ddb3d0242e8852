// Stand-in for the UnityEngine.EventSystems handler interfaces and ExecuteEvents (Unity UI), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
    public partial interface IEventSystemHandler { }
    public partial interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public partial interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public partial interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public partial interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public partial interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public partial interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public partial interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public partial interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public partial interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public partial interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public partial interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public partial interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public partial interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public partial interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public partial interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    /// <summary>Sends an event to the handler components of a GameObject (or of its nearest ancestor that has one).</summary>
    public static partial class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Each pointer functor here casts the data directly, so data of another type throws
        /// InvalidCastException and null reaches the handler; Unity's functors throw
        /// ArgumentException in both cases.
        /// </summary>
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag => (h, e) => h.OnInitializePotentialDrag((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler => (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, e) => h.OnEndDrag((PointerEventData)e);
        public static EventFunction<IDropHandler> dropHandler => (h, e) => h.OnDrop((PointerEventData)e);
        public static EventFunction<IScrollHandler> scrollHandler => (h, e) => h.OnScroll((PointerEventData)e);
        public static EventFunction<ISelectHandler> selectHandler => (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler => (h, e) => h.OnDeselect(e);
        public static EventFunction<ISubmitHandler> submitHandler => (h, e) => h.OnSubmit(e);
        public static EventFunction<ICancelHandler> cancelHandler => (h, e) => h.OnCancel(e);

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy)
                return list;
            foreach (var c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    list.Add(h);
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            // A handler that throws ends this loop, and the exception reaches the caller; Unity's
            // Execute logs each handler's exception and goes on to the next handler.
            foreach (var h in handlers)
                functor(h, eventData);
            return handlers.Count > 0;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject))
                    return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
                Execute(handler, eventData, callbackFunction);
            return handler;
        }
    }
}
