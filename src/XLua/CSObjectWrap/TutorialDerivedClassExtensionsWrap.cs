/*
 * Registers Tutorial.DerivedClassExtensions with Lua. No instance members or class members are
 * added, and its constructor callback always fails, so Lua can refer to the type but cannot create
 * an instance.
 */
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    public class TutorialDerivedClassExtensionsWrap 
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Tutorial.DerivedClassExtensions);
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
			
			
			
            
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);
		    Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
			
			Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			// Raises a Lua error on every call, whatever arguments are on the stack.
			return LuaAPI.luaL_error(L, "Tutorial.DerivedClassExtensions does not have a constructor!");
            
        }
    }
}
