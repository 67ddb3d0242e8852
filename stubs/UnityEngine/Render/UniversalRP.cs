// Stand-in for UnityEngine.Rendering.Universal (Unity's URP package), written from this project's callers.
using System.Collections.Generic;
namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType { Base, Overlay }

    public partial class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType;
        public List<Camera> cameraStack = new List<Camera>();
    }

    public static partial class CameraExtensions
    {
        /// <summary>The camera's additional data component, added on first use as URP does.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.gameObject.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }

    public partial class UniversalRenderPipelineAsset : Object
    {
    }
}
