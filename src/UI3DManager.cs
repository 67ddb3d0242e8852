/*
 * Init makes the root that CreateUI3DModule parents every module to, so Init must run first. Each
 * module gets a model anchor, a disabled one-layer camera, a camera target and a view control
 * wired to them. Each module is also listed, so RemoveAllUI3DModules can release and destroy it,
 * and Dispose does that before destroying the root.
 */
using System.Collections.Generic;
using AlteZo;
using UnityEngine;

/// <summary>
/// Builds and keeps the UI3DModules: each one a model anchor, a model camera that sees only the
/// module layer, and the view control that joins them to the UI.
/// </summary>
public class UI3DManager : Singleton<UI3DManager>
{
    /// <summary>Modules stand this far apart so that no camera sees another module's model.</summary>
    const float c_ModuleSpacing = 100f;

    GameObject m_root;
    List<UI3DModule> m_modules = new List<UI3DModule>();
    int m_createdCount;

    public bool IsInit { get; private set; }

    public void Init()
    {
        m_root = new GameObject("UI3DRoot");
        IsInit = true;
    }

    public UI3DModule CreateUI3DModule(string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(m_root.transform, false);
        // The count rises by one per module, so modules sit at x = 0, 100, 200 and so on; it is
        // reset only when all modules are removed.
        go.transform.localPosition = new Vector3(m_createdCount++ * c_ModuleSpacing, 0, 0);
        var module = go.AddComponent<UI3DModule>();

        module.m_model_parent = new GameObject("ModelParent").transform;
        module.m_model_parent.SetParent(go.transform, false);
        var camGo = new GameObject("Camera");
        camGo.transform.SetParent(go.transform, false);
        var cam = camGo.AddComponent<Camera>();
        // The camera renders only the layer named by the module's m_strNameKey.
        cam.cullingMask = 1 << LayerMask.NameToLayer(module.m_strNameKey);
        cam.clearFlags = CameraClearFlags.Depth;
        // It stays off until the view control's Show turns it on.
        cam.enabled = false;
        var target = new GameObject("CameraTarget").transform;
        target.SetParent(go.transform, false);

        var camCtrl = go.AddComponent<UIModelCamCtrl>();
        camCtrl.CamTrans = camGo.transform;
        camCtrl.TargetTrans = target;
        var viewControl = go.AddComponent<ZALROVIA3DViewControl>();
        viewControl.m_3d_camera = cam;
        viewControl.CamCtrl = camCtrl;
        module.m_3d_view_control = viewControl;

        m_modules.Add(module);
        return module;
    }

    public void RemoveAllUI3DModules()
    {
        foreach (var module in m_modules)
        {
            // Entries whose objects were already destroyed compare equal to null and are skipped.
            if (module == null)
                continue;
            module.Release();
            Object.Destroy(module.gameObject);
        }
        m_modules.Clear();
        m_createdCount = 0;
    }

    public override void Dispose()
    {
        RemoveAllUI3DModules();
        if (m_root != null)
            Object.Destroy(m_root);
        m_root = null;
        IsInit = false;
        base.Dispose();
    }
}
