/*
 * Gives Lua access to the DOTween AxisConstraint enum. __Register stores its five members and a
 * __CastFrom converter in the type's class table. __CastFrom accepts a number or a member name as
 * its first argument and pushes the matching enum value, raising a Lua error for any other input.
 * Both methods look up the translator for the same state L.
 */
using System;
using UnityEngine;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

#pragma warning disable CS0618

namespace XLua.CSObjectWrap
{
    public class DGTweeningAxisConstraintWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(DG.Tweening.AxisConstraint), L, translator, 0, 0, 0, 0, -1);
Utils.EndObjectRegister(typeof(DG.Tweening.AxisConstraint), L, translator, null, null,
    null, null, null);

// The 6 counts the class fields registered below: the five members None, X, Y, Z and W, plus
// __CastFrom.
Utils.BeginClassRegister(typeof(DG.Tweening.AxisConstraint), L, null, 6, 0, 0);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", DG.Tweening.AxisConstraint.None);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "X", DG.Tweening.AxisConstraint.X);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Y", DG.Tweening.AxisConstraint.Y);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Z", DG.Tweening.AxisConstraint.Z);
Utils.RegisterObject(L, translator, Utils.CLS_IDX, "W", DG.Tweening.AxisConstraint.W);
Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			Utils.EndClassRegister(typeof(DG.Tweening.AxisConstraint), L, translator);
        }
        
		/// <summary>
		/// Registered as a native callback so the Lua C side can call it directly.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			LuaTypes lua_type = LuaAPI.lua_type(L, 1);
			if (lua_type == LuaTypes.LUA_TNUMBER)
			{
			    // Numbers skip the name checks and are cast straight to AxisConstraint, so an
			    // integer that no single member has still yields a value.
			    translator.PushDGTweeningAxisConstraint(L, (DG.Tweening.AxisConstraint)LuaAPI.xlua_tointeger(L, 1));
			}
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
				// Names are compared one by one in declaration order; "x" in lowercase matches
				// none of them and reaches the error.
				if(LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
					translator.PushDGTweeningAxisConstraint(L, DG.Tweening.AxisConstraint.None);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "X"))
                {
					translator.PushDGTweeningAxisConstraint(L, DG.Tweening.AxisConstraint.X);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Y"))
                {
					translator.PushDGTweeningAxisConstraint(L, DG.Tweening.AxisConstraint.Y);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Z"))
                {
					translator.PushDGTweeningAxisConstraint(L, DG.Tweening.AxisConstraint.Z);
				}
				else if(LuaAPI.xlua_is_eq_str(L, 1, "W"))
                {
					translator.PushDGTweeningAxisConstraint(L, DG.Tweening.AxisConstraint.W);
				}else
                {
					return LuaAPI.luaL_error(L, "invalid string for DG.Tweening.AxisConstraint!");
				}
			}
            else
            {
                // Arguments that are neither numbers nor strings end here, with their Lua type in
                // the message.
                return LuaAPI.luaL_error(L, "invalid lua type for DG.Tweening.AxisConstraint! Expect number or string, got + " + lua_type);
            }

            // Exactly one result, the enum value, is on the stack.
            return 1;
        }
        
    }
}
