using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Joins a UI3DModule to its model camera and turns the UI gestures into moves of the model anchor:
/// a drag turns it, a pinch scales it within UI3DParam's limits, an up-down drag raises or lowers it.
/// </summary>
public class ZALROVIA3DViewControl : MonoBehaviour
{
    public Camera m_3d_camera;
    public UIModelCamCtrl CamCtrl;
    /// <summary>The UI graphic the model is shown on.</summary>
    public Graphic m_2d_graphic;

    UI3DModuleBase m_module;
    float m_yaw;
    float m_pitch;
    float m_height;
    float m_scale = 1f;

    public void Init(UI3DModuleBase module, GameObject rig, float maxFov)
    {
        m_module = module;
        m_yaw = 0;
        m_pitch = 0;
        m_height = 0;
        m_scale = 1f;
        ApplyModelPose();
        CamCtrl.ModelCam = m_3d_camera;
        CamCtrl.Init(rig, maxFov);
    }

    public void Show()
    {
        m_3d_camera.enabled = true;
        CamCtrl.Show();
    }

    public void Hide()
    {
        m_3d_camera.enabled = false;
        CamCtrl.Hide();
    }

    /// <summary>
    /// A horizontal drag spins the model, within Params.m_LimitRotateAngle either way when that is not
    /// negative; a vertical drag tilts it only when Params.m_VLimitRotateAngle is positive, within that.
    /// </summary>
    public void RotatePlayer(Vector2 delta)
    {
        if (m_module == null)
            return;
        UI3DModuleParams param = m_module.Params;
        m_yaw += delta.x * UI3DParam.modleRotateSpeed;
        if (param.m_LimitRotateAngle >= 0)
            m_yaw = Mathf.Clamp(m_yaw, -param.m_LimitRotateAngle, param.m_LimitRotateAngle);
        if (param.m_VLimitRotateAngle > 0)
            m_pitch = Mathf.Clamp(m_pitch + delta.y * UI3DParam.rotateSpeed, -param.m_VLimitRotateAngle, param.m_VLimitRotateAngle);
        ApplyModelPose();
    }

    /// <summary>
    /// Each call scales the model by one UI3DParam.scaleStep: up for a positive delta (pinch out), down for a negative one.
    /// </summary>
    public void ScalePlayer(float delta)
    {
        if (delta == 0)
            return;
        m_scale = Mathf.Clamp(m_scale - Mathf.Sign(delta) * UI3DParam.scaleStep, UI3DParam.minScale, UI3DParam.maxScale);
        ApplyModelPose();
    }

    /// <summary>
    /// Moves the model up by delta screen pixels (times UpDownDragFactor), measured at the camera target.
    /// </summary>
    public void HandlePlayerUpDown(float delta)
    {
        if (CamCtrl == null || CamCtrl.CamTrans == null || CamCtrl.TargetTrans == null)
            return;
        float distance = Vector3.Distance(CamCtrl.CamTrans.position, CamCtrl.TargetTrans.position);
        float worldPerPixel = 2f * distance * Mathf.Tan(m_3d_camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / Screen.height;
        m_height += delta * UI3DParam.UpDownDragFactor * worldPerPixel;
        ApplyModelPose();
    }

    void ApplyModelPose()
    {
        if (m_module == null || m_module.m_model_parent == null)
            return;
        Transform anchor = m_module.m_model_parent;
        anchor.localRotation = Quaternion.Euler(m_pitch, m_yaw, 0);
        anchor.localScale = Vector3.one * m_scale;
        anchor.localPosition = new Vector3(0, m_height, 0);
    }
}
