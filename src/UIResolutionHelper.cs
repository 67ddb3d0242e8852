/*
 * Loads a top panel asynchronously, parents it under the top-depth UI parent with the top camera
 * on its canvas, and keeps the RectTransforms of its left, right, top and bottom images. The
 * getters return null and SetBlackSideVisible fails until the load callback has run, so callers
 * must wait for the load. Dispose destroys the panel through UIHelper so its load handle is
 * released.
 */
using UnityEngine;
using AlteZo;
using UnityEngine.UI;

public class UIResolutionHelper
{
    private GameObject m_TopPanelObj;
    private RectTransform m_ImgLeft;
    private RectTransform m_ImgRight;
    private RectTransform m_ImgTop;
    private RectTransform m_ImgBottom;

    private const string TopPanelName = "TopPanel.prefab";

    public UIResolutionHelper(UILayerManagerHelper layer_manager)
    {
        var top_ui_parent = layer_manager.TopDepthUICamera.m_ui_parent;
        UIHelper.GetGameObject(TopPanelName, (GameObject go) =>
        {
            m_TopPanelObj = go;
            var top_panel = m_TopPanelObj.transform;
            top_panel.parent = top_ui_parent;
            top_panel.localPosition = Vector3.zero;
            top_panel.localEulerAngles = Vector3.zero;
            top_panel.localScale = Vector3.one;

            // The Canvas is read from the panel root itself, not from a child.
            var canvas = top_panel.GetComponent<Canvas>();

            canvas.worldCamera = layer_manager.TopDepthUICamera.m_ui_camera;

            // Each child is looked up by exact name; if one is missing, Find returns null and the
            // GetComponent call throws.
            m_ImgLeft = top_panel.Find("imgLeft").GetComponent<RectTransform>();
            m_ImgRight = top_panel.Find("imgRight").GetComponent<RectTransform>();
            m_ImgTop = top_panel.Find("imgTop").GetComponent<RectTransform>();
            m_ImgBottom = top_panel.Find("imgBottom").GetComponent<RectTransform>();
        });
    }


    public RectTransform GetRTOfLeftBlackImage()
    {
        return m_ImgLeft;
    }

    public RectTransform GetRTOfRightBlackImage()
    {
        return m_ImgRight;
    }

    public RectTransform GetRTOfTopBlackImage()
    {
        return m_ImgTop;
    }

    public RectTransform GetRTOfBottomBlackImage()
    {
        return m_ImgBottom;
    }

    /// <summary>
    /// Shows or hides the whole panel, so all four images switch together.
    /// </summary>
    public void SetBlackSideVisible(bool visible)
    {
        m_TopPanelObj.SetActive(visible);
    }

    public void Dispose()
    {
        UIHelper.DestroyGameObject(m_TopPanelObj);
    }
}
