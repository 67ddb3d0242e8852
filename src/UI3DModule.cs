using UnityEngine;

/// <summary>
/// A 3D model shown in the UI: Show puts a copy of a camera-rig prefab (the model with its "camera"
/// and "cameratarget" points) under the model anchor and shows it through the module's camera.
/// </summary>
public class UI3DModule : UI3DModuleBase
{
    public void Show(GameObject rigPrefab, float maxFov, EmptyImage uiGraphic, int uiDepth, bool isCanUpDown = true, bool isCanScale = true, bool isCanRot = true)
    {
        Release();
        if (rigPrefab != null)
            Init3DModel(Instantiate(rigPrefab, m_model_parent, false));
        _Show(m_model, maxFov, uiGraphic, uiDepth, isCanUpDown, isCanScale, isCanRot);
    }

    public void Hide()
    {
        _Hide();
    }

    /// <summary>
    /// Drops the gesture listeners and destroys the model.
    /// </summary>
    public void Release()
    {
        GameObject model = m_model;
        _Release();
        if (model != null)
            Destroy(model);
    }
}
