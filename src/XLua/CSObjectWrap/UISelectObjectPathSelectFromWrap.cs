/*
 * Exposes the UISelectObjectPath.SelectFrom enum to Lua. __Register puts the members
 * selectFromAsset and selectFromAB and a __CastFrom function in the class table. __CastFrom reads
 * the first argument as a number or member name and pushes the enum. It raises a Lua error for
 * unknown names and for other types.
 */
using System;
using UnityEngine;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

#pragma warning disable CS0618

namespace XLua.CSObjectWrap
{
    public class UISelectObjectPathSelectFromWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UISelectObjectPath.SelectFrom), L, translator, 0, 0, 0, 0, -1);
Utils.EndObjectRegister(typeof(UISelectObjectPath.SelectFrom), L, translator, null, null,
    null, null, null);

// The 3 counts class fields: the two members plus __CastFrom.
Utils.BeginClassRegister(typeof(UISelectObjectPath.SelectFrom), L, null, 3, 0, 0);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "selectFromAsset", UISelectObjectPath.SelectFrom.selectFromAsset);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "selectFromAB", UISelectObjectPath.SelectFrom.selectFromAB);
Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			Utils.EndClassRegister(typeof(UISelectObjectPath.SelectFrom), L, translator);
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			LuaTypes lua_type = LuaAPI.lua_type(L, 1);
			if (lua_type == LuaTypes.LUA_TNUMBER)
			{
			    // The number is cast unchecked; 4 becomes (SelectFrom)4 whether or not a member
			    // has that value.
			    translator.PushUISelectObjectPathSelectFrom(L, (UISelectObjectPath.SelectFrom)LuaAPI.xlua_tointeger(L, 1));
			}
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
				// Names must equal a member name; "selectFromab" matches neither and errors.
				if(LuaAPI.xlua_is_eq_str(L, 1, "selectFromAsset"))
                {
					translator.PushUISelectObjectPathSelectFrom(L, UISelectObjectPath.SelectFrom.selectFromAsset);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "selectFromAB"))
                {
					translator.PushUISelectObjectPathSelectFrom(L, UISelectObjectPath.SelectFrom.selectFromAB);
				}else
                {
					// luaL_error raises a Lua error, so this return only satisfies the signature.
					return LuaAPI.luaL_error(L, "invalid string for UISelectObjectPath.SelectFrom!");
				}
			}
            else
            {
                return LuaAPI.luaL_error(L, "invalid lua type for UISelectObjectPath.SelectFrom! Expect number or string, got + " + lua_type);
            }

            // The result is the single pushed enum value.
            return 1;
        }
        
    }
}
