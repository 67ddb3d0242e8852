/*
 * Lets C# code use a Lua table through the Tutorial.CSCallLua.ItfD interface. Each bridge holds a
 * registry reference to the table, kept by LuaBase, and every interface member pushes that table
 * onto the Lua stack to work on it. The add method looks up the table's add function and calls it
 * with the table as self, while the f1 and f2 properties read and write integer fields of the same
 * name. Each member cuts the stack back to the height it found, and on a Lua error it throws
 * through the LuaEnv.
 */
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;

namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    
    public class TutorialCSCallLuaItfDBridge : LuaBase, Tutorial.CSCallLua.ItfD
    {
        /// <summary>
        /// Factory taking the same arguments as the constructor and returning the bridge typed as
        /// LuaBase.
        /// </summary>
        public static LuaBase __Create(int reference, LuaEnv luaenv)
        {
            return new TutorialCSCallLuaItfDBridge(reference, luaenv);
        }

        public TutorialCSCallLuaItfDBridge(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        
        int Tutorial.CSCallLua.ItfD.add( int a, int b )
        {
            RealStatePtr L = luaEnv.L;
            // Pushes the error handler and returns its stack index. That index also marks the
            // stack: __gen_error - 1 is the height before this call, and the error paths and the
            // final settop cut back to it.
            int __gen_error = LuaAPI.load_error_func(L, luaEnv.errorFuncRef);
            LuaAPI.lua_getref(L, luaReference);
            
            LuaAPI.xlua_pushasciistring(L, "add");
            if (0 != LuaAPI.xlua_pgettable(L, -2))
                luaEnv.ThrowExceptionFromError(__gen_error - 1);
            
            if (!LuaAPI.lua_isfunction(L, -1))
            {
				LuaAPI.xlua_pushasciistring(L, "no such function add");
				luaEnv.ThrowExceptionFromError(__gen_error - 1);
            }
            // Copies the table above the function and drops the original, so the stack reads
            // handler, function, table, a, b. The table is passed as the first argument, which is
            // why pcall gets 3 arguments. For example, with 5 values already on the stack: handler
            // at 6, function at 7, table at 8, a at 9, b at 10.
            LuaAPI.lua_pushvalue(L, -2);
            LuaAPI.lua_remove(L, -3);
            LuaAPI.xlua_pushinteger(L, a);
            
            LuaAPI.xlua_pushinteger(L, b);
            
            int __gen_ret = LuaAPI.lua_pcall(L, 3, 1, __gen_error);
            if (__gen_ret != 0)
                luaEnv.ThrowExceptionFromError(__gen_error - 1);
            // pcall replaces the function and its arguments with the one result, which lands just
            // above the handler (at 7 in the example). The settop then removes both the handler
            // and the result.
            int gen_ret = LuaAPI.xlua_tointeger(L, __gen_error + 1);
            LuaAPI.lua_settop(L, __gen_error - 1);
            
            return gen_ret;
        }
        
		
		
        int Tutorial.CSCallLua.ItfD.f1 {
            get {
                RealStatePtr L = luaEnv.L;
                int __gen_top = LuaAPI.lua_gettop(L);
                LuaAPI.lua_getref(L, luaReference);
                LuaAPI.xlua_pushasciistring(L, "f1");
                
                if (0 != LuaAPI.xlua_pgettable(L, -2))
                    luaEnv.ThrowExceptionFromError(__gen_top);
                
            // The stack holds the table and then the fetched value, so popping 2 restores the
            // starting height.
            int gen_ret = LuaAPI.xlua_tointeger(L, -1);
            LuaAPI.lua_pop(L, 2);
            return gen_ret;
            }
            set {
                RealStatePtr L = luaEnv.L;
                int __gen_top = LuaAPI.lua_gettop(L);
                LuaAPI.lua_getref(L, luaReference);
                LuaAPI.xlua_pushasciistring(L, "f1");
                LuaAPI.xlua_pushinteger(L, value);
                
                // psettable consumes the key and the value, leaving only the table to pop.
                if (0 != LuaAPI.xlua_psettable(L, -3))
                    luaEnv.ThrowExceptionFromError(__gen_top);
                LuaAPI.lua_pop(L, 1);
            }
        }
        
        /// <summary>
        /// Same stack sequence as f1, applied to the f2 field.
        /// </summary>
        int Tutorial.CSCallLua.ItfD.f2 {
            get {
                RealStatePtr L = luaEnv.L;
                int __gen_top = LuaAPI.lua_gettop(L);
                LuaAPI.lua_getref(L, luaReference);
                LuaAPI.xlua_pushasciistring(L, "f2");
                
                if (0 != LuaAPI.xlua_pgettable(L, -2))
                    luaEnv.ThrowExceptionFromError(__gen_top);
                
            int gen_ret = LuaAPI.xlua_tointeger(L, -1);
            LuaAPI.lua_pop(L, 2);
            return gen_ret;
            }
            set {
                RealStatePtr L = luaEnv.L;
                int __gen_top = LuaAPI.lua_gettop(L);
                LuaAPI.lua_getref(L, luaReference);
                LuaAPI.xlua_pushasciistring(L, "f2");
                LuaAPI.xlua_pushinteger(L, value);
                
                if (0 != LuaAPI.xlua_psettable(L, -3))
                    luaEnv.ThrowExceptionFromError(__gen_top);
                LuaAPI.lua_pop(L, 1);
            }
        }
    }
}
