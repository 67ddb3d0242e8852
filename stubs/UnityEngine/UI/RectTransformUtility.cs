// Stand-in for UnityEngine.RectTransformUtility (Unity engine), written from this project's callers.
namespace UnityEngine
{
    /// <summary>Screen/world/rect conversions: a screen point becomes a ray (from the camera, or straight into the screen when the camera is null) that is cut with the rect's plane.</summary>
    public static partial class RectTransformUtility
    {
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
                return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            // Unlike Unity, whose method only reads the transform as it stands, this stub first
            // re-places the rect's root canvas against the current Screen size and camera, so the
            // plane cut below always uses up-to-date canvas placement.
            Canvas.DriveRootOf(rect);
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f)
                return false;
            float dist = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (dist < 0f)
                return false;
            worldPoint = ray.origin + ray.direction * dist;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
                return false;
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 sp = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(sp.x, sp.y);
        }
    }
}
