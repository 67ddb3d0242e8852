/*
 * Thin static wrapper over Unity PlayerPrefs. Getters return the given default when the key is
 * absent, and each setter saves to disk at once.
 */
using UnityEngine;

public class LocalDB
{
    public static int GetInt(string key, int default_value = 0)
    {
        return PlayerPrefs.GetInt(key, default_value);
    }

    public static string GetString(string key, string default_value = "")
    {
        return PlayerPrefs.GetString(key, default_value);
    }

    public static float GetFloat(string key, float default_value = 0)
    {
        return PlayerPrefs.GetFloat(key, default_value);
    }

    public static void SetInt(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
        // Save writes pending preferences to disk on every call, so a burst of sets costs one
        // write each.
        PlayerPrefs.Save();
    }

    public static void SetString(string key, string val)
    {
        PlayerPrefs.SetString(key, val);
        PlayerPrefs.Save();

    }

    public static void SetFloat(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
        PlayerPrefs.Save();
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    //清除数据
    public static void ClearDB()
    {
        // Removes every key, including ones set outside this class. No Save follows, so the disk
        // copy changes on the next save or on quit.
        PlayerPrefs.DeleteAll();
    }

    //清除某项数据
    public static void Delete(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
