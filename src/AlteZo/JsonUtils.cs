/*
 * Wraps LitJson to parse text or files into JsonData, write any object to a file as JSON, visit
 * each key of a JsonData object and read typed values by key. Load and Get log parse or conversion
 * errors and return null or default(T). File access in LoadFromFile and SaveToFile and both
 * ForEach methods let their exceptions through.
 */
using LitJson;
using System;
using System.IO;

namespace AlteZo
{
    /// <summary>
    /// json数据的序列化与反序列化。
    /// </summary>

    public static class JsonUtils
    {
        public static JsonData Load(string jsonStr)
        {
            // Null text returns null without logging; only a failed parse is logged.
            if (jsonStr == null)
                return null;
            try         // !!!节点内部取元素时要加data.get以免报错
            {
                return JsonMapper.ToObject(jsonStr);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// 从文件中载入json的对象。
        /// </summary>
        /// <param name="file">File.</param>
        public static JsonData LoadFromFile(string file)
        {
            // File.ReadAllText runs outside Load's try, so a missing or unreadable file throws
            // instead of returning null.
            return Load(File.ReadAllText(file));
        }

        /// <summary>
        /// 把C#对象转换成json格式，并以utf-8编码存到文件中。
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <param name="filepath">Filepath.</param>
        public static void SaveToFile(this object obj, string filepath)
        {
            // Overwrites any existing file at filepath; File.WriteAllText writes UTF-8 without a
            // byte-order mark.
            File.WriteAllText(filepath, JsonMapper.ToJson(obj));
        }

        /// <summary>
        /// Do function for each key...
        /// </summary>
        public static void ForEach(this JsonData json, Action<string, JsonData> act)
        {
            if (json == null || act == null)
                return;

            json.Keys.ForEach(key =>
            {
                act(key, json[key]);
            });
        }

        public static void ForEach<T>(this JsonData json, Action<string, T> act)
        {
            if (json == null || act == null)
                return;

            json.Keys.ForEach(key =>
            {
                // Each value is turned into text before conversion, and unlike Get nothing here
                // catches a failure.
                act(key, json[key].ToString().ConvertTo<T>());
            });
        }

        public static T Get<T>(this JsonData json, string key)
        {
            // A null object or an empty key gives default(T), such as 0 for int, without logging.
            if (json == null || String.IsNullOrEmpty(key))
                return default(T);

            try
            {
                return json[key].ToString().ConvertTo<T>();
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return default(T);
            }
        }
    }
}
