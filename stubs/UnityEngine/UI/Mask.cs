// Stand-in for UnityEngine.UI.Mask and RectMask2D (Unity UI), written from this project's callers.
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    /// <summary>Clips its children to its rect: nothing is drawn, but raycasts outside the rect do not reach them.</summary>
    [RequireComponent(typeof(RectTransform))]
    public partial class Mask : UIBehaviour, ICanvasRaycastFilter
    {
        public bool showMaskGraphic = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera); }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class RectMask2D : UIBehaviour, ICanvasRaycastFilter
    {
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera); }
    }
}
