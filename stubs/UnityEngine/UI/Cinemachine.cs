// Stand-in for Cinemachine (CinemachineBrain, virtual cameras; Cinemachine package), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;
namespace Cinemachine
{
    [System.Serializable]
    public partial struct LensSettings
    {
        public float FieldOfView, OrthographicSize, NearClipPlane, FarClipPlane;
    }

    /// <summary>A virtual camera: the pose and lens the brain's Camera takes while it is the live one (highest Priority).</summary>
    public abstract partial class CinemachineVirtualCameraBase : MonoBehaviour
    {
        internal static readonly List<CinemachineVirtualCameraBase> s_Active = new List<CinemachineVirtualCameraBase>();
        public int m_Priority = 10;
        public Transform m_Follow;
        public Transform m_LookAt;
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public string Name => name;

        protected virtual void OnEnable() { s_Active.Add(this); }
        protected virtual void OnDisable() { s_Active.Remove(this); }
    }

    public partial class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f, OrthographicSize = 5f, NearClipPlane = 0.3f, FarClipPlane = 1000f };
    }

    /// <summary>Puts its Camera on the live virtual camera, in LateUpdate, FixedUpdate or ManualUpdate as m_UpdateMethod says.</summary>
    public partial class CinemachineBrain : MonoBehaviour
    {
        public enum UpdateMethod { FixedUpdate = 0, LateUpdate = 1, SmartUpdate = 2, ManualUpdate = 3 }
        public enum BrainUpdateMethod { FixedUpdate = 0, LateUpdate = 1 }

        public UpdateMethod m_UpdateMethod = UpdateMethod.SmartUpdate;
        public BrainUpdateMethod m_BlendUpdateMethod = BrainUpdateMethod.LateUpdate;
        public bool m_IgnoreTimeScale;

        public Camera OutputCamera => GetComponent<Camera>();

        public CinemachineVirtualCameraBase ActiveVirtualCamera => Live();

        CinemachineVirtualCameraBase Live()
        {
            CinemachineVirtualCameraBase best = null;
            CinemachineVirtualCameraBase.s_Active.RemoveAll(v => v == null);
            foreach (var v in CinemachineVirtualCameraBase.s_Active)
                if (v.isActiveAndEnabled && (best == null || v.m_Priority > best.m_Priority))
                    best = v;
            return best;
        }

        /// <summary>
        /// SmartUpdate is handled exactly as LateUpdate here. Cinemachine's brain picks FixedUpdate
        /// or LateUpdate according to how the target moves.
        /// </summary>
        void LateUpdate() { if (m_UpdateMethod == UpdateMethod.LateUpdate || m_UpdateMethod == UpdateMethod.SmartUpdate) ManualUpdate(); }
        void FixedUpdate() { if (m_UpdateMethod == UpdateMethod.FixedUpdate) ManualUpdate(); }

        public void ManualUpdate()
        {
            var live = Live();
            if (live == null)
                return;
            Transform t = live.transform;
            if (live.m_LookAt != null)
                t.LookAt(live.m_LookAt);
            // The pose snaps straight to the live camera, with no blend. Follow,
            // m_BlendUpdateMethod and m_IgnoreTimeScale are never read here. Cinemachine blends
            // between cameras and moves them by their Follow target.
            transform.position = t.position;
            transform.rotation = t.rotation;
            Camera cam = OutputCamera;
            if (cam != null && live is CinemachineVirtualCamera vc)
            {
                cam.fieldOfView = vc.m_Lens.FieldOfView;
                cam.orthographicSize = vc.m_Lens.OrthographicSize;
                cam.nearClipPlane = vc.m_Lens.NearClipPlane;
                cam.farClipPlane = vc.m_Lens.FarClipPlane;
            }
        }
    }
}
