// Stand-in for UnityEngine.Application (Unity engine), written from this project's callers.
using System;
using System.IO;
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    /// <summary>Settings come from environment variables read on every access (with defaults); OpenURL and Quit are recorded and logged.</summary>
    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        static string Setting(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from the environment or the temporary folder and is created on
                // every read, whereas Unity's path is fixed by the platform and the product.
                var path = Setting("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "altezo", "persistent"));
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath => Setting("UNITY_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "Data"));
        public static string streamingAssetsPath => Setting("UNITY_STREAMING_ASSETS_PATH", dataPath + "/StreamingAssets");
        /// <summary>
        /// An unset or unparsable UNITY_PLATFORM gives LinuxPlayer whatever the host is, whereas
        /// Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => Enum.TryParse(Setting("UNITY_PLATFORM", ""), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => Setting("UNITY_IS_EDITOR", "false") == "true";
        public static bool isPlaying { get; internal set; } = true;

        /// <summary>
        /// Any available network counts as a local network, so ReachableViaCarrierDataNetwork is
        /// never returned, unlike Unity on mobile data.
        /// </summary>
        public static NetworkReachability internetReachability => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>From the current UI culture; the invariant culture gives Unknown.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = System.Globalization.CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "zh")
                    return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                var n = c.IsNeutralCulture ? c.EnglishName : c.Parent.EnglishName;
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        public static string LastOpenedURL { get; private set; }
        public static bool QuitRequested { get; private set; }

        public static void OpenURL(string url)
        {
            // Nothing is opened here, whereas Unity hands the URL to the system to open.
            LastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            // The process keeps running, whereas Unity shuts the player down.
            QuitRequested = true;
            Debug.Log("Application.Quit requested");
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            LastOpenedURL = null;
            QuitRequested = false;
            isPlaying = true;
        }
    }
}
