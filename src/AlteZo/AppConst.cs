/*
 * Shared settings: boolean switches, pool and batch sizes, save and refresh intervals, file names,
 * and path getters. The path properties are recomputed on every read from Application's data
 * folders and the ALTEZO_RESOURCE_SERVER environment variable, so a changed variable takes effect
 * on the next access. The local manifest lives in the branch folder under persistentDataPath, and
 * the remote manifest lives in a sibling "remote" folder. Each manifest has a ".tmp" twin beside
 * it.
 */
using System;
using UnityEngine;

namespace AlteZo
{
    /// <summary>
    /// Build switches, sizes, times, names and paths. Paths have no trailing '/' except desPath
    /// and PriorAddress, which callers append to directly.
    /// </summary>
    public static class AppConst
    {
        /// <summary>
        /// These are static fields rather than consts, so other code can change them at run time;
        /// only the name strings further down are const.
        /// </summary>
        public static bool UseResources = false;
        public static bool LogEnable = true;
        public static bool IsPublishApk = false;
        public static bool PUBLIC = false;
        public static bool UsePrior = false;
        public static bool UseLocalCode = false;
        public static bool UseStreamAssets = true;
        public static bool NOUseLocalManifest = false;
        public static bool ManifestNoSave = false;
        public static bool RemoteManifestNoSave = false;
        public static bool BackDownLoad = true;
        public static bool DownLoadAllLang = false;
        public static bool DelOtherLangRes = false;
        public static bool DelCurrentBranch = false;
        public static bool LogLoad = false;
        public static bool LogReshandleTrace = false;
        public static bool EnableHandleCheck = false;
        public static bool CatchResError = false;
        public static bool CheckLoader = false;
        public static bool EnableProfile = false;
        public static bool FixShader = false;
        public static bool _isDecalUp = true;

        public static int AssetBundleNum = 4;
        public static int AsyncNum = 8;
        public static int FrameInstantiateNum = 5;
        /// <summary>
        /// 64 * 1024 gives 65,536.
        /// </summary>
        public static int DownBufferLen = 64 * 1024;
        /// <summary>
        /// TimeSpan cannot be const, so the intervals are static readonly and built once, when the
        /// type initializes.
        /// </summary>
        public static readonly TimeSpan ManifestSaveTime = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan RemoteManifestSaveTime = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan RemoteFreshTime = TimeSpan.FromDays(7);

        /// <summary>
        /// The platform is fixed to XFL when the type initializes, and nothing in this class
        /// changes it.
        /// </summary>
        public static readonly PlatformType GetPlatformType = PlatformType.XFL;
        public static string UniqSceneKey = "";
        public const string DefaultLanguage = "en";
        public const string LaunchFile = "launch.lua";
        public const string SplashABName = "ui.ab";
        public const string BranchName = "main";
        public const string ManifestName = "abfiles";
        public const string ManifestTmp = "abfiles.tmp";
        public const string RemoteManifestName = "remote.manifest";
        public const string RemoteManifestTmp = "remote.manifest.tmp";
        public const string PriorBundleName = "prior.ab";
        public const string PriorIndexFile = "priorindex.json";
        public static readonly string[] AssetsPath = { "Assets/LuaScripts", "Assets/Resources" };

        /// <summary>Resource server (CDN) root, from ALTEZO_RESOURCE_SERVER.</summary>
        public static string FtpPath
        {
            get
            {
                // When the variable is unset, GetEnvironmentVariable gives null; null and empty
                // both fall back to the local default. TrimEnd removes every trailing '/', so a
                // value ending in "//" loses both slashes.
                string url = Environment.GetEnvironmentVariable("ALTEZO_RESOURCE_SERVER");
                return (string.IsNullOrEmpty(url) ? "http://127.0.0.1:8600" : url).TrimEnd('/');
            }
        }
        /// <summary>
        /// PriorAddress adds exactly one '/' back after the trimmed root, so callers can append a
        /// file name directly.
        /// </summary>
        public static string PriorAddress => FtpPath + "/";

        /// <summary>Bundles of the current branch: ABPath/lang/md5name, the manifest beside them.</summary>
        public static string ABPath => Application.persistentDataPath + "/" + BranchName;
        /// <summary>
        /// Unlike the other paths, BranchPath has a slash at both ends ("/main/"), ready to sit
        /// between two path parts.
        /// </summary>
        public static string BranchPath => "/" + BranchName + "/";
        /// <summary>
        /// Resolves to persistentDataPath + "/main/abfiles".
        /// </summary>
        public static string ManifestPath => ABPath + "/" + ManifestName;
        /// <summary>
        /// The temporary file sits in the same folder as the manifest it stands for.
        /// </summary>
        public static string ManifestTmpPath => ABPath + "/" + ManifestTmp;
        /// <summary>
        /// "remote" is a sibling of the branch folder, so it is outside ABPath.
        /// </summary>
        public static string remotePath => Application.persistentDataPath + "/remote";
        public static string RemoteManifestPath => remotePath + "/" + RemoteManifestName;
        public static string RemoteManifestTmpPath => remotePath + "/" + RemoteManifestTmp;
        /// <summary>
        /// desPath ends with '/', so callers append file names to it without a separator.
        /// </summary>
        public static string desPath => Application.persistentDataPath + "/des/";
        public static string StreamListPath => Application.streamingAssetsPath;
        public static string StreamABPath => Application.streamingAssetsPath + "/abs";
        /// <summary>
        /// The ".." is kept as is and not normalized, so the result names the folder one level
        /// above dataPath.
        /// </summary>
        public static string NeededPath => Application.dataPath + "/../Needed";
    }
}
