using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Sits beside a ScrollRect and scales its content with a two-finger pinch, within minScale..maxScale.
/// The drags reach it directly or through UIDrag.
/// </summary>
public class ScalableScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public float minScale = 0.5f;
    public float maxScale = 2f;

    /// <summary>Finger distance at the last pinch step, 0 when no pinch is going on.</summary>
    float mLastPinchDistance;

    public void OnBeginDrag(PointerEventData eventData)
    {
        mLastPinchDistance = PinchDistance();
    }

    public void OnDrag(PointerEventData eventData)
    {
        float distance = PinchDistance();
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        if (distance > 0 && mLastPinchDistance > 0 && scrollRect != null && scrollRect.content != null)
        {
            RectTransform content = scrollRect.content;
            float scale = Mathf.Clamp(content.localScale.x * distance / mLastPinchDistance, minScale, maxScale);
            content.localScale = new Vector3(scale, scale, content.localScale.z);
        }
        mLastPinchDistance = distance;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        mLastPinchDistance = 0;
    }

    static float PinchDistance()
    {
        if (Input.touchCount < 2)
            return 0;
        return Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
    }
}
