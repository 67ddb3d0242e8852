/*
 * Places a UI model camera from markers in a prefab and records the orbit data taken from them:
 * centre, original look rotation, starting yaw and radius. Init calls SetCam with the prefab.
 * ModelCam must be assigned before SetCam or InitCameraDistance, and Hide clears it.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Cinemachine;
using AlteZo;

public class UIModelCamCtrl : MonoBehaviour
{
    /// <summary>
    /// Distance between target and camera in local space, recomputed by SetCam and
    /// InitCameraDistance.
    /// </summary>
    private float m_fRadius = 2.0f;

    [HideInInspector]
    public float Fov = 1.0f;

    public Transform CamTrans;
    public Transform TargetTrans;

    [HideInInspector]
    public Camera ModelCam;


    private Vector3 m_vecCenterPos = Vector3.zero;
    public Vector3 CenterPos { get { return m_vecCenterPos; } }

    Quaternion m_quatCurRot = Quaternion.identity;

    Quaternion m_quatOrigLookat = Quaternion.identity;
    public Quaternion OrigLookAt { get { return m_quatOrigLookat; } }

    float m_fInitRotation = 0.0f;

    public void Show()
    {

    }

    public void Hide()
    {
        this.ModelCam = null;
    }

    public Camera GetModelCam()
    {
        return ModelCam;
    }

    public void SetCam(GameObject obj, float fov)
    {
        this.Fov = fov;

        // The prefab needs direct children named camera and cameratarget; Find returns null
        // otherwise, and reading the position then throws.
        Transform camTrans = obj.transform.Find("camera");
        Transform tgtTrans = obj.transform.Find("cameratarget");

        this.CamTrans.position = new Vector3(camTrans.position.x, camTrans.position.y, camTrans.position.z);
        this.TargetTrans.position = new Vector3(tgtTrans.position.x, tgtTrans.position.y, tgtTrans.position.z);

        AlteZo.Logger.Log("[UIModelCamCtrl][SetCam]TargetTrans.position:" + TargetTrans.position);
        m_vecCenterPos = TargetTrans.position;

        ModelCam.fieldOfView = fov;
        // Each faces the other, so the camera looks straight at the model centre.
        TargetTrans.LookAt(CamTrans);
        CamTrans.LookAt(TargetTrans);
        AlteZo.Logger.Log("[UIModelCamCtrl][SetCam] After LookAt: TargetTrans.localPosition:" + TargetTrans.localPosition);

        m_quatOrigLookat = CamTrans.localRotation;
        m_fInitRotation = m_quatOrigLookat.eulerAngles.y;

        // Example: target at local (0, 1, 0) and camera at (0, 1, 3) give a radius of 3.
        Vector3 targetPos = TargetTrans.localPosition;
        Vector3 targetCameraPos = CamTrans.localPosition;
        Vector3 vec = targetPos - targetCameraPos;
        m_fRadius = vec.magnitude;
    }


    public void Init(GameObject pfb, float fov)
    {
        if (pfb == null)
        {
            AlteZo.Logger.LogWarning("[UIModelCamCtrl][Init] pfb is null");
            return;
        }
        this.ChangeTo3DModelState();
        this.SetCam(pfb, fov);
    }

    public void InitCameraDistance()
    {
        Vector3 vec = TargetTrans.localPosition - CamTrans.localPosition;
        m_fRadius = vec.magnitude;
        TargetTrans.LookAt(CamTrans);
        // Stores the target's rotation after it faces the camera, then turns ModelCam's own
        // transform toward the target.
        m_quatCurRot = TargetTrans.localRotation;
        ModelCam.transform.LookAt(TargetTrans);
    }

    public void ChangeTo3DModelState()
    {

    }

    public void ChangeTo2DModelState()
    {

    }
}
