// Stand-in for UnityEngine.Screen, SystemInfo and Random (Unity engine), written from this project's callers.
using System;
using System.IO;
namespace UnityEngine
{
    /// <summary>Screen size from UNITY_SCREEN_WIDTH/HEIGHT, read on every access (default 1920x1080).</summary>
    public static partial class Screen
    {
        static int Setting(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out int v) && v > 0 ? v : fallback;
        public static int width => Setting("UNITY_SCREEN_WIDTH", 1920);
        public static int height => Setting("UNITY_SCREEN_HEIGHT", 1080);
    }

    public static partial class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;

        /// <summary>MD5 of the machine id (or machine name), stable on one machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }

    /// <summary>Named by src through a using alias only.</summary>
    public static partial class Random { }
}
