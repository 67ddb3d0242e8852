// Stand-in for UnityEngine.Camera (Unity engine), written from this project's callers.
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>Enabled cameras on active objects, in creation order.</summary>
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();

        public static Camera main
        {
            get
            {
                foreach (var c in allCameras)
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;

        // Half extents of the view at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtent(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 e = HalfExtent(local.z);
            return new Vector3((local.x / e.x + 1f) * 0.5f, (local.y / e.y + 1f) * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 e = HalfExtent(position.z);
            var local = new Vector3((position.x * 2f - 1f) * e.x, (position.y * 2f - 1f) * e.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        /// <summary>Ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, dir);
        }

        /// <summary>
        /// Renders the camera: runs OnRenderImage of the enabled scripts on its object, chaining
        /// them through temporaries from a frame of the camera's size to targetTexture.
        /// </summary>
        public void Render()
        {
            var effects = new List<(MonoBehaviour mb, MethodInfo m)>();
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
            {
                var m = mb.enabled ? mb.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                if (m != null) effects.Add((mb, m));
            }
            // No scene geometry is drawn here. The first effect gets a fresh temporary with
            // nothing rendered into it, and with no effects targetTexture is left untouched.
            // Unity's Camera.Render draws the camera's view into its target.
            RenderTexture src = RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
            for (int i = 0; i < effects.Count; i++)
            {
                RenderTexture dst = i == effects.Count - 1 ? targetTexture : RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
                effects[i].m.Invoke(effects[i].mb, new object[] { src, dst });
                RenderTexture.ReleaseTemporary(src);
                src = dst;
            }
            if (effects.Count == 0) RenderTexture.ReleaseTemporary(src);
        }
    }
}
