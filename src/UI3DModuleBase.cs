/*
 * Base component for a UI panel that shows a 3D model. _Show checks its inputs and fits the
 * operation graphic to a fixed size. It then makes sure a 3DViewAnchor child carries a projection
 * graphic that ignores raycasts, and wires the UIComponentFor3D callbacks to the view control.
 * Last, it starts the view control and moves the model onto the display layer. _Hide and _Release
 * partly undo this, and Init3DModel must set the model first, or the layer switch does nothing.
 */
using AlteZo;
using UnityEngine;
using UnityEngine.UI;

public class UI3DModuleParams
{
    public float m_LimitRotateAngle = -1;
    public float m_VLimitRotateAngle = -1;
}


public class UI3DModuleBase : MonoBehaviour
{
    protected UI3DModuleParams m_params = new UI3DModuleParams();
    public UI3DModuleParams Params { get { return m_params; } }

    public Transform m_model_parent; //模型挂点
    protected GameObject m_model; //模型

    public ZALROVIA3DViewControl m_3d_view_control;
    public UIComponentFor3D m_ui_component;
    public virtual ZALROVIA3DViewControl GetZALROVIA3DViewControl
    {
        get { return this.m_3d_view_control; }
    }

    /// <summary>
    /// Applied as the operation graphic's sizeDelta on every show, overriding whatever size its
    /// layout gave it.
    /// </summary>
    Vector2 UIOperationImageSize = new Vector2(1136, 640);
    /// <summary>
    /// Layer the model uses while shown. NameToLayer returns -1 if no layer has this name.
    /// </summary>
    public string m_strNameKey = "UI3DModule";


    public void SetDepth(int uibaseDepth, int offsetDepth = 0)
    {
        if (m_3d_view_control.m_3d_camera != null)
        {

        }
    }

    protected void _Show(GameObject realPfb, float max_fov, EmptyImage ui_operation_graphic, int uibaseDepth, bool isCanUpDown = true, bool isCanScale = true, bool isCanRot = true)
    {
        if (ui_operation_graphic == null)
        {
            AlteZo.Logger.LogError("[UI3DModuleBase][Show] 2d_graphic is null");
            return;
        }

        if (m_3d_view_control == null)
        {
            AlteZo.Logger.LogError("[UI3DModuleBase][Show] this.m_3d_view_control is null");
            return;
        }

        if (m_3d_view_control.CamCtrl == null)
        {
            AlteZo.Logger.LogError("[UI3DModuleBase][Show] this.m_3d_view_control.CamCtrl is null");
            return;
        }

        // A null prefab only warns: setup continues and the null is passed on to the view
        // control's Init.
        if (realPfb == null)
        {
            AlteZo.Logger.LogWarning("[UI3DModuleBase][Show] camPfb is null");
        }

        ui_operation_graphic.GetComponent<RectTransform>().sizeDelta = UIOperationImageSize;

        // Reusing an existing anchor keeps repeated shows from stacking new children.
        Transform projectionPlaneTrans = ui_operation_graphic.transform.Find("3DViewAnchor");
        if (projectionPlaneTrans == null)
        {
            GameObject anchor_go = new GameObject("3DViewAnchor");
            projectionPlaneTrans = anchor_go.transform;
            projectionPlaneTrans.SetParent(ui_operation_graphic.transform);
        }

        // SetParent keeps the world pose by default, so the local values are reset to put the
        // anchor on the graphic's pivot at unit scale.
        projectionPlaneTrans.localPosition = Vector3.zero;
        projectionPlaneTrans.localRotation = Quaternion.identity;
        projectionPlaneTrans.localScale = Vector3.one;
        // A Graphic such as EmptyImage draws through a CanvasRenderer on the same object.
        GameTool.AddMissingComponent<CanvasRenderer>(projectionPlaneTrans.gameObject);

        EmptyImage projection = GameTool.AddMissingComponent<EmptyImage>(projectionPlaneTrans.gameObject);
        // The projection ignores raycasts, so pointer input reaches the operation graphic and its
        // UIComponentFor3D.
        projection.raycastTarget = false;

        // Runs before Init, so m_2d_graphic already points at the projection when the view control
        // starts.
        _SetViewCtrlListeners(ui_operation_graphic, isCanUpDown, isCanScale, isCanRot, projection);

        m_3d_view_control.Init(this, realPfb, max_fov);
        m_3d_view_control.Show();

        this.Show3DModel(true);
        if (m_ui_component != null)
        {
            m_ui_component.Reset();
        }
        this.SetDepth(uibaseDepth, 0);
    }

    protected void _Hide()
    {
        this.m_3d_view_control.Hide();
        this.Show3DModel(false);
    }

    protected void _Release()
    {
        if (m_ui_component != null)
        {
            // Clearing the callbacks stops the input component from calling into the view control
            // after release.
            m_ui_component.onPlayerUpDown = null;
            m_ui_component.onDrag = null;
            m_ui_component.onPlayerScale = null;
            m_ui_component = null;
        }

        this.Release3DModel();
    }

    /// <summary>
    /// Needs a UIComponentFor3D on the operation graphic. If it is missing, m_ui_component keeps
    /// its previous value and no callback changes.
    /// </summary>
    protected void _SetViewCtrlListeners(EmptyImage ui_operation_graphic, bool isCanUpDown, bool isCanScale, bool isCanRot, Graphic ui_projection_graphic)
    {
        if (ui_operation_graphic == null)
        {
            AlteZo.Logger.LogError("UI3DModuleBase._SetViewCtrlListeners ui_operation_graphic is null");
            return;
        }

        var ui_component_for_3d = ui_operation_graphic.GetComponent<UIComponentFor3D>();
        if (!ui_component_for_3d)
        {
            AlteZo.Logger.LogError("UI3DModuleBase._SetViewCtrlListeners ui_component_for_3d is null");
            return;
        }

        m_ui_component = ui_component_for_3d;
        m_3d_view_control.m_2d_graphic = ui_projection_graphic;
        m_ui_component.CanScale = isCanScale;
        m_ui_component.CanUpDown = isCanUpDown;
        m_ui_component.CanRot = isCanRot;

        m_ui_component.onPlayerUpDown = m_3d_view_control.HandlePlayerUpDown;
        m_ui_component.onDrag = m_3d_view_control.RotatePlayer;
        m_ui_component.onPlayerScale = m_3d_view_control.ScalePlayer;

        AlteZo.Logger.Log(gameObject.name + "_SetViewCtrlListeners");
    }

    /// <summary>
    /// 完成3d模型的加载
    /// </summary>
    /// <param name="_3d_model_prefab">要显示的3d模型</param>
    protected void Init3DModel(GameObject _3d_model_prefab)
    {
        // Assigned before the check, so passing null also clears the previous model.
        m_model = _3d_model_prefab;
        if (_3d_model_prefab == null)
        {
            AlteZo.Logger.LogError("UI3DModuleBase Init3DModel error:" + _3d_model_prefab);
            return;
        }
    }

    /// <summary>
    /// Moves the model between m_strNameKey while shown and Build while hidden. Without a model
    /// from Init3DModel it does nothing.
    /// </summary>
    void Show3DModel(bool show)
    {

        if (m_model == null)
        {
            return;
        }
        if (show)
        {
            GameTool.SetLayer(m_model, LayerMask.NameToLayer(m_strNameKey));
        }
        else
        {
            GameTool.SetLayer(m_model, LayerMask.NameToLayer("Build"));
        }
    }

    /// <summary>
    /// Only drops the reference; the model object is not destroyed here.
    /// </summary>
    void Release3DModel()
    {
        if (m_model != null)
        {
            m_model = null;
        }
    }
}
