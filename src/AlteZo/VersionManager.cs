/*
 * Compares dotted version strings and keeps the app's local and server version numbers to decide
 * whether the app or its resources need updating. Version compares strings segment by segment as
 * integers and pads or cuts them to a given segment count; AppVersion fixes that count at three.
 * VersionManager stores a local number through SetLocalBuildVersion and five server numbers parsed
 * from the FullVersion field by ParseServerVersion. NeedUpdateApp and NeedUpdateRes compare them,
 * so both setters must run first or the comparisons use the fields' initial 0.
 */
using LitJson;
using System;
using UnityEngine;

namespace AlteZo
{
    public class AppVersion : Version
    {
        public const int k_APP_VERSION_DIGIT = 3;

        public AppVersion(string version) : base(version, k_APP_VERSION_DIGIT) { }
    }

    public class Version
    {
        protected string m_sVersion = null;
        public string version {  get { return m_sVersion; } }
        protected int m_iDigitCount = 1;

        public Version(string version, int fullDigitCount) { m_sVersion = version; m_iDigitCount = fullDigitCount; }

        /// <summary>
        /// 比较版本号，如果相等返回0，如果this > target返回1，this < target返回-1
        /// </summary>
        /// <param name="targetVersion"></param>
        /// <returns></returns>
        public int Compares(string targetVersion)
        {
            int result = 0;
            // Identical strings, including both null, return 0 before any parsing.
            if (m_sVersion == targetVersion) return result;

            // The target is tested first, so its emptiness decides the result before m_sVersion is
            // looked at.
            if (targetVersion.IsNullOrEmpty()) return 1;
            if (m_sVersion.IsNullOrEmpty()) return -1;

            string[] local = m_sVersion.Split('.');
            string[] target = targetVersion.Split('.');

            int localLen = local.Length;
            int targetLen = target.Length;

            int localValue = 0;
            int targetValue = 0;
            // Missing segments count as 0 and values compare as numbers: "1.2" equals "1.2.0", and
            // "1.10" is greater than "1.9"; a non-numeric segment makes int.Parse throw
            // FormatException.
            int maxLen = Math.Max(localLen, targetLen);
            for (int i = 0; i < maxLen; i++)
            {
                localValue = i < localLen ? int.Parse(local[i]) : 0;
                targetValue = i < targetLen ? int.Parse(target[i]) : 0;

                // The first differing segment decides, and the segments after it are not parsed.
                if (localValue > targetValue) { result = 1; break; };
                if (localValue < targetValue) { result = -1; break; }
            }

            return result;
        }

        /// <summary>
        /// 截取指定位数的版本号
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public string Extract(int digit)
        {
            string[] splits = version.Split('.');

            int len = splits.Length;
            if (len == digit) { return version; }

            string[] final = new string[digit];
            for (int i = 0; i < digit; i++)
            {
                final[i] = i < len ? splits[i] : "0";
            }

            return final.Implode('.');
        }
    }

    public class VersionManager : Singleton<VersionManager>
    {
        //-----------客户端版本信息---------
        private string appUrl = null;

        //-----------最新版本信息-----------
        private string newFullVersion = null;
        //客户端版本(客户端运行时版本号，包含'.')
        private long oldCVersion = 0;
        //资源系统版本
        private long oldEVersion = 0;

        //客户端设置（标识第几次打包）
        private long newAVersion = 0;
        //平台(1.安卓,2.IOS)
        private long newBVersion = 0;
        //资源系统版本(标识版本号)
        private long newDVersion = 0;
        //客户端版本(指的是客户端构建版本，然后发布到各大应用平台）
        private long newEVersion = 0;
        //客户端创建大版本（通常指有新功能比如Addle需要发布新的客户端）
        private long newFVersion = 0;

        /// <summary>
        /// 设置本地资源版本信息（从包体中携带过来的）
        /// </summary>
        /// <param name="version"></param>
        public void SetLocalBuildVersion(long version)
        {
            this.oldEVersion = version;
            Logger.Info("[LocalVersion-1] {0}", string.Join(",",  GetLocalVersions()));
        }

        /// <summary>
        /// 解析服务器版本信息 versionJson = {FullVersion，AppUrl(可选)}
        /// </summary>
        /// <param name="versionJson"></param>
        public void ParseServerVersion(JsonData versionJson)
        {
            newFullVersion = versionJson["FullVersion"].ToString();
            // FullVersion needs at least five integer parts: "3.1.7.120.2" gives A=3, B=1, D=7,
            // E=120, F=2. Fewer parts throw IndexOutOfRangeException and a non-numeric part makes
            // long.Parse throw, and fields already assigned keep their new values; parts beyond
            // the fifth are ignored.
            string[] values = newFullVersion.Split('.');
            newAVersion = long.Parse(values[0]);
            newBVersion = long.Parse(values[1]);
            newDVersion = long.Parse(values[2]);
            newEVersion = long.Parse(values[3]);
            newFVersion = long.Parse(values[4]);

            // Without AppUrl the previous appUrl is kept, since this is the only place it is
            // assigned.
            if (versionJson.ContainsKey("AppUrl"))
            {
                appUrl = versionJson["AppUrl"].ToString();
            }
        }

        /// <summary>
        /// 返回APP是否需要更新
        /// </summary>
        /// <returns></returns>
        public bool NeedUpdateApp()
        {
            // When AppConst.UseResources is set, both update checks answer false.
            if (AppConst.UseResources)
            {
                return false;
            }
            // Compares the server F part with the local C value: an F of 2 against 1 means an
            // update, while equal values do not.
            return newFVersion > oldCVersion;
        }

        /// <summary>
        /// 返回APP是否需要更新资源
        /// </summary>
        /// <returns></returns>
        public bool NeedUpdateRes()
        {
            if (AppConst.UseResources)
            {
                return false;
            }
            // Only a strictly larger server E part triggers a resource update, e.g. 120 against
            // 118.
            return newEVersion > oldEVersion;
        }

        /// <summary>
        /// 登录界面的右下角版本号显示
        /// </summary>
        /// <returns></returns>
        public string GetUIShowVersion()
        {
            return string.Format("{0}.{1}.{2}.{3}", newAVersion, newBVersion, oldCVersion, newDVersion);
        }

        public long[] GetLocalVersions()
        {
            return new long[] { oldCVersion, oldEVersion};
        }

        public long[] GetRemoteVersion()
        {
            return new long[] { newAVersion, newBVersion, newDVersion, newEVersion, newFVersion };
        }

        public void UpdateApp()
        {
            // Without a URL from ParseServerVersion, an error is logged and nothing is opened.
            if (!appUrl.IsNullOrEmpty())
            {
                Application.OpenURL(appUrl);
            }
            else
            {
                Logger.LogError("No AppUrl provided for updating app!");
            }
        }

        public void DumpVersion()
        {
            Logger.Info("[LocalVersion] {0}", string.Join(",", GetLocalVersions()));
            Logger.Info("[RemoteVersion] {0}", string.Join(",", GetRemoteVersion()));
        }
    }
}
