// Stand-in for XLua.LuaDLL.Lua (XLua plug-in), written from this project's callers: Lua 5.3 C API and plug-in exports of "xlua".
// src/AlteZo/ResourceManager.cs names the API as LuaDLL.Lua under `using XLua;`, which C# does not resolve by itself.
global using LuaDLL = XLua.LuaDLL;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace XLua.LuaDLL
{
    public static class Lua
    {
        const string LUADLL = "xlua";
        /// <summary>
        /// This stub fixes the registry index at the Lua 5.3 value for the default stack limit
        /// (minus LUAI_MAXSTACK of 1000000, minus 1000). XLua's own class asks the native library
        /// for it instead, so the two differ for a library built with another stack limit.
        /// </summary>
        public const int LUA_REGISTRYINDEX = -1001000;
        public const int LUA_MULTRET = -1;
        public const int LUA_GCCOLLECT = 2;

        static readonly Dictionary<lua_CSFunction, IntPtr> fnPtrs = new Dictionary<lua_CSFunction, IntPtr>();

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr luaL_newstate();
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void luaL_openlibs(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_close(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_gettop(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_settop(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushvalue(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rotate(IntPtr L, int idx, int n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_absindex(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern LuaTypes lua_type(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool lua_isinteger(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool lua_toboolean(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern double lua_tonumberx(IntPtr L, int idx, IntPtr isnum);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern long lua_tointegerx(IntPtr L, int idx, IntPtr isnum);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_tolstring(IntPtr L, int idx, out IntPtr len);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_touserdata(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_topointer(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushnil(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushnumber(IntPtr L, double n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushinteger(IntPtr L, long n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushboolean(IntPtr L, bool b);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_pushlstring(IntPtr L, byte[] s, IntPtr len);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushlightuserdata(IntPtr L, IntPtr p);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_createtable(IntPtr L, int narr, int nrec);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern LuaTypes lua_rawget(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawset(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern LuaTypes lua_rawgeti(IntPtr L, int idx, long n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_setmetatable(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_pcallk(IntPtr L, int nargs, int nresults, int errfunc, IntPtr ctx, IntPtr k);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int luaL_loadbufferx(IntPtr L, IntPtr buff, IntPtr size, string name, IntPtr mode);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int luaL_loadbufferx(IntPtr L, byte[] buff, IntPtr size, string name, IntPtr mode);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int luaL_ref(IntPtr L, int t);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void luaL_unref(IntPtr L, int t, int r);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_gc(IntPtr L, int what, int data);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int xlua_tointeger(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void xlua_pushinteger(IntPtr L, int n);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void xlua_pushasciistring(IntPtr L, string s);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int xlua_pgettable(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int xlua_psettable(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int xlua_setglobal(IntPtr L, string name);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern bool xlua_is_eq_str(IntPtr L, int idx, byte[] s, int len);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern int xlua_csharp_error(IntPtr L, string msg);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern void xlua_push_csfunction(IntPtr L, IntPtr fn);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void xlua_gen_indexer(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void xlua_gen_newindexer(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void xlua_markcsmeta(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void xlua_pushcsobj(IntPtr L, int key, int metaRef);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int xlua_tocsobj(IntPtr L, int idx);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr xlua_mainthread(IntPtr L);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_netloop(IntPtr L);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_logalloctab(IntPtr f);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_logrehashtab(IntPtr f);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_logallocstring(IntPtr f);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_logallocclosure(IntPtr f);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_logallocudata(IntPtr f);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_newtstr(IntPtr L, int size);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_tstr2str(IntPtr tstr);
        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushtstr(IntPtr L, IntPtr tstr);

        public static void lua_pop(IntPtr L, int n) { lua_settop(L, -n - 1); }
        public static void lua_remove(IntPtr L, int idx) { lua_rotate(L, idx, -1); lua_pop(L, 1); }
        public static void lua_newtable(IntPtr L) { lua_createtable(L, 0, 0); }
        public static bool lua_isnil(IntPtr L, int idx) { return lua_type(L, idx) == LuaTypes.LUA_TNIL; }
        public static bool lua_isfunction(IntPtr L, int idx) { return lua_type(L, idx) == LuaTypes.LUA_TFUNCTION; }
        public static double lua_tonumber(IntPtr L, int idx) { return lua_tonumberx(L, idx, IntPtr.Zero); }
        public static int lua_pcall(IntPtr L, int nArgs, int nResults, int errfunc) { return lua_pcallk(L, nArgs, nResults, errfunc, IntPtr.Zero, IntPtr.Zero); }
        public static void lua_getref(IntPtr L, int reference) { lua_rawgeti(L, LUA_REGISTRYINDEX, reference); }
        public static void lua_unref(IntPtr L, int reference) { luaL_unref(L, LUA_REGISTRYINDEX, reference); }
        public static bool xlua_is_eq_str(IntPtr L, int idx, string s) { byte[] b = Encoding.UTF8.GetBytes(s); return xlua_is_eq_str(L, idx, b, b.Length); }

        public static int luaL_loadbuffer(IntPtr L, byte[] buff, string name)
        {
            return luaL_loadbufferx(L, buff, (IntPtr)buff.Length, name, IntPtr.Zero);
        }

        /// <summary>Pushes the message; the plug-in raises it as a Lua error once the C# function returns.</summary>
        public static int luaL_error(IntPtr L, string message)
        {
            return xlua_csharp_error(L, message);
        }

        /// <summary>Pushes the registered error handler and returns its stack index.</summary>
        public static int load_error_func(IntPtr L, int reference)
        {
            lua_getref(L, reference);
            return lua_gettop(L);
        }

        public static string lua_tostring(IntPtr L, int idx)
        {
            IntPtr len;
            IntPtr p = lua_tolstring(L, idx, out len);
            return p == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(p, (int)len);
        }

        public static void lua_pushstring(IntPtr L, string s)
        {
            if (s == null)
            {
                lua_pushnil(L);
                return;
            }
            byte[] b = Encoding.UTF8.GetBytes(s);
            lua_pushlstring(L, b, (IntPtr)b.Length);
        }

        /// <summary>Pushes a C# function; its delegate is kept alive for the native side.</summary>
        public static void lua_pushstdcallcfunction(IntPtr L, lua_CSFunction function)
        {
            IntPtr fn;
            lock (fnPtrs)
            {
                if (!fnPtrs.TryGetValue(function, out fn))
                {
                    fn = Marshal.GetFunctionPointerForDelegate(function);
                    fnPtrs.Add(function, fn);
                }
            }
            xlua_push_csfunction(L, fn);
        }
    }
}
