using UnityEngine;
using UnityEngine.UI;
using XLua;

public class InputClickListenerContext : InputEventListenerContext
{
    private bool m_down = false;
    bool m_ani = false;
    string method_name = null;
    LuaTable m_luaTable = null;
    GameObject m_OwnerGO;
    public InputClickListenerContext(LuaTable target, string name, GameObject gameobject, AudioClip audio, bool bplayaudio, bool ani, bool first = false)
          : base(gameobject)
    {
#if UNITY_EDITOR
        DebugGameHelper.CheckUI(gameobject);
#endif
        m_ani = ani;
        method_name = name + "OnClick";
        m_luaTable = target;
        m_OwnerGO = gameobject;
        AddListener(first);
    }

    public override void Dispose()
    {
        base.Dispose();
    }
    protected override void AddListener(bool first = false)
    {
        var button = m_OwnerGO.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                _callLuaMethod(m_luaTable, method_name, button);
            });
        }
    }
    public override void RemoveListener()
    {
    }
    public void onDown(GameObject go)
    { 
        if (m_down)
            return;
        Scale(4f);
        m_down = true;
    }
    public void onExit(GameObject go)
    {
        if (!m_down)
            return;
        ScaleBack(4f);
        m_down = false;
    }
    public void onUp(GameObject go)
    {
        if (!m_down)
            return;
        ScaleBack(4f);
        m_down = false;
    }

    void Scale(float toScale)
    {
        RectTransform rect = m_gameobject.transform as RectTransform;
        float toNewScale = 0.95f;
        if (rect.sizeDelta.x > 0)
            toNewScale = (rect.sizeDelta.x - toScale) / rect.sizeDelta.x;
        // 需要改变位置量
        float changeX = rect.sizeDelta.x * (1 - toNewScale);
        float changeY = rect.sizeDelta.y * (1 - toNewScale);
        // 需要返回的位移量
        float signX = 0.5f - rect.pivot.x;
        float signY = 0.5f - rect.pivot.y;

        // 缩放对象
        Vector3 originalScale = m_gameobject.transform.localScale;
        m_gameobject.transform.localScale = new Vector3(toNewScale * originalScale.x, toNewScale * originalScale.y, originalScale.z);
        // 重置对象坐标
        var originalPos = m_gameobject.transform.localPosition;
        m_gameobject.transform.localPosition = new Vector3(originalPos.x + signX * changeX, originalPos.y + signY * changeY, originalPos.z);
    }

    void ScaleBack(float fromScale)
    {
        RectTransform rect = m_gameobject.transform as RectTransform;
        // 按下后的缩放值
        float toNewScale = 1f + 1 / 19f;
        if (rect.sizeDelta.x > 0)
            toNewScale = rect.sizeDelta.x / (rect.sizeDelta.x - fromScale);
        // 返回按钮先放缩率
        float toScale = 1f / toNewScale;
        // 需要改变位置量
        float changeX = rect.sizeDelta.x * (1 - toScale);
        float changeY = rect.sizeDelta.y * (1 - toScale);
        // 需要返回的位移量
        float signX = 0.5f - rect.pivot.x;
        float signY = 0.5f - rect.pivot.y;

        // 缩放对象
        Vector3 originalScale = m_gameobject.transform.localScale;
        m_gameobject.transform.localScale = new Vector3(toNewScale * originalScale.x, toNewScale * originalScale.y, originalScale.z);
        // 重置对象坐标
        Vector3 originalPos = m_gameobject.transform.localPosition;
        m_gameobject.transform.localPosition = new Vector3(originalPos.x - signX * changeX, originalPos.y - signY * changeY, originalPos.z);
    }
}
