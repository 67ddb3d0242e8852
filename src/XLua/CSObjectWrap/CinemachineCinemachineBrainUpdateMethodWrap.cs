/*
 * Makes the Cinemachine brain UpdateMethod enum usable from Lua. __Register installs its four
 * named values and a __CastFrom function on the type's class table. __CastFrom converts its first
 * Lua argument, a number or a member name, into that enum and pushes it back. Both methods get the
 * translator bound to the same state L, so the pushed values belong to that state.
 */
using System;
using UnityEngine;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

#pragma warning disable CS0618

namespace XLua.CSObjectWrap
{
    public class CinemachineCinemachineBrainUpdateMethodWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // No instance methods, getters or setters are declared, so the object side holds only
            // the type's metatable setup.
            Utils.BeginObjectRegister(typeof(Cinemachine.CinemachineBrain.UpdateMethod), L, translator, 0, 0, 0, 0, -1);
Utils.EndObjectRegister(typeof(Cinemachine.CinemachineBrain.UpdateMethod), L, translator, null, null,
    null, null, null);

// The 5 matches the class fields registered below: four enum values plus __CastFrom.
Utils.BeginClassRegister(typeof(Cinemachine.CinemachineBrain.UpdateMethod), L, null, 5, 0, 0);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "FixedUpdate", Cinemachine.CinemachineBrain.UpdateMethod.FixedUpdate);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "LateUpdate", Cinemachine.CinemachineBrain.UpdateMethod.LateUpdate);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "SmartUpdate", Cinemachine.CinemachineBrain.UpdateMethod.SmartUpdate);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "ManualUpdate", Cinemachine.CinemachineBrain.UpdateMethod.ManualUpdate);
Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			Utils.EndClassRegister(typeof(Cinemachine.CinemachineBrain.UpdateMethod), L, translator);
        }
        
		/// <summary>
		/// The attribute lets this static method be handed to the Lua C side as a native callback.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// Only argument 1 is read; extra arguments are ignored.
			LuaTypes lua_type = LuaAPI.lua_type(L, 1);
			if (lua_type == LuaTypes.LUA_TNUMBER)
			{
			    // No range check happens here: Lua 9 becomes (UpdateMethod)9 whether or not a
			    // member has that value.
			    translator.PushCinemachineCinemachineBrainUpdateMethod(L, (Cinemachine.CinemachineBrain.UpdateMethod)LuaAPI.xlua_tointeger(L, 1));
			}
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
				// Each member name is compared in turn; the first match is pushed, and a string
				// matching none falls through to the error below.
				if(LuaAPI.xlua_is_eq_str(L, 1, "FixedUpdate"))
                {
					translator.PushCinemachineCinemachineBrainUpdateMethod(L, Cinemachine.CinemachineBrain.UpdateMethod.FixedUpdate);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "LateUpdate"))
                {
					translator.PushCinemachineCinemachineBrainUpdateMethod(L, Cinemachine.CinemachineBrain.UpdateMethod.LateUpdate);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "SmartUpdate"))
                {
					translator.PushCinemachineCinemachineBrainUpdateMethod(L, Cinemachine.CinemachineBrain.UpdateMethod.SmartUpdate);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "ManualUpdate"))
                {
					translator.PushCinemachineCinemachineBrainUpdateMethod(L, Cinemachine.CinemachineBrain.UpdateMethod.ManualUpdate);
				}else
                {
					return LuaAPI.luaL_error(L, "invalid string for Cinemachine.CinemachineBrain.UpdateMethod!");
				}
			}
            else
            {
                // The Lua type of the rejected argument is appended, so passing a table or nil
                // shows which type arrived.
                return LuaAPI.luaL_error(L, "invalid lua type for Cinemachine.CinemachineBrain.UpdateMethod! Expect number or string, got + " + lua_type);
            }

            // Returning 1 tells Lua that one value, the enum, was pushed.
            return 1;
        }
        
    }
}
