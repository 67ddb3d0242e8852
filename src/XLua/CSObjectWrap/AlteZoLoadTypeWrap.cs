/*
 * Publishes the AlteZo.LoadType enum to a Lua state. __Register builds an empty instance
 * registration and a class table that holds each named value. __CastFrom turns a Lua number or
 * name string into a LoadType and pushes it back through the state's ObjectTranslator.
 * Registration runs in Begin/End pairs: the object part first, then the class part.
 */
using XLua;
using System;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Exposes AlteZo.LoadType to Lua as a table of named values plus a __CastFrom converter.
    /// </summary>
    public class AlteZoLoadTypeWrap 
    {
		public static void __Register(RealStatePtr L)
		{
			// The translator is looked up in the pool by the state pointer, so each Lua state uses
			// its own translator.
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(AlteZo.LoadType);
			// All four counts are zero because the enum exposes no instance methods, getters or
			// setters to Lua. The matching End call with nulls closes that part before the class
			// part begins.
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
			
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

		    // 15 is the class field count: the fourteen named values plus __CastFrom registered
		    // below. Adding or removing a value means changing this number to match.
		    Utils.BeginClassRegister(type, L, null, 15, 0, 0);
			
			
            // Each call stores one enum value under its name in the class table, so Lua code gets
            // a value by a field lookup.
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "GameObject", AlteZo.LoadType.GameObject);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Unity", AlteZo.LoadType.Unity);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Sprite", AlteZo.LoadType.Sprite);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "SpriteAtlas", AlteZo.LoadType.SpriteAtlas);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Atlas", AlteZo.LoadType.Atlas);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Font", AlteZo.LoadType.Font);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Asset", AlteZo.LoadType.Asset);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Material", AlteZo.LoadType.Material);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Bytes", AlteZo.LoadType.Bytes);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Audio", AlteZo.LoadType.Audio);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Txt", AlteZo.LoadType.Txt);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Lua", AlteZo.LoadType.Lua);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "PB", AlteZo.LoadType.PB);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Unknown", AlteZo.LoadType.Unknown);
            
			Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);
			
			// Closes the class registration opened above, so it comes after every RegisterObject
			// and RegisterFunc call on CLS_IDX.
			Utils.EndClassRegister(type, L, translator);
        }
        
        
        /// <summary>
        /// Marks the static method as a Lua C function that native code can call, which AOT builds
        /// need for a callback handed to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // Only the first argument is read, and anything after it is ignored.
            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
                // A number is converted with xlua_tointeger and cast straight to the enum, so any
                // integer passes, including one that matches no named value.
                translator.PushAlteZoLoadType(L, (AlteZo.LoadType)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // Each branch tests the argument against one name registered in __Register, so
                // "Sprite" selects only its own branch and not "SpriteAtlas".
                if(LuaAPI.xlua_is_eq_str(L, 1, "GameObject"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.GameObject);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Unity"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Unity);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Sprite"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Sprite);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "SpriteAtlas"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.SpriteAtlas);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Atlas"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Atlas);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Font"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Font);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Asset"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Asset);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Material"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Material);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Bytes"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Bytes);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Audio"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Audio);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Txt"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Txt);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Lua"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Lua);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "PB"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.PB);
                }
                
                else if(LuaAPI.xlua_is_eq_str(L, 1, "Unknown"))
                {
                    translator.PushAlteZoLoadType(L, AlteZo.LoadType.Unknown);
                }
                
                else
                {
                    // luaL_error raises a Lua error. Returning its value keeps the int signature
                    // of the Lua C function.
                    return LuaAPI.luaL_error(L, "invalid string for AlteZo.LoadType!");
                }
            }
            else
            {
                // This branch is reached for nil, booleans, tables, userdata and any other value
                // that is neither a number nor a string, and the Lua type is appended to the
                // message.
                return LuaAPI.luaL_error(L, "invalid lua type for AlteZo.LoadType! Expect number or string, got + " + lua_type);
            }
            
            // One result, the pushed enum value, is left on the Lua stack.
            return 1;
        }
	}
}
