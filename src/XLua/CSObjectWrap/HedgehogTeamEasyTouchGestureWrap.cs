/*
 * Exposes the EasyTouch Gesture type to Lua scripts running under xLua, so Lua code can create
 * gestures, call ten of their methods and read or write seven of their fields. __Register runs
 * once per Lua state and fills the object's method, getter and setter tables with the static
 * callbacks below, then sets __CreateInstance as the class constructor. Each callback follows the
 * same path: it looks up the ObjectTranslator for the state, takes the Gesture from stack slot 1,
 * converts any further arguments from the Lua stack, calls the C# member and pushes the result
 * back. A C# exception inside a callback is caught and raised in Lua as an error carrying the
 * exception text. In the methods that check their arguments, a call that fits none of the accepted
 * forms ends in an "invalid arguments" error.
 */
using System;
using XLua;
using RealStatePtr = System.IntPtr;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Has only static members, so it holds no per-instance state between Lua states; __Register is
    /// its one public entry point.
    /// </summary>
    public class HedgehogTeamEasyTouchGestureWrap 
    {
		/// <summary>
		/// Registers the Gesture bindings in the Lua state L. It has to run before Lua code touches
		/// a Gesture, because Lua resolves Gesture methods and fields through the tables filled
		/// here.
		/// </summary>
		public static void __Register(RealStatePtr L)
		{
			// The translator is looked up per state, so each Lua state keeps its own mapping
			// between Lua values and C# objects.
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(HedgehogTeam.EasyTouch.Gesture);
			// The counts 10, 7 and 7 match the ten methods, seven getters and seven setters
			// registered below, so keep them in step when a member is added or removed.
			Utils.BeginObjectRegister(type, L, translator, 0, 10, 7, 7);
			
			// Each name is the one Lua code uses after a colon, for example gesture:Clone(), and
			// it maps straight to the static callback with the same stem.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "Clone", _m_Clone);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetTouchToWorldPoint", _m_GetTouchToWorldPoint);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetSwipeOrDragAngle", _m_GetSwipeOrDragAngle);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "NormalizedPosition", _m_NormalizedPosition);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "IsOverUIElement", _m_IsOverUIElement);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "IsOverRectTransform", _m_IsOverRectTransform);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetCurrentFirstPickedUIElement", _m_GetCurrentFirstPickedUIElement);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetCurrentPickedObject", _m_GetCurrentPickedObject);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "Reset", _m_Reset);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetSwipeInt", _m_GetSwipeInt);
			
			
			// Getters and setters use the same seven names, so each exposed field can be both
			// read, as in g.swipeLength, and assigned, as in g.swipeLength = 2, from Lua.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "swipe", _g_get_swipe);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "swipeLength", _g_get_swipeLength);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "swipeVector", _g_get_swipeVector);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "deltaPinch", _g_get_deltaPinch);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "twistAngle", _g_get_twistAngle);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "twoFingerDistance", _g_get_twoFingerDistance);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "type", _g_get_type);
            
			// Setter names must repeat the getter names exactly; a field listed only among the
			// getters above would be read-only from Lua.
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "swipe", _s_set_swipe);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "swipeLength", _s_set_swipeLength);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "swipeVector", _s_set_swipeVector);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "deltaPinch", _s_set_deltaPinch);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "twistAngle", _s_set_twistAngle);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "twoFingerDistance", _s_set_twoFingerDistance);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "type", _s_set_type);
            
			
			// Closes the instance-side registration begun above. Every RegisterFunc call for
			// methods, getters and setters has to sit between the Begin and End calls.
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

			// Opens the static side with __CreateInstance as the function run when Lua calls the
			// class itself; no static methods or fields are registered before it is closed.
			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
			
			
			
			Utils.EndClassRegister(type, L, translator);
        }
		
		
        
        /// <summary>
        /// Builds a new Gesture with the parameterless constructor and leaves it as the single
        /// return value. The attribute lets the native Lua side call this static method as a
        /// callback, which AOT platforms require.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                
                // Only a stack of exactly one value is accepted. With any other count, for example
                // a Lua call that passes an extra argument, control skips this branch and reaches
                // the invalid-arguments error below.
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    
                    HedgehogTeam.EasyTouch.Gesture __cl_gen_ret = new HedgehogTeam.EasyTouch.Gesture();
                    translator.Push(L, __cl_gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception __gen_e) {
                // The exception, including the message and stack trace that ToString gives,
                // becomes a Lua error raised in the calling script.
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            // Reached only when no accepted argument form matched and nothing was thrown.
            return LuaAPI.luaL_error(L, "invalid arguments to HedgehogTeam.EasyTouch.Gesture constructor!");
            
        }
        
		
        
        /// <summary>
        /// Returns the copy made by Gesture.Clone. Because Clone is typed as object, PushAny picks
        /// the Lua representation from the runtime type of the result.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_Clone(RealStatePtr L)
        {
		    try {
		        ObjectTranslator __translator = ObjectTranslatorPool.Instance.Find(L);
			    // Slot 1 is the gesture the method was called on. If that slot holds no Gesture,
			    // the cast or the call that follows throws, and the catch turns that into a Lua
			    // error.
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)__translator.FastGetCSObj(L, 1);
                
                    object __cl_gen_ret = __cl_gen_to_be_invoked.Clone(  );
                    __translator.PushAny(L, __cl_gen_ret);
                    
                
                
                
                return 1;
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        
        /// <summary>
        /// Offers two overloads of GetTouchToWorldPoint and picks one by the type of the single
        /// argument in slot 2.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetTouchToWorldPoint(RealStatePtr L)
        {
		    try {
                ObjectTranslator __translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)__translator.FastGetCSObj(L, 1);
            
			
                
                // The number test comes first, so g:GetTouchToWorldPoint(10) takes this branch
                // with z = 10. A Vector3 argument is not a Lua number, so it falls through to the
                // next test.
                if (LuaAPI.lua_gettop(L) == 2 && LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 2))
                {
                    // lua_tonumber gives a double, which is narrowed here to float, so very large
                    // or very precise values lose digits.
                    float z = (float)LuaAPI.lua_tonumber(L, 2);
                    
                        UnityEngine.Vector3 __cl_gen_ret = __cl_gen_to_be_invoked.GetTouchToWorldPoint( z );
                        __translator.PushUnityEngineVector3(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                }
                // Chosen when slot 2 can be read as a Vector3. If the count or the type is wrong,
                // neither branch returns and the call ends in the invalid-arguments error.
                if (LuaAPI.lua_gettop(L) == 2 && __translator.Assignable<UnityEngine.Vector3>(L, 2))
                {
                    UnityEngine.Vector3 position; __translator.Get(L, 2, out position);
                    
                        UnityEngine.Vector3 __cl_gen_ret = __cl_gen_to_be_invoked.GetTouchToWorldPoint( position );
                        __translator.PushUnityEngineVector3(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to HedgehogTeam.EasyTouch.Gesture.GetTouchToWorldPoint!");
        }
        /// <summary>
        /// Takes no arguments and does not check the stack, so extra Lua arguments are ignored
        /// rather than rejected; the float angle comes back as a Lua number.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetSwipeOrDragAngle(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                
                
                    
                        float __cl_gen_ret = __cl_gen_to_be_invoked.GetSwipeOrDragAngle(  );
                        LuaAPI.lua_pushnumber(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
        }
        
        /// <summary>
        /// Calls NormalizedPosition with no arguments and returns the Vector2 through the
        /// translator's Vector2 push, the same route the swipeVector getter uses.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_NormalizedPosition(RealStatePtr L)
        {
		    try {
                ObjectTranslator __translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)__translator.FastGetCSObj(L, 1);
                
                
                    
                        UnityEngine.Vector2 __cl_gen_ret = __cl_gen_to_be_invoked.NormalizedPosition(  );
                        __translator.PushUnityEngineVector2(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
        }
        
        /// <summary>
        /// Returns the result of IsOverUIElement as a Lua boolean; like the other wrappers that
        /// take no arguments, it ignores anything past slot 1.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_IsOverUIElement(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                
                
                    
                        bool __cl_gen_ret = __cl_gen_to_be_invoked.IsOverUIElement(  );
                        LuaAPI.lua_pushboolean(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
        }
        
        /// <summary>
        /// Accepts a RectTransform alone or together with a Camera, and both forms end in the same
        /// C# call.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_IsOverRectTransform(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
            
			
                
                // The three-value form is tested first. g:IsOverRectTransform(rt, cam) lands here
                // and passes both objects through.
                if (LuaAPI.lua_gettop(L) == 3 && translator.Assignable<UnityEngine.RectTransform>(L, 2) && translator.Assignable<UnityEngine.Camera>(L, 3))
                {
                    UnityEngine.RectTransform transform = (UnityEngine.RectTransform)translator.GetObject(L, 2, typeof(UnityEngine.RectTransform));
                    UnityEngine.Camera camera = (UnityEngine.Camera)translator.GetObject(L, 3, typeof(UnityEngine.Camera));
                    
                    {
                        bool __cl_gen_ret = __cl_gen_to_be_invoked.IsOverRectTransform( transform, camera );
                        LuaAPI.lua_pushboolean(L, __cl_gen_ret);
                    }
                    
                    
                    
                    return 1;
                }
                // g:IsOverRectTransform(rt) lands here, and the C# call receives null for the
                // camera.
                if (LuaAPI.lua_gettop(L) == 2 && translator.Assignable<UnityEngine.RectTransform>(L, 2))
                {
                    UnityEngine.RectTransform transform = (UnityEngine.RectTransform)translator.GetObject(L, 2, typeof(UnityEngine.RectTransform));
                    
                    {
                        bool __cl_gen_ret = __cl_gen_to_be_invoked.IsOverRectTransform( transform, null );
                        LuaAPI.lua_pushboolean(L, __cl_gen_ret);
                    }
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            // Reached when the count is neither two nor three, or when slot 2 or slot 3 cannot be
            // assigned to the expected Unity type.
            return LuaAPI.luaL_error(L, "invalid arguments to HedgehogTeam.EasyTouch.Gesture.IsOverRectTransform!");
        }
        
        /// <summary>
        /// Supplies false for the flag when Lua leaves it out, so
        /// g:GetCurrentFirstPickedUIElement() and g:GetCurrentFirstPickedUIElement(false) make the
        /// same call.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetCurrentFirstPickedUIElement(RealStatePtr L)
        {
		    try {
                ObjectTranslator __translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)__translator.FastGetCSObj(L, 1);
            
			
                
                // Only a real Lua boolean matches here. A number such as 1, or a string, is not
                // converted to true; with two values on the stack it misses both branches and
                // raises the invalid-arguments error.
                if (LuaAPI.lua_gettop(L) == 2 && LuaTypes.LUA_TBOOLEAN == LuaAPI.lua_type(L, 2))
                {
                    bool _uGUIMode = LuaAPI.lua_toboolean(L, 2);
                    
                        UnityEngine.GameObject __cl_gen_ret = __cl_gen_to_be_invoked.GetCurrentFirstPickedUIElement( _uGUIMode );
                        __translator.Push(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                }
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    
                        UnityEngine.GameObject __cl_gen_ret = __cl_gen_to_be_invoked.GetCurrentFirstPickedUIElement( false );
                        __translator.Push(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to HedgehogTeam.EasyTouch.Gesture.GetCurrentFirstPickedUIElement!");
        }
        
        /// <summary>
        /// Takes the same two forms as GetCurrentFirstPickedUIElement: an explicit boolean for
        /// anyHit, or no argument, in which case false is sent.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetCurrentPickedObject(RealStatePtr L)
        {
		    try {
                ObjectTranslator __translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)__translator.FastGetCSObj(L, 1);
            
			
                
                if (LuaAPI.lua_gettop(L) == 2 && LuaTypes.LUA_TBOOLEAN == LuaAPI.lua_type(L, 2))
                {
                    bool anyHit = LuaAPI.lua_toboolean(L, 2);
                    
                        UnityEngine.GameObject __cl_gen_ret = __cl_gen_to_be_invoked.GetCurrentPickedObject( anyHit );
                        __translator.Push(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                }
                // With only the gesture on the stack, anyHit defaults to false; a non-boolean
                // second value matches neither branch.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    
                        UnityEngine.GameObject __cl_gen_ret = __cl_gen_to_be_invoked.GetCurrentPickedObject( false );
                        __translator.Push(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to HedgehogTeam.EasyTouch.Gesture.GetCurrentPickedObject!");
        }
        
        /// <summary>
        /// Calls Reset for its effect on the gesture and returns 0, so the Lua call yields no
        /// values.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_Reset(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                
                    __cl_gen_to_be_invoked.Reset(  );
                    
                    
                    
                    return 0;
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
        }
        
        /// <summary>
        /// Returns the int from GetSwipeInt and ignores any extra arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetSwipeInt(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                
                
                    
                        int __cl_gen_ret = __cl_gen_to_be_invoked.GetSwipeInt(  );
                        // The result is pushed with xlua_pushinteger rather than lua_pushnumber,
                        // so Lua receives an integer value instead of a float.
                        LuaAPI.xlua_pushinteger(L, __cl_gen_ret);
                    
                    
                    
                    return 1;
                
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
        }
        
        
        
        
        /// <summary>
        /// Each getter takes the gesture from slot 1 and pushes exactly one value, the current
        /// content of the field. The return of 1 sits after the try, so only the success path
        /// reaches it.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_swipe(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                // swipe is the SwipeDirection enum that the matching setter reads, so it goes
                // through the general translator Push rather than being pushed as a plain number.
                translator.Push(L, __cl_gen_to_be_invoked.swipe);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// swipeLength, deltaPinch, twistAngle and twoFingerDistance are floats and reach Lua as
        /// plain numbers through lua_pushnumber.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_swipeLength(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, __cl_gen_to_be_invoked.swipeLength);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// Returns the swipeVector field as a Vector2, using the same push as NormalizedPosition.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_swipeVector(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                translator.PushUnityEngineVector2(L, __cl_gen_to_be_invoked.swipeVector);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_deltaPinch(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, __cl_gen_to_be_invoked.deltaPinch);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_twistAngle(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, __cl_gen_to_be_invoked.twistAngle);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_twoFingerDistance(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, __cl_gen_to_be_invoked.twoFingerDistance);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
        /// <summary>
        /// type is the EvtType enum that the matching setter reads, and it is pushed through the
        /// translator like swipe.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_type(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                translator.Push(L, __cl_gen_to_be_invoked.type);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            
            return 1;
        }
        
		
        
        /// <summary>
        /// Each setter reads the new value from slot 2, because an assignment such as g.swipe = v
        /// passes the gesture first and then v. Setters push nothing and return 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_swipe(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                // translator.Get fills the out variable with a SwipeDirection converted from slot
                // 2; a failed conversion throws into the catch below.
                HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection __cl_gen_value; translator.Get(L, 2, out __cl_gen_value);
				__cl_gen_to_be_invoked.swipe = __cl_gen_value;
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_swipeLength(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                // Under the Lua C API, lua_tonumber converts a numeric string such as "2.5" and
                // gives 0 for a value that is not a number. So g.swipeLength = "x" stores 0
                // instead of raising an error.
                __cl_gen_to_be_invoked.swipeLength = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_swipeVector(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                // Converts slot 2 to a Vector2 through the translator before assigning it, so a
                // value that cannot be read as a Vector2 ends up in the catch.
                UnityEngine.Vector2 __cl_gen_value; translator.Get(L, 2, out __cl_gen_value);
				__cl_gen_to_be_invoked.swipeVector = __cl_gen_value;
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Uses the same lua_tonumber conversion as swipeLength, so a non-numeric value stores 0 in
        /// deltaPinch.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_deltaPinch(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                __cl_gen_to_be_invoked.deltaPinch = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Uses the same float conversion as the other numeric setters; for example, g.twistAngle =
        /// 45 stores 45f.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_twistAngle(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                __cl_gen_to_be_invoked.twistAngle = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Uses the same float conversion as the other numeric setters, narrowing the Lua double
        /// for twoFingerDistance.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_twoFingerDistance(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                __cl_gen_to_be_invoked.twoFingerDistance = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns the gesture's event type. The value must convert to EasyTouch.EvtType through
        /// translator.Get.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_type(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    HedgehogTeam.EasyTouch.Gesture __cl_gen_to_be_invoked = (HedgehogTeam.EasyTouch.Gesture)translator.FastGetCSObj(L, 1);
                HedgehogTeam.EasyTouch.EasyTouch.EvtType __cl_gen_value; translator.Get(L, 2, out __cl_gen_value);
				__cl_gen_to_be_invoked.type = __cl_gen_value;
            } catch(System.Exception __gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + __gen_e);
            }
            return 0;
        }
        
    }
}
