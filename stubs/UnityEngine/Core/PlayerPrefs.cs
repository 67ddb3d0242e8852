// Stand-in for UnityEngine.PlayerPrefs (Unity engine), written from this project's callers.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
namespace UnityEngine
{
    /// <summary>Keys and values kept in memory and written by Save to PlayerPrefs.json under persistentDataPath.</summary>
    public static partial class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store;
        /// <summary>
        /// Values are kept in a JSON file under persistentDataPath here, whereas Unity keeps them
        /// in platform storage such as the registry on Windows or a plist on macOS.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store Data => s_Store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

        /// <summary>Forgets unsaved values; the file is read again on next use.</summary>
        internal static void Reload() => s_Store = null;

        /// <summary>
        /// Only this call writes the file here, while Unity also saves PlayerPrefs on its own when
        /// the application quits normally.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }
        public static void DeleteAll() => s_Store = new Store();
        public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
    }
}
