using AlteZo;
using System;
using UnityEngine;
using UnityEngine.Events;
using XLua;

public class BangWidthChangeEvent : UnityEvent<int> { }

/// <summary>
/// 使用这个脚本时，请确保场景中的 Camera 的 Environment / BackGround Type 设定为 Solid Color 
/// 随后在 Background 栏选择成与背景色相同的颜色
/// </summary>
public class SafeAreaPanel : MonoBehaviour
{
    /// <summary>
    /// 分辨率发生变化。在手机边框显示开关、横竖屏切换、手机折叠后会发出通知
    /// </summary>
    public static UnityEvent onResolutionChange = new UnityEvent();

    /// <summary>
    /// 刘海屏高度发生变化的通知
    /// </summary>
    public static BangWidthChangeEvent onBangWidthChange = new BangWidthChangeEvent();

    /// <summary>
    /// 缓存屏幕尺寸
    /// </summary>
    private Vector2 m_LastResolution = Vector2.zero;
    
    private RectTransform m_Target;


    // 屏幕尺寸属性静态数据
    private static bool s_ScreenChangeVarsInitialized = false;

    // SafeArea信息的lua方法
    private static LuaFunction m_SafeAreaInfoLuaFunc;

    private void Awake()
    {
        m_Target = GetComponent<RectTransform>();

        if (!s_ScreenChangeVarsInitialized)
        {
            m_LastResolution.x = Screen.width;
            m_LastResolution.y = Screen.height;
            s_ScreenChangeVarsInitialized = true;
        }

        ApplySafeArea();
        
        onBangWidthChange.AddListener(ApplySafeArea);
    }
    
    private void OnDestroy()
    {
        onBangWidthChange.RemoveListener(ApplySafeArea);
        
        if (m_SafeAreaInfoLuaFunc != null)
        {
            m_SafeAreaInfoLuaFunc.Dispose();
            m_SafeAreaInfoLuaFunc = null;

        }

    }

    /// <summary>
    /// 屏幕尺寸发生变化时要做的事
    /// </summary>
    private void ResolutionChanged()
    {
        // 屏幕尺寸没有发生变化
        if (m_LastResolution.x == Screen.width && m_LastResolution.y == Screen.height)
            return;

        AlteZo.Logger.Log(
            $"Resolution changed from {m_LastResolution} to ({Screen.width}, {Screen.height}) at {Time.time}");

        m_LastResolution.x = Screen.width;
        m_LastResolution.y = Screen.height;
        ApplySafeArea();

        onResolutionChange.Invoke();
    }

    
    /// <summary>
    /// 为该脚本所依附的 Panel 根据屏幕尺寸调整锚点参数
    /// </summary>
    private void ApplySafeArea(int uiBangWidth = -1)
    {
        var anchorInfo = GetAnchorInfoBySafeArea(uiBangWidth);
        if (anchorInfo != Vector4.zero)
        {
            m_Target.anchorMin = new Vector2(anchorInfo.x, anchorInfo.y);
            m_Target.anchorMax = new Vector2(anchorInfo.z, anchorInfo.w);
        }

        if (IsDebugLogEnabled())
            AlteZo.Logger.Log("[UIResolution]New safe area applied to ", GetComponentInParent<UIView>().name, " anchorMin.x=", anchorInfo.x, " anchorMin.y=", anchorInfo.y, " anchorMax.x=", anchorInfo.z, " anchorMax.y=", anchorInfo.w);
    }

    /// <summary>
    /// 获取lua中计算安全区锚点的方法
    /// </summary>
    /// <returns></returns>
    private Vector4 GetAnchorInfoBySafeArea(int uiBangWidth)
    {
        if (m_SafeAreaInfoLuaFunc == null)
        {
            m_SafeAreaInfoLuaFunc = LuaEngine.Instance.GetEnv().Global.Get<LuaFunction>("ResolutionManager.GeAnchorInfoBySafeArea");
        }
        if (m_SafeAreaInfoLuaFunc != null)
            return (Vector4)m_SafeAreaInfoLuaFunc.Call(uiBangWidth)[0];

        return Vector4.zero;
    }

    private bool IsDebugLogEnabled()
    {
        #if UNITY_EDITOR || WINDOWS_ONLY
        return true;
        #else
        return false;
        #endif
    }
}
