/*
 * Registers UISelectObjectPath.LoadToType, an enum with the one named value self, with Lua, and
 * adds a __CastFrom that converts a number or the string "self" into that enum.
 */
using System;
using UnityEngine;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

#pragma warning disable CS0618

namespace XLua.CSObjectWrap
{
    public class UISelectObjectPathLoadToTypeWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UISelectObjectPath.LoadToType), L, translator, 0, 0, 0, 0, -1);
Utils.EndObjectRegister(typeof(UISelectObjectPath.LoadToType), L, translator, null, null,
    null, null, null);

// The 2 counts the class fields: self plus __CastFrom.
Utils.BeginClassRegister(typeof(UISelectObjectPath.LoadToType), L, null, 2, 0, 0);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "self", UISelectObjectPath.LoadToType.self);
Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			Utils.EndClassRegister(typeof(UISelectObjectPath.LoadToType), L, translator);
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			LuaTypes lua_type = LuaAPI.lua_type(L, 1);
			if (lua_type == LuaTypes.LUA_TNUMBER)
			{
			    // Any integer is cast without a check, so 3 produces (LoadToType)3 even though
			    // only self is named here.
			    translator.PushUISelectObjectPathLoadToType(L, (UISelectObjectPath.LoadToType)LuaAPI.xlua_tointeger(L, 1));
			}
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
				// "self" is the only accepted string; every other string raises the error below.
				if(LuaAPI.xlua_is_eq_str(L, 1, "self"))
                {
					translator.PushUISelectObjectPathLoadToType(L, UISelectObjectPath.LoadToType.self);
				}else
                {
					return LuaAPI.luaL_error(L, "invalid string for UISelectObjectPath.LoadToType!");
				}
			}
            else
            {
                // Non-number, non-string input is rejected with its Lua type in the message.
                return LuaAPI.luaL_error(L, "invalid lua type for UISelectObjectPath.LoadToType! Expect number or string, got + " + lua_type);
            }

            // One pushed value is the result.
            return 1;
        }
        
    }
}
