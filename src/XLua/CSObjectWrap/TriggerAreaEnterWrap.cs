/*
 * Exposes TriggerAreaEnter to Lua, using the object translator found for the given Lua state.
 * __Register installs one instance entry, luaOnTriggerEnter, and a class-level constructor
 * callback. Lua creates an instance through __CreateInstance, then adds or removes Lua functions
 * on that instance's luaOnTriggerEnter event by calling the entry with an operator string and a
 * function. Any C# exception in either callback becomes a Lua error carrying the exception text.
 */
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    public class TriggerAreaEnterWrap 
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(TriggerAreaEnter);
			// The second count, 1, matches the single RegisterFunc call that follows.
			Utils.BeginObjectRegister(type, L, translator, 0, 1, 0, 0);
			
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "luaOnTriggerEnter", _e_luaOnTriggerEnter);
			
			
            
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);
		    Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
			
			Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // An object is built only when exactly one value is on the stack; any other count
                // falls through to the invalid-arguments error below.
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    TriggerAreaEnter gen_ret = new TriggerAreaEnter();
                    translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to TriggerAreaEnter constructor!");
            
        }
        
		
        
		
        
        
        
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _e_luaOnTriggerEnter(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
			    TriggerAreaEnter gen_to_be_invoked = (TriggerAreaEnter)translator.FastGetCSObj(L, 1);
				// The arguments are laid out as object at 1, operator string at 2 and function at
				// 3. The delegate is fetched before the operator is checked, so a function that
				// cannot be converted fails here with the #3 message.
				System.Action<TriggerAreaEnter> gen_delegate = translator.GetDelegate<System.Action<TriggerAreaEnter>>(L, 3);
				if (gen_delegate == null) 
                {
                    return LuaAPI.luaL_error(L, "#3 need System.Action<TriggerAreaEnter>!");
                }
                
                // get operator
                if (LuaAPI.lua_gettop(L) == 3 && LuaAPI.xlua_is_eq_str(L, 2, "+") )
                {
				    // With exactly three values and operator "+", the Lua function is added as a
				    // handler; the "-" branch below removes it the same way.
				    gen_to_be_invoked.luaOnTriggerEnter += gen_delegate;
					return 0;
				}
				if (LuaAPI.lua_gettop(L) == 3 && LuaAPI.xlua_is_eq_str(L, 2, "-") )
                {
				    gen_to_be_invoked.luaOnTriggerEnter -= gen_delegate;
					return 0;
				}
            
            
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            
            // Reached when the operator is neither "+" nor "-", or when the stack does not hold
            // exactly three values.
            LuaAPI.luaL_error(L, "invalid arguments to TriggerAreaEnter.luaOnTriggerEnter!");
            return 0;
        }
		
		
		
		
    }
}
