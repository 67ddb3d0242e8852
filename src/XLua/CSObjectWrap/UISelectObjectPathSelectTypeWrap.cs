/*
 * Makes the UISelectObjectPath.SelectType enum reachable from Lua. __Register adds the members
 * selectByPath and selectByObject and a __CastFrom converter to the class table. __CastFrom turns
 * a Lua number, or a string equal to a member name, into the enum and pushes it. It raises a Lua
 * error for any other string or type.
 */
using System;
using UnityEngine;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

#pragma warning disable CS0618

namespace XLua.CSObjectWrap
{
    public class UISelectObjectPathSelectTypeWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UISelectObjectPath.SelectType), L, translator, 0, 0, 0, 0, -1);
Utils.EndObjectRegister(typeof(UISelectObjectPath.SelectType), L, translator, null, null,
    null, null, null);

// The 3 counts class fields: two enum members plus __CastFrom.
Utils.BeginClassRegister(typeof(UISelectObjectPath.SelectType), L, null, 3, 0, 0);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "selectByPath", UISelectObjectPath.SelectType.selectByPath);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "selectByObject", UISelectObjectPath.SelectType.selectByObject);
Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			Utils.EndClassRegister(typeof(UISelectObjectPath.SelectType), L, translator);
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			LuaTypes lua_type = LuaAPI.lua_type(L, 1);
			if (lua_type == LuaTypes.LUA_TNUMBER)
			{
			    // The cast has no range check, so -1 yields (SelectType)-1.
			    translator.PushUISelectObjectPathSelectType(L, (UISelectObjectPath.SelectType)LuaAPI.xlua_tointeger(L, 1));
			}
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
				// Each name is tested in turn; the first match is pushed.
				if(LuaAPI.xlua_is_eq_str(L, 1, "selectByPath"))
                {
					translator.PushUISelectObjectPathSelectType(L, UISelectObjectPath.SelectType.selectByPath);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "selectByObject"))
                {
					translator.PushUISelectObjectPathSelectType(L, UISelectObjectPath.SelectType.selectByObject);
				}else
                {
					return LuaAPI.luaL_error(L, "invalid string for UISelectObjectPath.SelectType!");
				}
			}
            else
            {
                // Input that is neither a number nor a string fails here, naming its Lua type.
                return LuaAPI.luaL_error(L, "invalid lua type for UISelectObjectPath.SelectType! Expect number or string, got + " + lua_type);
            }

            // Returning 1 hands Lua the pushed enum.
            return 1;
        }
        
    }
}
