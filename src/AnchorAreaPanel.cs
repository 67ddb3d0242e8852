/*
 * Sets the attached RectTransform's anchors from a Vector4 (anchorMin x, y, then anchorMax x, y)
 * returned by the Lua global function GeAnchorInfo. This happens once in Awake and again on each
 * onBangWidthChange, with the width passed through. ResolutionChanged re-applies the anchors and
 * raises onResolutionChange when the screen size differs from the last recorded one.
 */
using AlteZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using XLua;

public class AnchorAreaPanel : MonoBehaviour
{
    private Vector2 m_LastResolution = Vector2.zero;
    public static UnityEvent onResolutionChange = new UnityEvent();
    public static BangWidthChangeEvent onBangWidthChange = new BangWidthChangeEvent();

    private RectTransform m_Target;

    private static LuaFunction m_GetAnchorInfoLuaFunc;
    private static bool s_ScreenChangeVarsInitialized = false;

    void Awake()
    {
        m_Target = GetComponent<RectTransform>();

        // The flag is static, so only the first panel to wake records the screen size.
        if(!s_ScreenChangeVarsInitialized)
        {
            m_LastResolution.x = Screen.width;
            m_LastResolution.y = Screen.height;
            s_ScreenChangeVarsInitialized = true;
        }

        ApplyAnchorArea();

        // Removed again in OnDestroy so the static event never calls a destroyed panel.
        onBangWidthChange.AddListener(ApplyAnchorArea);
    }

    private void OnDestroy()
    {
        onBangWidthChange.RemoveListener(ApplyAnchorArea);
    }

    private void ResolutionChanged()
    {
        if (m_LastResolution.x == Screen.width && m_LastResolution.y == Screen.height)
            return;
        AlteZo.Logger.Log($"Resolution changed from {m_LastResolution} to ({Screen.width}, {Screen.height}) at {Time.time}");
        m_LastResolution.x = Screen.width;
        m_LastResolution.y = Screen.height;

        ApplyAnchorArea();

        onResolutionChange.Invoke();
    }

    void ApplyAnchorArea(int uiBangWidth = -1)
    {
        var anchorInfo = GetAnchorInfo(uiBangWidth);
        // A zero result, which is also returned when no Lua engine or function exists, leaves the
        // anchors as they are.
        if(anchorInfo != Vector4.zero)
        {
            m_Target.anchorMin = new Vector2(anchorInfo.x, anchorInfo.y);
            m_Target.anchorMax = new Vector2(anchorInfo.z, anchorInfo.w);
        }
    }

    Vector4 GetAnchorInfo(int uiBangWidth)
    {
        if(m_GetAnchorInfoLuaFunc == null && AlteZo.Singleton<AlteZo.LuaEngine>.HasInstance())
        {
            var env = AlteZo.Singleton<AlteZo.LuaEngine>.Instance.GetEnv();
            m_GetAnchorInfoLuaFunc = env.Global.Get<LuaFunction>("GeAnchorInfo");
        }
        if(m_GetAnchorInfoLuaFunc != null)
        {
            // The function is disposed and cleared after each call, so every call looks it up
            // again from the Lua globals.
            var ret = m_GetAnchorInfoLuaFunc.Call(uiBangWidth);
            if(m_GetAnchorInfoLuaFunc != null)
            {
                m_GetAnchorInfoLuaFunc.Dispose();
                m_GetAnchorInfoLuaFunc = null;
            }
            return (Vector4)ret[0];
        }

        return Vector4.zero;
    }
}
