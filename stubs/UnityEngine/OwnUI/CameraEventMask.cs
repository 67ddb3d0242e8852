// Stand-in for UnityEngine.Camera.eventMask (Unity engine), written from this project's callers (CCameraManager).
namespace UnityEngine
{
    public partial class Camera
    {
        /// <summary>Layers that the camera's event raycasts may hit.</summary>
        public int eventMask = -1;
    }
}
