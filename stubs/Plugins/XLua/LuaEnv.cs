// Stand-in for XLua.LuaEnv (XLua plug-in), written from this project's callers: one Lua 5.3 state with the CS bridge.
using System;
using System.Collections.Generic;
using System.Text;
using AlteZo;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        /// <summary>A custom loader for require: gets the module name, returns the chunk in unmanaged memory (freed after loading).</summary>
        public delegate UnmanagedDataView CustomLoader(ref string filepath);

        public IntPtr L;
        public int errorFuncRef;
        internal ObjectTranslator translator;
        readonly List<CustomLoader> loaders = new List<CustomLoader>();
        readonly Queue<int> refQueue = new Queue<int>();
        int clearPos = -1;
        int clearBatch;

        public LuaTable Global { get; private set; }

        public LuaEnv()
        {
            L = LuaAPI.luaL_newstate();
            LuaAPI.luaL_openlibs(L);
            translator = new ObjectTranslator(this, L);
            ObjectTranslatorPool.Instance.Add(L, translator);
            LuaAPI.lua_rawgeti(L, LuaAPI.LUA_REGISTRYINDEX, 2);
            Global = new LuaTable(LuaAPI.luaL_ref(L, LuaAPI.LUA_REGISTRYINDEX), this);
            LuaAPI.luaL_loadbuffer(L, Encoding.UTF8.GetBytes("return function(e) return debug.traceback(tostring(e), 2) end"), "errfunc");
            LuaAPI.lua_pcall(L, 0, 1, 0);
            errorFuncRef = LuaAPI.luaL_ref(L, LuaAPI.LUA_REGISTRYINDEX);
            translator.OpenCS(L);
            LuaAPI.lua_pushstdcallcfunction(L, Searcher);
            Run("table.insert(package.searchers, 2, ...)", 1);
        }

        public void AddLoader(CustomLoader loader)
        {
            loaders.Add(loader);
        }

        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            return Run(chunk, 0, chunkName);
        }

        /// <summary>Runs chunk with the nargs values on top of the stack as its arguments.</summary>
        object[] Run(string chunk, int nargs, string chunkName = "chunk")
        {
            int oldTop = LuaAPI.lua_gettop(L) - nargs;
            LuaAPI.load_error_func(L, errorFuncRef);
            if (LuaAPI.luaL_loadbuffer(L, Encoding.UTF8.GetBytes(chunk), chunkName) != 0)
                ThrowExceptionFromError(oldTop);
            LuaAPI.lua_rotate(L, oldTop + 1, 2);
            if (LuaAPI.lua_pcall(L, nargs, LuaAPI.LUA_MULTRET, oldTop + 1) != 0)
                ThrowExceptionFromError(oldTop);
            var ret = new object[LuaAPI.lua_gettop(L) - oldTop - 1];
            for (int i = 0; i < ret.Length; i++)
                ret[i] = translator.GetObject(L, oldTop + 2 + i, typeof(object));
            LuaAPI.lua_settop(L, oldTop);
            return ret;
        }

        public LuaTable NewTable()
        {
            LuaAPI.lua_newtable(L);
            return new LuaTable(LuaAPI.luaL_ref(L, LuaAPI.LUA_REGISTRYINDEX), this);
        }

        /// <summary>Takes the error message off the stack, restores the stack to oldTop and throws it.</summary>
        public void ThrowExceptionFromError(int oldTop)
        {
            string err = LuaAPI.lua_tostring(L, -1) ?? "unknown lua error";
            LuaAPI.lua_settop(L, oldTop);
            throw new LuaException(err);
        }

        /// <summary>Releases the Lua references of LuaTable/LuaFunction objects that were collected.</summary>
        public void Tick()
        {
            lock (refQueue)
            {
                while (refQueue.Count > 0)
                    LuaAPI.lua_unref(L, refQueue.Dequeue());
            }
        }

        public void GC()
        {
            LuaAPI.lua_gc(L, LuaAPI.LUA_GCCOLLECT, 0);
        }

        /// <summary>Starts a sweep that drops destroyed Unity objects held by Lua, num slots per ClearNull call.</summary>
        public void ClearNullStart(int num)
        {
            clearBatch = Math.Max(1, num);
            clearPos = 0;
        }

        public void ClearNull()
        {
            if (clearPos >= 0)
                clearPos = translator.ClearNull(clearPos, clearBatch);
        }

        internal void ReleaseRef(int reference, bool queued)
        {
            if (L == IntPtr.Zero)
                return;
            if (queued)
            {
                lock (refQueue)
                    refQueue.Enqueue(reference);
            }
            else
                LuaAPI.lua_unref(L, reference);
        }

        public void Dispose()
        {
            if (L == IntPtr.Zero)
                return;
            IntPtr l = L;
            LuaAPI.lua_close(l);
            ObjectTranslatorPool.Instance.Remove(l);
            L = IntPtr.Zero;
        }

        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        static int Searcher(IntPtr L)
        {
            try
            {
                LuaEnv env = ObjectTranslatorPool.Instance.Find(L).luaEnv;
                string name = LuaAPI.lua_tostring(L, 1);
                foreach (var loader in env.loaders)
                {
                    string path = name;
                    UnmanagedDataView view = loader(ref path);
                    if (view.IsNull())
                        continue;
                    int status = LuaAPI.luaL_loadbufferx(L, view.pointer, (IntPtr)view.length, "@" + path, IntPtr.Zero);
                    Core.FileStreamNI.FreeFileData(ref view);
                    if (status != 0)
                        return LuaAPI.luaL_error(L, "error loading module " + name + ": " + LuaAPI.lua_tostring(L, -1));
                    return 1;
                }
                LuaAPI.lua_pushstring(L, "\n\tno such file '" + name + "' in CustomLoaders!");
                return 1;
            }
            catch (Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
        }
    }
}
