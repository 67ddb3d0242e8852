/*
 * Exposes the ShaderLevel.Level enum to Lua. __Register adds the four named constants and a
 * __CastFrom function to the class table. __CastFrom turns a Lua number or name string into the
 * enum value and pushes it through the translator for the same Lua state.
 */
namespace XLua.CSObjectWrap {
    using System;
    using XLua;
    using LuaAPI = XLua.LuaDLL.Lua;
    using RealStatePtr = System.IntPtr;
    public class ShaderLevelLevelWrap {
        public static void __Register(RealStatePtr L) {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(ShaderLevel.Level);
            // Nothing is registered for instances: every count is zero and every callback is null.
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
			Utils.EndObjectRegister(type, L, translator, null, null,
                null, null, null);

            // The 5 equals the entries registered below: four constants plus __CastFrom.
            Utils.BeginClassRegister(type, L, null, 5, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "High", ShaderLevel.Level.High);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Medium", ShaderLevel.Level.Medium);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Low", ShaderLevel.Level.Low);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", ShaderLevel.Level.None);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
            Utils.EndClassRegister(type, L, translator);
        }
        
        
        /// <summary>
        /// Marks the method as a native callback so Lua can call it in AOT builds.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
		private static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            // Only argument 1 is read, and any further arguments are ignored.
            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
                // The integer is cast straight to the enum, with no name lookup involved.
                translator.PushShaderLevelLevel(L, (ShaderLevel.Level)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                if(LuaAPI.xlua_is_eq_str(L, 1, "High"))
                {
                    translator.PushShaderLevelLevel(L, ShaderLevel.Level.High);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Medium"))
                {
                    translator.PushShaderLevelLevel(L, ShaderLevel.Level.Medium);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "Low"))
                {
                    translator.PushShaderLevelLevel(L, ShaderLevel.Level.Low);
                }
				else if(LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
                    translator.PushShaderLevelLevel(L, ShaderLevel.Level.None);
                }
                else
                {
                    // A string other than the four names raises a Lua error instead of pushing a
                    // value.
                    return LuaAPI.luaL_error(L, "invalid string for ShaderLevel.Level!");
                }
            }
            else
            {
                return LuaAPI.luaL_error(L, "invalid lua type for ShaderLevel.Level! Expect number or string, got + " + lua_type);
            }
            
            // One result, the pushed enum, is left on the Lua stack; for example, "Medium" yields
            // ShaderLevel.Level.Medium.
            return 1;
        }
	}
}
