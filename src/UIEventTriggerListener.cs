using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the pointer events that reach a GameObject into delegates that scripts add to.
/// </summary>
public class UIEventTriggerListener : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public delegate void DelegateGameObject(GameObject go);
    public delegate void DelegatePointerEvent(PointerEventData eventData);

    public DelegateGameObject onClick;
    public DelegatePointerEvent onBeginDrag;
    public DelegatePointerEvent onDrag;
    public DelegatePointerEvent onEndDrag;

    /// <summary>
    /// The listener on go, added when it has none.
    /// </summary>
    public static UIEventTriggerListener Get(GameObject go)
    {
        return GameTool.AddMissingComponent<UIEventTriggerListener>(go);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick?.Invoke(gameObject);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        onBeginDrag?.Invoke(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDrag?.Invoke(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        onEndDrag?.Invoke(eventData);
    }
}
