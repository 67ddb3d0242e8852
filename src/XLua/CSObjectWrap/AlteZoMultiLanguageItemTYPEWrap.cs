/*
 * Publishes the AlteZo.MultiLanguageItem.TYPE enum to Lua in the same way. __Register puts the
 * four named values and __CastFrom into the class table after an empty instance registration.
 * __CastFrom maps a Lua number or one of those four names to a TYPE pushed through the state's
 * ObjectTranslator, and raises a Lua error for anything else.
 */
using XLua;
using System;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Exposes AlteZo.MultiLanguageItem.TYPE to Lua as named values plus a __CastFrom converter.
    /// </summary>
    public class AlteZoMultiLanguageItemTYPEWrap 
    {
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(AlteZo.MultiLanguageItem.TYPE);
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
			
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

		    // 5 counts the four values plus __CastFrom. Keep it in step with the RegisterObject
		    // and RegisterFunc calls below.
		    Utils.BeginClassRegister(type, L, null, 5, 0, 0);
			
			
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UNKNOWN", AlteZo.MultiLanguageItem.TYPE.UNKNOWN);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "TEXT", AlteZo.MultiLanguageItem.TYPE.TEXT);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "RESOURCE", AlteZo.MultiLanguageItem.TYPE.RESOURCE);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "CODE", AlteZo.MultiLanguageItem.TYPE.CODE);
            
			Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			Utils.EndClassRegister(type, L, translator);
        }
        
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
                // Any integer is cast without being checked against the four named values.
                translator.PushAlteZoMultiLanguageItemTYPE(L, (AlteZo.MultiLanguageItem.TYPE)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // Only these four names are accepted, and any other string reaches the error
                // below.
                if(LuaAPI.xlua_is_eq_str(L, 1, "UNKNOWN"))
                {
                    translator.PushAlteZoMultiLanguageItemTYPE(L, AlteZo.MultiLanguageItem.TYPE.UNKNOWN);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "TEXT"))
                {
                    translator.PushAlteZoMultiLanguageItemTYPE(L, AlteZo.MultiLanguageItem.TYPE.TEXT);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "RESOURCE"))
                {
                    translator.PushAlteZoMultiLanguageItemTYPE(L, AlteZo.MultiLanguageItem.TYPE.RESOURCE);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "CODE"))
                {
                    translator.PushAlteZoMultiLanguageItemTYPE(L, AlteZo.MultiLanguageItem.TYPE.CODE);
                }
                
                else
                {
                    return LuaAPI.luaL_error(L, "invalid string for AlteZo.MultiLanguageItem.TYPE!");
                }
            }
            else
            {
                // Arguments that are neither a number nor a string, such as nil or a table, end
                // here with the Lua type in the message.
                return LuaAPI.luaL_error(L, "invalid lua type for AlteZo.MultiLanguageItem.TYPE! Expect number or string, got + " + lua_type);
            }
            
            // One result is left on the stack: the pushed TYPE value.
            return 1;
        }
	}
}
