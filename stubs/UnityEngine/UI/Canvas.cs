// Stand-in for UnityEngine.Canvas and RenderMode (Unity engine), written from this project's callers.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>
    /// Sorting and camera values are stored. A root screen-space canvas spans the Screen (divided by scaleFactor)
    /// and places its transform as Unity does: at the screen centre for overlay, on the camera's plane otherwise.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        RenderMode m_RenderMode;
        Camera m_WorldCamera;
        float m_PlaneDistance = 100f;
        float m_ScaleFactor = 1f;
        static Material s_DefaultMaterial;

        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public bool pixelPerfect;
        public float referencePixelsPerUnit = 100f;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; Drive(); } }
        public Camera worldCamera { get => m_WorldCamera; set { m_WorldCamera = value; Drive(); } }
        public float planeDistance { get => m_PlaneDistance; set { m_PlaneDistance = value; Drive(); } }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = value > 0f ? value : 1f; Drive(); } }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null)
                        root = c;
                }
                return root;
            }
        }

        public int renderOrder => sortingOrder;

        public static Material GetDefaultCanvasMaterial()
        {
            return s_DefaultMaterial ??= new Material(Shader.Find("UI/Default"));
        }

        public static void ForceUpdateCanvases()
        {
            foreach (var c in Object.FindObjectsOfType<Canvas>())
                c.Drive();
        }

        void OnEnable() { Drive(); }

        internal Vector2 ScreenSize()
        {
            return new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
        }

        internal static void DriveRootOf(Transform t)
        {
            Canvas c = t.GetComponentInParent<Canvas>();
            if (c != null)
                c.rootCanvas.Drive();
        }

        internal void Drive()
        {
            if (!isRootCanvas || m_RenderMode == RenderMode.WorldSpace)
                return;
            Transform tr = transform;
            Vector2 size = ScreenSize();
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_WorldCamera : null;
            if (cam == null)
            {
                tr.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                tr.rotation = Quaternion.identity;
                tr.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
                return;
            }
            Transform ct = cam.transform;
            float height = cam.orthographic ? 2f * cam.orthographicSize
                : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float s = size.y > 0f ? height / size.y : 1f;
            tr.position = ct.position + ct.forward * m_PlaneDistance;
            tr.rotation = ct.rotation;
            tr.localScale = new Vector3(s, s, s);
        }
    }

    /// <summary>Implemented by components that decide whether a raycast at a screen point may hit the graphics under them.</summary>
    public partial interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>Group alpha and interaction flags that the UI graphics and selectables under it read.</summary>
    public sealed partial class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }
    }

    /// <summary>Holds the colour and culling state a Graphic hands to the renderer; nothing is drawn.</summary>
    public sealed partial class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public bool cull;
        public bool cullTransparentMesh;
        public int vertexCount { get; internal set; }

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() { return m_Color.a; }
        public void Clear() { vertexCount = 0; }
    }
}
