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
        var top_ui_camera = layer_manager.TopDepthUICamera.m_ui_parent;
        UIHelper.GetGameObject(TopPanelName, (GameObject go) =>
        {
            m_TopPanelObj = go;
            var lock_panel = m_TopPanelObj.transform;
            lock_panel.parent = top_ui_camera;
            lock_panel.localPosition = Vector3.zero;
            lock_panel.localEulerAngles = Vector3.zero;
            lock_panel.localScale = Vector3.one;

            var UICanvas = lock_panel.GetComponent<Canvas>();

            UICanvas.worldCamera = layer_manager.TopDepthUICamera.m_ui_camera;

            m_ImgLeft = lock_panel.Find("imgLeft").GetComponent<RectTransform>();
            m_ImgRight = lock_panel.Find("imgRight").GetComponent<RectTransform>();
            m_ImgTop = lock_panel.Find("imgTop").GetComponent<RectTransform>();
            m_ImgBottom = lock_panel.Find("imgBottom").GetComponent<RectTransform>();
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

    public void SetBlackSideVisible(bool visible)
    {
        m_TopPanelObj.SetActive(visible);
    }

    public void Dispose()
    {
        UIHelper.DestroyGameObject(m_TopPanelObj);
    }
}
