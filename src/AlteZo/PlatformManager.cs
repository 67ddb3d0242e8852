/*
 * Scene component that registers itself as the static Instance in Awake. It exposes the platform
 * type from AppConst, stores a scene key into AppConst, and quits the application. The platform
 * call object is created lazily and cached statically; only the XFL platform type yields one, and
 * other types leave it null.
 */
using UnityEngine;

namespace AlteZo
{
    public class PlatformManager : MonoBehaviour
    {
        public static PlatformManager Instance { get; private set; }

        private void Awake()
        {
            // A later Awake on another instance replaces Instance.
            Instance = this;
            GetPlatformCall();
        }

        /// <summary>
        /// 获取当前平台类型
        /// </summary>
        /// <returns></returns>
        public PlatformType GetPlatformType()
        {
            return AppConst.GetPlatformType;
        }

        
        private static IPlatformCall m_PlatformCall;
        private static IPlatformCall GetPlatformCall()
        {
            if (m_PlatformCall == null)
            {
                m_PlatformCall = GetAndrodAPICall();
            }
            return m_PlatformCall;
        }

        /// <summary>
        /// 根据发布平台进行计算
        /// </summary>
        private static IAndroidChannel GetAndrodAPICall()
        {    

            if (AppConst.GetPlatformType == PlatformType.XFL)
            {
                return new AndroidXFLChannel();
            }

            return null;
        }

        /// <summary>
        /// 为打开场景注入唯一ID
        /// </summary>
        /// <param name="key"></param>
        public void SetUniqSceneKey(string key)
        {
            AppConst.UniqSceneKey = key;
        }

        public static void QuitApp()
        {
            Application.Quit();
        }
    }
}
