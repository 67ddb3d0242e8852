// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI), written from this project's callers.
using System.Collections.Generic;
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    /// <summary>Hits the raycast-target graphics of its canvas under a screen point; later siblings (drawn on top) come first.</summary>
    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics = true;

        Canvas canvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                    return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;
        public override int renderOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.renderOrder : base.renderOrderPriority;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null)
                return;
            Camera cam = eventCamera;
            Ray ray = RectTransformUtility.ScreenPointToRay(cam, eventData.position);
            // Depth here is each graphic's index in GetComponentsInChildren order, so a graphic
            // later in the hierarchy counts as nearer; Unity uses each graphic's depth from its
            // canvas renderer and can also drop hits behind physics blocking objects.
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            var hits = new List<RaycastResult>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                RectTransform rt = g.rectTransform;
                if (!g.raycastTarget || !g.isActiveAndEnabled || rt == null || g.canvas != c)
                    continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, cam) || !g.Raycast(eventData.position, cam))
                    continue;
                Vector3 forward = g.transform.rotation * Vector3.forward;
                if (ignoreReversedGraphics && Vector3.Dot(cam != null ? cam.transform.forward : Vector3.forward, forward) <= 0f)
                    continue;
                float distance = cam == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? 0f
                    : Vector3.Dot(forward, g.transform.position - ray.origin) / Vector3.Dot(forward, ray.direction);
                if (distance < 0f)
                    continue;
                hits.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, distance = distance, depth = i,
                    screenPosition = eventData.position, worldPosition = ray.origin + ray.direction * distance,
                    worldNormal = -forward, sortingLayer = c.sortingLayerID, sortingOrder = c.sortingOrder
                });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            for (int i = 0; i < hits.Count; i++)
            {
                RaycastResult r = hits[i];
                r.index = resultAppendList.Count;
                resultAppendList.Add(r);
            }
        }
    }
}
