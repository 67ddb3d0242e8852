/*
 * Reports the device's system language as the name of Unity's SystemLanguage value, and marks the
 * class for calls from Lua through xLua.
 */
using UnityEngine;
using XLua;

namespace AlteZo
{
    /// <summary>Utility class for getting device information</summary>
    [LuaCallCSharp(GenFlag.No)]
    public static class DeviceUtils
    {
        public static string GetOSLanguage()
        {
            SystemLanguage lang = Application.systemLanguage;
            // Every case returns the enum's name, so the result always equals lang.ToString();
            // Unknown differs only by logging first.
            switch (lang)
            {
                case SystemLanguage.ChineseSimplified: return lang.ToString();
                case SystemLanguage.Korean: return lang.ToString();
                case SystemLanguage.English: return lang.ToString();
                case SystemLanguage.ChineseTraditional: return lang.ToString();
                case SystemLanguage.Unknown:
                    Logger.Log("System Language Unknown");
                    return lang.ToString();
                default: return lang.ToString();
            }
        }
    } // DeviceUtils
} // AlteZo
