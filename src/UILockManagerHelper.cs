/*
 * Loads a lock panel asynchronously and places it under the high-depth UI parent, with its canvas
 * drawn by the high-depth camera. Locking and unlocking only switch the lock canvas's
 * GraphicRaycaster. Before the load callback runs the raycaster is null, so Lock and UnLock then
 * do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using AlteZo;

public class UILockManagerHelper
{
    private GameObject m_lock_panel_obj;
    private GameObject m_lock_canvas;
    private GraphicRaycaster m_lock_canvas_focus;

    private const string LockPanelName = "LockPanel.prefab";
    public UILockManagerHelper(UILayerManagerHelper layer_manager)
    {
        var high_ui_parent = layer_manager.HighDepthUICamera.m_ui_parent;
        UIHelper.GetGameObject(LockPanelName, (GameObject go) =>
        {
            m_lock_panel_obj = go;
            var lock_panel = m_lock_panel_obj.transform;
            lock_panel.parent = high_ui_parent;
            lock_panel.localPosition = Vector3.zero;
            lock_panel.localEulerAngles = Vector3.zero;
            lock_panel.localScale = Vector3.one;

            m_lock_canvas = lock_panel.Find("LockCanvas").gameObject;
            m_lock_canvas_focus = m_lock_canvas.GetComponent<GraphicRaycaster>();

           var canvas = m_lock_canvas.GetComponent<Canvas>();

           canvas.worldCamera = layer_manager.HighDepthUICamera.m_ui_camera;

            // The panel starts unlocked once loaded.
            InternalLock(m_lock_canvas_focus, false);
            SetHighDepthObjectActive(false);
        });
    }


    public void Dispose()
    {
        // Goes through UIHelper so the handle stored at load time is released.
        UIHelper.DestroyGameObject(m_lock_panel_obj);
    }

    public void Lock()
    {
        InternalLock(m_lock_canvas_focus, true);
    }

    public void UnLock()
    {
        InternalLock(m_lock_canvas_focus, false);
    }

    /// <summary>
    /// Works the same as UnLock: there is one raycaster switch and no lock count.
    /// </summary>
    public void UnLockAll()
    {
        InternalLock(m_lock_canvas_focus, false);
    }

    public void SetHighDepthObjectActive(bool active, bool includeActiveSelf = true)
    {
    }
    private static void InternalLock(GraphicRaycaster canvas_focus, bool flag)
    {
        if (canvas_focus == null)
            return;
        // Writes the flag only when it changes.
        if (canvas_focus.enabled != flag)
            canvas_focus.enabled = flag;
    }
}
