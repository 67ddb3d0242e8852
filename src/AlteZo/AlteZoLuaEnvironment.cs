/*
 * Keeps one lazily created xLua environment for the app, with a loader that turns each require
 * name into a .lua file read through ResourceManager. Dispose drops the environment, so the next
 * LuaEnv access builds a fresh one.
 */
namespace AlteZo
{
    using System;
    using System.IO;
    using UnityEngine;
    using XLua;
    public static class AlteZoLuaEnvironment
    {
        static LuaEnv luaEnv = null;
        static float interval = 2.0f;
        public static float Interval
        {
            get
            {
                return interval;
            }
            set
            {
                // Zero or negative values are ignored, so the interval stays positive. It starts
                // at 2.
                if(value <= 0)
                    return;
                interval = value;
            }
        }
        
        public static LuaEnv LuaEnv
        {
            get
            {
                if (luaEnv == null)
                {
                    luaEnv = new LuaEnv();
                    luaEnv.AddLoader(LuaLoader);
                }
                return luaEnv;
            }
        }

        public static void Dispose()
        {
            if (luaEnv != null)
            {
                 try {
                        luaEnv.Dispose();
                 } catch (System.Exception ex) {
                     Logger.LogException(ex);
                 }
                luaEnv = null;
            }
        }

        public static UnmanagedDataView LuaLoader(ref string filepath)
        {
            // Only the file name is kept, and .lua is added if missing. For example, "ui/main"
            // becomes "main.lua" and "a/b.lua" becomes "b.lua".
            string filename = Path.GetFileName(filepath);
            if (!filename.EndsWith(".lua"))
            {
                filename = filename + ".lua";
            }

            return Singleton<ResourceManager>.Instance.LoadDataFromFile(filename);
        }
    }
}
