/*
 * Exposes the Cinemachine brain update-method enum to Lua. __Register fills the Lua type table
 * with the named values and a __CastFrom function. __CastFrom turns a Lua number or string into a
 * pushed enum value, using the translator that __Register also found for the same state L.
 */
using System;
using UnityEngine;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

#pragma warning disable CS0618

namespace XLua.CSObjectWrap
{
    public class CinemachineCinemachineBrainBrainUpdateMethodWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // The instance side declares zero methods, getters and setters, so an enum value in
            // Lua has no members of its own.
            Utils.BeginObjectRegister(typeof(Cinemachine.CinemachineBrain.BrainUpdateMethod), L, translator, 0, 0, 0, 0, -1);
Utils.EndObjectRegister(typeof(Cinemachine.CinemachineBrain.BrainUpdateMethod), L, translator, null, null,
    null, null, null);

// The 3 counts the class fields added below: two enum values plus __CastFrom.
Utils.BeginClassRegister(typeof(Cinemachine.CinemachineBrain.BrainUpdateMethod), L, null, 3, 0, 0);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "FixedUpdate", Cinemachine.CinemachineBrain.BrainUpdateMethod.FixedUpdate);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "LateUpdate", Cinemachine.CinemachineBrain.BrainUpdateMethod.LateUpdate);
Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			Utils.EndClassRegister(typeof(Cinemachine.CinemachineBrain.BrainUpdateMethod), L, translator);
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			LuaTypes lua_type = LuaAPI.lua_type(L, 1);
			if (lua_type == LuaTypes.LUA_TNUMBER)
			{
			    // The integer is cast as-is, so 5 yields a BrainUpdateMethod of value 5 even if no
			    // member has that value.
			    translator.PushCinemachineCinemachineBrainBrainUpdateMethod(L, (Cinemachine.CinemachineBrain.BrainUpdateMethod)LuaAPI.xlua_tointeger(L, 1));
			}
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
				if(LuaAPI.xlua_is_eq_str(L, 1, "FixedUpdate"))
                {
					translator.PushCinemachineCinemachineBrainBrainUpdateMethod(L, Cinemachine.CinemachineBrain.BrainUpdateMethod.FixedUpdate);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "LateUpdate"))
                {
					translator.PushCinemachineCinemachineBrainBrainUpdateMethod(L, Cinemachine.CinemachineBrain.BrainUpdateMethod.LateUpdate);
				}else
                {
					// luaL_error raises a Lua error, so this return only satisfies the int
					// signature.
					return LuaAPI.luaL_error(L, "invalid string for Cinemachine.CinemachineBrain.BrainUpdateMethod!");
				}
			}
            else
            {
                return LuaAPI.luaL_error(L, "invalid lua type for Cinemachine.CinemachineBrain.BrainUpdateMethod! Expect number or string, got + " + lua_type);
            }

            // The single pushed enum value is the result.
            return 1;
        }
        
    }
}
