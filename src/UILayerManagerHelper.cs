/*
 * Builds and drives a stack of UI cameras found under the loaded UI root prefab: numbered depth
 * cameras, each with a UI camera, a background camera, a black mask canvas and a UI parent, plus
 * high, top, invisible, message-box and easy-touch cameras. UIDepthCamera holds one depth's
 * references and applies its mask alpha and focus when it is enabled or disabled. Views move
 * between depths by reparenting their transform and pointing their UICanvas at that depth's
 * camera, while SetTopDepth turns on a window of depths ending at the chosen one. The constructor
 * fills every list and property that the other members read.
 */
using System.Collections.Generic;
using UnityEngine;
using AlteZo;
using UnityEngine.UI;
using DG.Tweening;
using Logger = AlteZo.Logger;


/// <summary>
/// References for one depth level; the special cameras fill only the index, UI camera and UI
/// parent, so their mask fields stay null.
/// </summary>
public class UIDepthCamera
{
    public int m_index;

    public Camera m_ui_camera;

    public Camera m_bg_camera;

    public UIFocus m_ui_focus;

    public Transform m_ui_parent;
    public GameObject m_mask_root;
    public GraphicRaycaster m_mask_root_focus;
    public Image m_mask_texture;
    /// <summary>
    /// Target mask opacity, set by the manager's SetMaskAlpha from a MaskType and applied only when
    /// Enable is set to true.
    /// </summary>
    public float m_alpha;

    /// <summary>
    /// Disabling forces the mask transparent and turns off its raycaster; enabling restores m_alpha
    /// and turns the raycaster back on. The camera object and UIFocus follow the same flag.
    /// </summary>
    public bool Enable
    {
        set
        {
            if (!value)
            {
                SetMaskAlpha(value, 0);
            }
            else
            {
                SetMaskAlpha(value);
            }

            if (m_ui_camera != null && m_ui_camera.gameObject.activeSelf != value)
                m_ui_camera.gameObject.SetActive(value);

            if (m_ui_focus != null) m_ui_focus.IsFocus = value;
        }
    }

    private void SetMaskAlpha(bool mask_enable, float alpha = -1)
    {
        // Depths without a mask image are left untouched, which also keeps the raycaster access
        // below from running on them.
        if (m_mask_texture != null)
        {
            var color = m_mask_texture.color;
            if (alpha < 0)
            {
                color.a = m_alpha;
            }
            else
            {
                color.a = alpha;
            }

            m_mask_texture.color = color;
            m_mask_root_focus.enabled = mask_enable;
        }
    }
}

public class UILayerManagerHelper
{
    private ResHandle m_ui_root_res_request;

    /// <summary>
    /// Layer indices are looked up once; ShowLayer and ShowUIBackgroundCanvas turn them into
    /// culling masks and canvas layers.
    /// </summary>
    private static readonly int UIInvisibleLayer = LayerMask.NameToLayer("UIInvisible");
    private static readonly int UILayer = LayerMask.NameToLayer("UI");
    private static readonly int UIBackgroundLayer = LayerMask.NameToLayer("UIBackground");

    RawImage m_blur_img;
    Transform m_blur_mask_transform;
    RectTransform m_blur_rect_transform;

    public static Transform UIRoot { get; set; }
    List<UIDepthCamera> m_ui_camera_list = new List<UIDepthCamera>();
    /// <summary>
    /// Takes ownership of the root prefab handle, which Dispose releases.
    /// </summary>
    public UILayerManagerHelper(int max_depth, ResHandle request)
    {
        m_ui_root_res_request = request;
        GameObject root_go = request.obj as GameObject;
        UIRoot = root_go.transform;
        root_go.SetActive(true);
        root_go.name = "UIRoot";
        var root = root_go.transform;
        // Detaching the root puts it at the top of the scene hierarchy.
        root.parent = null;

        var ui_camera_root = root.Find("UICameras");
        if (ui_camera_root == null)
        {
            Logger.LogError("[UI] UILayerManagerHelper, Cannot Find UICameras in GlobalUIRoot");
            // Returning here leaves the depth list empty and the special cameras unset.
            return;
        }

        // Expects children named depth_0 up to depth_(max_depth-1).
        for (int i = 0; i < max_depth; i++)
        {
            var name = "depth_" + i;
            var depth = new UIDepthCamera();
            var ui_camera_objRoot = ui_camera_root.Find(name);
            if (ui_camera_objRoot != null)
            {
                depth.m_index = i;
                var ui_camera_go = ui_camera_objRoot.Find("Camera").gameObject;
                depth.m_ui_camera = ui_camera_go.GetComponent<Camera>();

                var bg_camera_go = ui_camera_objRoot.Find("BG_Camera").gameObject;
                depth.m_bg_camera = bg_camera_go.GetComponent<Camera>();

                depth.m_mask_root = ui_camera_objRoot.Find("BGMaskCanvas").gameObject;
                depth.m_mask_root_focus = depth.m_mask_root.GetComponent<GraphicRaycaster>();
                depth.m_mask_texture = depth.m_mask_root.transform.Find("black_mask").gameObject.GetComponent<Image>();
                
                depth.m_ui_parent = ui_camera_objRoot.Find("UI");
                depth.m_ui_focus = depth.m_ui_parent.GetComponent<UIFocus>();

                m_ui_camera_list.Add(depth);
            }
            else
            {
                // A missing depth node is logged and skipped, so every later depth moves down one
                // place in m_ui_camera_list.
                Logger.LogError("[UI] UILayerManagerHelper, Cannot Find", name, " in GlobalUIRoot");
            }
        }

        // Each special camera object is created even when its node is missing, in which case its
        // fields stay null.
        HighDepthUICamera = new UIDepthCamera();
        var high_ui_camera = ui_camera_root.Find("depth_high");
        if (high_ui_camera != null)
        {
            // The high camera takes the index just past the numbered depths; the invisible,
            // message-box and easy-touch cameras use -1.
            HighDepthUICamera.m_index = max_depth;
            var ui_camera_go = high_ui_camera.Find("Camera").gameObject;
            HighDepthUICamera.m_ui_camera = ui_camera_go.GetComponent<Camera>();
            HighDepthUICamera.m_ui_parent = high_ui_camera.Find("UI");

        }

        TopDepthUICamera = new UIDepthCamera();
        var top_ui_camera = ui_camera_root.Find("depth_top");
        if (top_ui_camera != null)
        {
            var ui_camera_go = top_ui_camera.Find("Camera").gameObject;
            TopDepthUICamera.m_ui_camera = ui_camera_go.GetComponent<Camera>();
            TopDepthUICamera.m_ui_parent = top_ui_camera.Find("UI");
        }

        InvisibleUICamera = new UIDepthCamera();
        var invisible_ui_camera = ui_camera_root.Find("depth_notsee");
        if (invisible_ui_camera != null)
        {
            InvisibleUICamera.m_index = -1;
            var ui_camera_go = invisible_ui_camera.Find("Camera").gameObject;
            InvisibleUICamera.m_ui_camera = ui_camera_go.GetComponent<Camera>();
            InvisibleUICamera.m_ui_parent = invisible_ui_camera.Find("UI");
        }

        MsgBoxUICamera = new UIDepthCamera();
        var msgbox_ui_camera = ui_camera_root.Find("depth_message_box");
        if (msgbox_ui_camera != null)
        {
            MsgBoxUICamera.m_index = -1;
            var ui_camera_go = msgbox_ui_camera.Find("Camera").gameObject;
            MsgBoxUICamera.m_ui_camera = ui_camera_go.GetComponent<Camera>();
            MsgBoxUICamera.m_ui_parent = msgbox_ui_camera.Find("UI");
        }

        EasyTouchUICamera = new UIDepthCamera();
        var easytouch_ui_camera = ui_camera_root.Find("depth_easytouch");
        if (easytouch_ui_camera != null)
        {
            EasyTouchUICamera.m_index = -1;
            var ui_camera_go = easytouch_ui_camera.Find("Camera").gameObject;
            EasyTouchUICamera.m_ui_camera = ui_camera_go.GetComponent<Camera>();
            EasyTouchUICamera.m_ui_parent = easytouch_ui_camera.Find("UI");
        }
    }

    /// <summary>
    /// Clears the camera stack, destroys the blur mask, then releases the root prefab handle;
    /// nulling the handle makes a second Dispose skip that release.
    /// </summary>
    public void Dispose()
    {
        EngineGameHelper.ClearCameraStack();
        if (m_blur_mask_transform != null) UIHelper.DestroyGameObject(m_blur_mask_transform);

        if (m_ui_root_res_request != null)
        {
            m_ui_root_res_request.Dispose();
            m_ui_root_res_request = null;
        }
    }

    /// <summary>
    /// Visible canvases go on the background layer, which ShowLayer's background camera renders;
    /// hidden ones go on the invisible layer with raycasts off.
    /// </summary>
    public static void ShowUIBackgroundCanvas(GameObject canvas, GraphicRaycaster canvas_focus, bool flag)
    {
        if (canvas == null)
            return;
        if (flag)
        {
            canvas.layer = UIBackgroundLayer;
            canvas_focus.enabled = true;
        }
        else
        {
            canvas.layer = UIInvisibleLayer;
            canvas_focus.enabled = false;
        }
    }

    public void ShowLayer(int depth, bool flag)
    {
        var camera = GetUICameraByDepth(depth);
        if (camera == null)
        {
            Logger.LogError("[UI] UILayerManagerHelper:ShowLayer Error, depth=", depth);
            return;
        }

        if (flag)
        {
            // Each camera renders only its own layer; for example a layer index of 5 gives mask 1
            // << 5 = 32, and a mask of 0 renders nothing.
            camera.m_ui_camera.cullingMask = (1 << UILayer);
            camera.m_bg_camera.cullingMask = (1 << UIBackgroundLayer);
        }
        else
        {
            camera.m_ui_camera.cullingMask = 0;
            camera.m_bg_camera.cullingMask = 0;
        }

        camera.m_ui_focus.IsFocus = flag;
    }

    public bool IsLayerShow(int depth)
    {
        var camera = GetUICameraByDepth(depth);
        if (camera == null)
        {
            Logger.LogError("[UI] UILayerManager:IsLayerShow Error, depth=", depth);
            return false;
        }

        // Counts as shown only when both the UI camera and the background camera still include
        // their layers.
        return ((camera.m_ui_camera.cullingMask & (1 << UILayer)) != 0) && ((camera.m_bg_camera.cullingMask & (1 << UIBackgroundLayer)) != 0);
    }

    public void SetInVisibleParent(UIView view, string uiName)
    {
        // The invisible camera is passed as both UI and background camera; the canvas is bound to
        // it.
        SetParent(view.transform, uiName, InvisibleUICamera.m_ui_parent, InvisibleUICamera.m_ui_camera, InvisibleUICamera.m_ui_camera);
    }

    UIDepthCamera MsgBoxUICamera { get; set; }
    UIDepthCamera InvisibleUICamera { get; set; }
    Transform MsgBoxParent { get; set; }
    public static UIDepthCamera EasyTouchUICamera { get; set; }
    public void SetMessageBoxParent(UIView view, string uiName)
    {
        if (view == null) return;
        SetParent(view.transform, uiName, MsgBoxUICamera.m_ui_parent, MsgBoxUICamera.m_ui_camera, null);
    }

    /// <summary>
    /// Moves a view to a depth and records that depth's mask alpha; the alpha shows up the next
    /// time the depth is enabled.
    /// </summary>
    public void ChangeUIDepth(UIView view, string ui_name, MaskType ui_mask_type, int depth)
    {
        if (view == null)
        {
            Logger.LogError("[UI] UILayerManagerHelper:ChangeUIDepth, view is null");
            return;
        }

        var camera = GetUICameraByDepth(depth);
        if (camera == null)
        {
            Logger.LogError("[UI] UILayerManagerHelper:ChangeUIDepth, cant find depth camera ", depth.ToString());
            return;
        }

        SetParent(view.transform, ui_name, camera.m_ui_parent, camera.m_ui_camera, camera.m_bg_camera);

        // The bottom depth never gets a darkening mask, whatever type was asked for.
        if (depth == 0)
        {
            ui_mask_type = MaskType.MT_None;
        }

        SetMaskAlpha(camera, ui_mask_type);
    }

    public void SetTopDepth(int depth)
    {
        UpdateDepthCameras(depth);
    }

    /// <summary>
    /// Negative depths map to the first camera and depths past the list give null;
    /// GetUICameraByDepth follows the same rules.
    /// </summary>
    public Camera GetCameraByDepth(int depth)
    {
        if (depth < 0)
        {
            return m_ui_camera_list[0].m_ui_camera;
        }

        if (m_ui_camera_list.Count > depth)
        {
            return m_ui_camera_list[depth].m_ui_camera;
        }
        return null;
    }

    public Camera GetMessageBoxCamera()
    {
        return MsgBoxUICamera.m_ui_camera;
    }

    public static Camera GetEasyTouchCamera()
    {
        return EasyTouchUICamera.m_ui_camera;
    }

    public GameObject GetCircleSlider()
    {
        GameObject circleGameObject = null;
        string pathStr = "EasyTouchControlsCanvas/SafeArea/RightUpAnchor/timeOfSlider";
        // The nested path is looked up again below instead of being stored, so a missing slider
        // gives null.
        if (EasyTouchUICamera.m_ui_parent.Find(pathStr) != null)
        {
            circleGameObject = EasyTouchUICamera.m_ui_parent.Find(pathStr).gameObject;
        }
        return circleGameObject;
    }
    public void SetCircleSliderActive(bool value)
    {
        if (GetCircleSlider())
        {
            GetCircleSlider().SetActive(value);
        }
    }
    /// <summary>
    /// Depths below 1 clear and hide the blur image; higher depths move the blur mask under that
    /// depth's mask canvas and stretch it to fill the screen.
    /// </summary>
    public void RefreshBlurMask(int depth = 0)
    {
        if (depth < 1)
        {
            if (m_blur_img)
            {
                m_blur_img.texture = null;
                m_blur_img.enabled = false;
            }
        }
        else
        {
            var camera = GetUICameraByDepth(depth);
            m_blur_mask_transform.parent = camera.m_mask_root.transform;
            UIHelper.SetRectTransformToFillFullScreen(m_blur_rect_transform);
        }
    }

    public UIDepthCamera HighDepthUICamera { get; set; }
    public UIDepthCamera TopDepthUICamera { get; set; }

    /// <summary>
    /// Resets local position and scale and the world rotation, so the view sits at the parent's
    /// origin whatever transform it had before.
    /// </summary>
    void SetParent(Transform uiTrans, string uiName, Transform parent, Camera uiCamera, Camera bgCamera)
    {
        uiTrans.parent = parent;
        uiTrans.localPosition = Vector3.zero;
        uiTrans.rotation = Quaternion.identity;
        uiTrans.localScale = Vector3.one;

        bool found = false;
        // With a null UI camera only the reparenting happens; otherwise the view needs a UICanvas
        // child with a Canvas, or an error is logged.
        if (uiCamera != null)
        {
            var ui_canvas = uiTrans.Find("UICanvas")?.gameObject;
            if (ui_canvas != null)
            {
                var canvas = ui_canvas.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.worldCamera = uiCamera;
                    found = true;
                }
            }

            if (!found)
            {
                Logger.LogError("[UI] UILayerManagerHelper:SetParent, UIController Prefab ", uiName, " Cannot Find UICanvas!");
                return;
            }
        }
    }

    /// <summary>
    /// Default is 0.75, the more and less black masks are 0.85 and 0.35, and no mask or blur give
    /// 0; any other type keeps the previous alpha.
    /// </summary>
    void SetMaskAlpha(UIDepthCamera depth_camera, MaskType mask_type)
    {
        if (mask_type == MaskType.MT_Default)
            depth_camera.m_alpha = 0.75f;
        else if (mask_type == MaskType.MT_None || mask_type == MaskType.MT_BlurMask)
            depth_camera.m_alpha = 0;
        else if (mask_type == MaskType.MT_MoreBlackMask)
            depth_camera.m_alpha = 0.85f;
        else if (mask_type == MaskType.MT_LessBlackMask)
            depth_camera.m_alpha = 0.35f;
    }

    void UpdateDepthCameras(int depth)
    {
        if (depth < 0 || depth >= m_ui_camera_list.Count)
        {
            Logger.LogError("[UI] UILayerManager:UpdateDepthCameras, depth is valid, ", depth);
            return;
        }

        // Enables the six depths ending at the given one and disables the rest; for example depth
        // 7 with ten cameras enables indices 2 to 7, and depth 2 enables 0 to 2.
        int preShowNum = 6;
        for (int i = 0; i < m_ui_camera_list.Count; i++)
        {
            var camera = m_ui_camera_list[i];
            bool enable = false;
            if (depth - preShowNum < i && i <= depth)
            {
                enable = true;
            }

            if (enable)
            {
                camera.Enable = true;
            }
            else
            {
                camera.Enable = false;
            }
        }
    }

    UIDepthCamera GetUICameraByDepth(int depth)
    {
        if (depth < 0)
        {
            return m_ui_camera_list[0];
        }

        if (m_ui_camera_list.Count > depth)
        {
            return m_ui_camera_list[depth];
        }
        return null;
    }

    /// <summary>
    /// Adds the numbered depth cameras as one list, then the high, top, invisible, message-box and
    /// easy-touch cameras one by one, in that order.
    /// </summary>
    public void AdditonalCameraStack()
    {
        List<Camera> camera_list = new List<Camera>();

        foreach (var camera in m_ui_camera_list)
        {
            camera_list.Add(camera.m_ui_camera);
        }

        EngineGameHelper.AdditonalCameraStack(camera_list);

        EngineGameHelper.AdditonalCameraStack(HighDepthUICamera.m_ui_camera);
        EngineGameHelper.AdditonalCameraStack(TopDepthUICamera.m_ui_camera);
        EngineGameHelper.AdditonalCameraStack(InvisibleUICamera.m_ui_camera);
        EngineGameHelper.AdditonalCameraStack(MsgBoxUICamera.m_ui_camera);
        EngineGameHelper.AdditonalCameraStack(EasyTouchUICamera.m_ui_camera);
    }
    public void AdditonalOneCameraStack(Camera camera)
    {
        EngineGameHelper.AdditonalCameraStack(camera);
    }
}
