// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI), written from this project's callers.
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
    /// <summary>Sets its root canvas's scaleFactor from the Screen size, on enable and every frame, as Unity's scaler modes do.</summary>
    [RequireComponent(typeof(Canvas))]
    public partial class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        public ScaleMode uiScaleMode;
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
        public float referencePixelsPerUnit = 100f;

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() { Handle(); }

        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
                return;
            float scale = scaleFactor;
            // ConstantPhysicalSize falls through here to the plain scaleFactor, as
            // ConstantPixelSize does. Unity's scaler instead derives the factor from Screen.dpi
            // and its physical-unit settings.
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0f && referenceResolution.y > 0f)
            {
                float sx = Screen.width / referenceResolution.x, sy = Screen.height / referenceResolution.y;
                if (screenMatchMode == ScreenMatchMode.Expand)
                    scale = Mathf.Min(sx, sy);
                else if (screenMatchMode == ScreenMatchMode.Shrink)
                    scale = Mathf.Max(sx, sy);
                else
                    scale = Mathf.Pow(2f, Mathf.Lerp((float)System.Math.Log2(sx), (float)System.Math.Log2(sy), matchWidthOrHeight));
            }
            if (canvas.scaleFactor != scale)
                canvas.scaleFactor = scale;
            canvas.referencePixelsPerUnit = referencePixelsPerUnit;
        }
    }
}
