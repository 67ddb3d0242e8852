/*
 * Exposes UnityEngine.Rendering.CompareFunction to Lua. __Register publishes its nine named
 * constants and a __CastFrom function on the class table, and __CastFrom converts a Lua number or
 * member name into the enum value. Both methods look up the ObjectTranslator tied to the Lua
 * state, so registered constants and later casts go through the same translator.
 */
namespace XLua.CSObjectWrap {
    using System;
    using XLua;
    using LuaAPI = XLua.LuaDLL.Lua;
    using RealStatePtr = System.IntPtr;
    public class UnityEngineRenderingCompareFunctionWrap {
        public static void __Register(RealStatePtr L) {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(UnityEngine.Rendering.CompareFunction);
            // No instance methods, getters or setters are registered, since the counts are zero
            // and the callbacks are null.
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
			Utils.EndObjectRegister(type, L, translator, null, null,
                null, null, null);

            // The 10 is nine constants plus __CastFrom, matching the RegisterObject and
            // RegisterFunc calls that follow before EndClassRegister.
            Utils.BeginClassRegister(type, L, null, 10, 0, 0);
			// Each name here matches a string accepted by __CastFrom, so adding a member means
			// updating both lists and the count above.
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Disabled", UnityEngine.Rendering.CompareFunction.Disabled);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Never", UnityEngine.Rendering.CompareFunction.Never);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Less", UnityEngine.Rendering.CompareFunction.Less);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Equal", UnityEngine.Rendering.CompareFunction.Equal);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "LessEqual", UnityEngine.Rendering.CompareFunction.LessEqual);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Greater", UnityEngine.Rendering.CompareFunction.Greater);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "NotEqual", UnityEngine.Rendering.CompareFunction.NotEqual);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "GreaterEqual", UnityEngine.Rendering.CompareFunction.GreaterEqual);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Always", UnityEngine.Rendering.CompareFunction.Always);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
            Utils.EndClassRegister(type, L, translator);
        }
        
        
        /// <summary>
        /// The attribute lets native Lua code call this static method under AOT compilation such as
        /// IL2CPP.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
		private static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            // The Lua type of argument 1 picks the path: number, string, or error.
            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
                // A number is read with xlua_tointeger and cast directly, so Lua code can pass the
                // raw enum value instead of a name.
                translator.PushUnityEngineRenderingCompareFunction(L, (UnityEngine.Rendering.CompareFunction)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // Names are tested one by one in this order; for example, "Always" passes through
                // the eight earlier tests before it matches.
                if(LuaAPI.xlua_is_eq_str(L, 1, "Disabled"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.Disabled);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Never"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.Never);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Less"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.Less);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Equal"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.Equal);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "LessEqual"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.LessEqual);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Greater"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.Greater);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "NotEqual"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.NotEqual);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "GreaterEqual"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.GreaterEqual);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Always"))
                {
                    translator.PushUnityEngineRenderingCompareFunction(L, UnityEngine.Rendering.CompareFunction.Always);
                }
                else
                {
                    // An unmatched string raises a Lua error through luaL_error, so no value is
                    // pushed.
                    return LuaAPI.luaL_error(L, "invalid string for UnityEngine.Rendering.CompareFunction!");
                }
            }
            else
            {
                // Tables, booleans, nil and any other non-number, non-string argument end here,
                // with the Lua type named in the message.
                return LuaAPI.luaL_error(L, "invalid lua type for UnityEngine.Rendering.CompareFunction! Expect number or string, got + " + lua_type);
            }
            
            // Returning 1 tells Lua that one value, the pushed CompareFunction, is the result.
            return 1;
        }
	}
}
