/*
 * Exposes the AzureTimeController component to Lua through xLua: one Lua-callable static function
 * per instance method, readable member and writable member, plus a constructor entry point.
 * __Register runs once per Lua state and binds every function under its Lua-visible name, so the
 * other methods are reached only through those bindings. Each function looks up the
 * ObjectTranslator for the state, takes the target instance from Lua stack slot 1, reads the
 * remaining arguments from slot 2 upward, calls the C# member and pushes any result. Overloads are
 * picked at run time from the argument count and Lua types, and any C# exception becomes a Lua
 * error carrying the exception text.
 */
#pragma warning disable CS0219
using UnityEngine;
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Holds only static members; no instance state is kept, so every call reads what it needs from
    /// the Lua state passed in.
    /// </summary>
    public class UnityEngineAzureSkyAzureTimeControllerWrap
    {
        /// <summary>
        /// Binds this wrapper into the Lua state L. Object-level functions (methods, getters,
        /// setters) go between BeginObjectRegister and EndObjectRegister, and the constructor goes
        /// between BeginClassRegister and EndClassRegister, so each Register call has to stay
        /// inside its own begin/end pair.
        /// </summary>
        public static void __Register(RealStatePtr L)
        {
			// Each Lua state has its own translator, so it is looked up from L rather than cached
			// in a field.
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(UnityEngine.AzureSky.AzureTimeController);
			// The last three counts (23, 19, 16) match the method, getter and setter registrations
			// that follow, so adding or removing a registration means changing the matching count
			// here.
			Utils.BeginObjectRegister(type, L, translator, 0, 23, 19, 16);
			
			// Strings are the names Lua code calls with colon syntax, for example
			// ctrl:UpdateTimeSystem(); renaming one breaks Lua callers even though the C# side
			// still compiles.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "UpdateTimeSystem", _m_UpdateTimeSystem);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "UpdateCalendar", _m_UpdateCalendar);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetDayOfWeek", _m_GetDayOfWeek);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetDayOfWeekString", _m_GetDayOfWeekString);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetTimeline", _m_SetTimeline);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetTimelineTransitionTime", _m_SetTimelineTransitionTime);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetTimelineSourceTransitionTime", _m_SetTimelineSourceTransitionTime);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetTimelineDestinationTransitionTime", _m_SetTimelineDestinationTransitionTime);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "StartTimelineTransition", _m_StartTimelineTransition);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetNewDate", _m_SetNewDate);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetNewDay", _m_SetNewDay);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "IncreaseDay", _m_IncreaseDay);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "DecreaseDay", _m_DecreaseDay);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetNewMonth", _m_SetNewMonth);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "IncreaseMonth", _m_IncreaseMonth);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "DecreaseMonth", _m_DecreaseMonth);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "SetNewYear", _m_SetNewYear);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "IncreaseYear", _m_IncreaseYear);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "DecreaseYear", _m_DecreaseYear);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetDateString", _m_GetDateString);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetCelestialRotation", _m_GetCelestialRotation);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetSunRealisticRotation", _m_GetSunRealisticRotation);
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetMoonRealisticRotation", _m_GetMoonRealisticRotation);
			
			
			// Getters run when Lua reads a field such as ctrl.hour. The WeekList, MonthList and
			// DayList getters have no matching setter below, so those three can be read from Lua
			// but not assigned through this wrapper.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "timeSystem", _g_get_timeSystem);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "timeDirection", _g_get_timeDirection);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "repeatMode", _g_get_repeatMode);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "timeline", _g_get_timeline);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "hour", _g_get_hour);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "minute", _g_get_minute);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "day", _g_get_day);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "month", _g_get_month);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "year", _g_get_year);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "selectedCalendarDay", _g_get_selectedCalendarDay);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "latitude", _g_get_latitude);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "longitude", _g_get_longitude);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "utc", _g_get_utc);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "dayLength", _g_get_dayLength);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "isTimeEvaluatedByCurve", _g_get_isTimeEvaluatedByCurve);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "dayLengthCurve", _g_get_dayLengthCurve);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "WeekList", _g_get_WeekList);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "MonthList", _g_get_MonthList);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "DayList", _g_get_DayList);
            
			// Setters run when Lua assigns a field such as ctrl.hour = 6; each one reads the new
			// value from stack slot 2.
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "timeSystem", _s_set_timeSystem);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "timeDirection", _s_set_timeDirection);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "repeatMode", _s_set_repeatMode);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "timeline", _s_set_timeline);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "hour", _s_set_hour);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "minute", _s_set_minute);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "day", _s_set_day);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "month", _s_set_month);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "year", _s_set_year);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "selectedCalendarDay", _s_set_selectedCalendarDay);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "latitude", _s_set_latitude);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "longitude", _s_set_longitude);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "utc", _s_set_utc);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "dayLength", _s_set_dayLength);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "isTimeEvaluatedByCurve", _s_set_isTimeEvaluatedByCurve);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "dayLengthCurve", _s_set_dayLengthCurve);
            
			// All optional extra hooks are null, so only the functions registered above are added
			// to the instance side.
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

		    // Registers __CreateInstance as the way Lua builds a new AzureTimeController; no
		    // static methods, fields or properties are bound on the class side.
		    Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
            
			
			
			
			// Closes the class table; it must follow BeginClassRegister or the class side is left
			// unfinished.
			Utils.EndClassRegister(type, L, translator);
        }
        
        
        /// <summary>
        /// Builds a new AzureTimeController with the parameterless constructor and pushes it onto
        /// the Lua stack, returning 1 as the result count.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Only a stack of exactly one value matches; with any other count nothing is built
                // and control falls through to the invalid-arguments error.
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    UnityEngine.AzureSky.AzureTimeController gen_ret = new UnityEngine.AzureSky.AzureTimeController();
					translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                // An exception thrown by the constructor is turned into a Lua error that carries
                // its full text, so it does not cross into native Lua code.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached only when the argument count did not match; luaL_error raises a Lua error,
            // and the return only satisfies the int signature.
            return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.AzureSky.AzureTimeController constructor!");
            
        }
        
        /// <summary>
        /// Calls UpdateTimeSystem on the instance in slot 1; any extra Lua arguments are ignored
        /// because the stack size is never checked.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_UpdateTimeSystem(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                // Slot 1 is the instance from colon syntax. If it holds another type the cast
                // throws InvalidCastException, and if it yields null the call below throws
                // NullReferenceException; the catch turns either one into a Lua error.
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.UpdateTimeSystem(  );
                    
                    
                    
                    // Zero tells Lua the call returns no values.
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Calls UpdateCalendar on the instance with no arguments and returns nothing to Lua; extra
        /// arguments are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_UpdateCalendar(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.UpdateCalendar(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Bridges both GetDayOfWeek overloads: the no-argument form and the form taking day, month
        /// and year, each returning an integer to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetDayOfWeek(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
			    // The count includes the instance in slot 1, so a call with no real arguments
			    // gives 1 and a call with three gives 4.
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                // ctrl:GetDayOfWeek() leaves only the instance on the stack, so this form works
                // from the instance's own date.
                if(gen_param_count == 1) 
                {
                    
                    int gen_ret = gen_to_be_invoked.GetDayOfWeek(  );
                    LuaAPI.xlua_pushinteger(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                // All three arguments must have Lua type number; a numeric string such as "5"
                // fails this test. For example ctrl:GetDayOfWeek(15, 3) gives a count of 3,
                // matches neither branch, and ends in the invalid-arguments error.
                if(gen_param_count == 4&& (LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)&& (LuaAPI.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)&& (LuaAPI.lua_type(L, 4) == LuaTypes.LUA_TNUMBER)) 
                {
                    // Arguments are read in day, month, year order from slots 2, 3 and 4, the same
                    // order as the C# parameters.
                    int _day = LuaAPI.xlua_tointeger(L, 2);
                    int _month = LuaAPI.xlua_tointeger(L, 3);
                    int _year = LuaAPI.xlua_tointeger(L, 4);
                    
                    int gen_ret = gen_to_be_invoked.GetDayOfWeek( _day, _month, _year );
                    LuaAPI.xlua_pushinteger(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached when neither the count nor the argument types matched a known overload.
            return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.AzureSky.AzureTimeController.GetDayOfWeek!");
        }
        
        /// <summary>
        /// Same dispatch as GetDayOfWeek, with count 1 or count 4 with three numbers, but the
        /// result goes back to Lua as a string.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetDayOfWeekString(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                if(gen_param_count == 1) 
                {
                    
                    string gen_ret = gen_to_be_invoked.GetDayOfWeekString(  );
                    // The C# string is pushed as a Lua string for the caller.
                    LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                // Each of slots 2 to 4 must be a Lua number; any other count or type falls through
                // to the error at the end.
                if(gen_param_count == 4&& (LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)&& (LuaAPI.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)&& (LuaAPI.lua_type(L, 4) == LuaTypes.LUA_TNUMBER)) 
                {
                    int _day = LuaAPI.xlua_tointeger(L, 2);
                    int _month = LuaAPI.xlua_tointeger(L, 3);
                    int _year = LuaAPI.xlua_tointeger(L, 4);
                    
                    string gen_ret = gen_to_be_invoked.GetDayOfWeekString( _day, _month, _year );
                    LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.AzureSky.AzureTimeController.GetDayOfWeekString!");
        }
        
        /// <summary>
        /// Bridges the two SetTimeline overloads, one taking a number and one taking a UI Slider;
        /// both need exactly one argument after the instance.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetTimeline(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                // The number test comes first, so a numeric value always reaches the float
                // overload and never the Slider check.
                if(gen_param_count == 2&& (LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)) 
                {
                    // Lua numbers are doubles and are narrowed to float, so very precise values
                    // lose digits beyond about seven significant figures.
                    float _value = (float)LuaAPI.lua_tonumber(L, 2);
                    
                    gen_to_be_invoked.SetTimeline( _value );
                    
                    
                    
                    return 0;
                }
                // Assignable checks that slot 2 holds an object the translator can hand over as a
                // Slider; a table or string fails and leads to the error.
                if(gen_param_count == 2&& translator.Assignable<UnityEngine.UI.Slider>(L, 2)) 
                {
                    // GetObject converts the slot-2 value into the Slider passed to the C#
                    // overload.
                    UnityEngine.UI.Slider _slider = (UnityEngine.UI.Slider)translator.GetObject(L, 2, typeof(UnityEngine.UI.Slider));
                    
                    gen_to_be_invoked.SetTimeline( _slider );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached for counts other than 2, or a second argument that is neither a number nor a
            // Slider.
            return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.AzureSky.AzureTimeController.SetTimeline!");
        }
        
        /// <summary>
        /// Forwards one float to SetTimelineTransitionTime. With a single overload there is no
        /// count or type check: standard lua_tonumber converts numeric strings and gives 0 for
        /// anything it cannot convert, so a missing argument passes 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetTimelineTransitionTime(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                // Read without validation, so a bad slot-2 value reaches the C# method as 0 rather
                // than raising an argument error.
                float _value = (float)LuaAPI.lua_tonumber(L, 2);
                
                gen_to_be_invoked.SetTimelineTransitionTime( _value );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Forwards one float from slot 2 to SetTimelineSourceTransitionTime, with the same
        /// unchecked reading as SetTimelineTransitionTime.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetTimelineSourceTransitionTime(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                float _value = (float)LuaAPI.lua_tonumber(L, 2);
                
                gen_to_be_invoked.SetTimelineSourceTransitionTime( _value );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Forwards one float from slot 2 to SetTimelineDestinationTransitionTime; a missing or
        /// non-numeric argument reaches it as 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetTimelineDestinationTransitionTime(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                float _value = (float)LuaAPI.lua_tonumber(L, 2);
                
                gen_to_be_invoked.SetTimelineDestinationTransitionTime( _value );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Bridges four StartTimelineTransition overloads, told apart only by argument count, since
        /// every argument is a number.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_StartTimelineTransition(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                // No arguments: the C# method runs with no parameters.
                if(gen_param_count == 1) 
                {
                    
                    gen_to_be_invoked.StartTimelineTransition(  );
                    
                    
                    
                    return 0;
                }
                // One number is taken as the timeline transition time.
                if(gen_param_count == 2&& (LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)) 
                {
                    float _timelineTransitionTime = (float)LuaAPI.lua_tonumber(L, 2);
                    
                    gen_to_be_invoked.StartTimelineTransition( _timelineTransitionTime );
                    
                    
                    
                    return 0;
                }
                // Two numbers are taken as source and destination times, not as a timeline time;
                // for example ctrl:StartTimelineTransition(2, 5) gives a count of 3, so source is
                // 2 and destination is 5.
                if(gen_param_count == 3&& (LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)&& (LuaAPI.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)) 
                {
                    float _sourceTransitionTime = (float)LuaAPI.lua_tonumber(L, 2);
                    float _destinationTransitionTime = (float)LuaAPI.lua_tonumber(L, 3);
                    
                    gen_to_be_invoked.StartTimelineTransition( _sourceTransitionTime, _destinationTransitionTime );
                    
                    
                    
                    return 0;
                }
                // Three numbers go to the fullest overload in timeline, source, destination order
                // from slots 2, 3 and 4.
                if(gen_param_count == 4&& (LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)&& (LuaAPI.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)&& (LuaAPI.lua_type(L, 4) == LuaTypes.LUA_TNUMBER)) 
                {
                    float _timelineTransitionTime = (float)LuaAPI.lua_tonumber(L, 2);
                    float _sourceTransitionTime = (float)LuaAPI.lua_tonumber(L, 3);
                    float _destinationTransitionTime = (float)LuaAPI.lua_tonumber(L, 4);
                    
                    gen_to_be_invoked.StartTimelineTransition( _timelineTransitionTime, _sourceTransitionTime, _destinationTransitionTime );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.AzureSky.AzureTimeController.StartTimelineTransition!");
        }
        
        /// <summary>
        /// Forwards day, month and year from slots 2, 3 and 4 to SetNewDate in that order; none is
        /// type-checked, so the argument order in Lua must match exactly.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetNewDate(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                // xlua_tointeger reads slot 2 with no prior type test, unlike the overloaded
                // wrappers above.
                int _day = LuaAPI.xlua_tointeger(L, 2);
                int _month = LuaAPI.xlua_tointeger(L, 3);
                int _year = LuaAPI.xlua_tointeger(L, 4);
                
                gen_to_be_invoked.SetNewDate( _day, _month, _year );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Forwards one integer from slot 2 to SetNewDay without checking its type or the argument
        /// count.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetNewDay(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                // The value is read as an integer, so a fractional Lua number is not passed
                // through as it is.
                int _day = LuaAPI.xlua_tointeger(L, 2);
                
                gen_to_be_invoked.SetNewDay( _day );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Calls IncreaseDay with no arguments; any extra Lua arguments are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_IncreaseDay(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.IncreaseDay(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Calls DecreaseDay with no arguments and returns nothing to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_DecreaseDay(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.DecreaseDay(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Forwards one integer from slot 2 to SetNewMonth; no count or type check is made.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetNewMonth(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                // Only slot 2 is read, so further arguments are silently ignored.
                int _month = LuaAPI.xlua_tointeger(L, 2);
                
                gen_to_be_invoked.SetNewMonth( _month );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Calls IncreaseMonth with no arguments and returns nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_IncreaseMonth(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.IncreaseMonth(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Calls DecreaseMonth with no arguments and returns nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_DecreaseMonth(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.DecreaseMonth(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Forwards one integer from slot 2 to SetNewYear without validation.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_SetNewYear(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                // Read as an integer with no prior type test on slot 2.
                int _year = LuaAPI.xlua_tointeger(L, 2);
                
                gen_to_be_invoked.SetNewYear( _year );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Calls IncreaseYear with no arguments; extra arguments are ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_IncreaseYear(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.IncreaseYear(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Calls DecreaseYear with no arguments and returns nothing to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_DecreaseYear(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.DecreaseYear(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Bridges the two GetDateString overloads: no argument, or one format argument; both push
        /// a string result.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetDateString(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                if(gen_param_count == 1) 
                {
                    
                    string gen_ret = gen_to_be_invoked.GetDateString(  );
                    LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                // Either a string or nil is accepted as the format, so ctrl:GetDateString(nil)
                // takes this branch rather than the no-argument one.
                if(gen_param_count == 2&& (LuaAPI.lua_isnil(L, 2) || LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TSTRING)) 
                {
                    // For a nil slot this passes whatever lua_tostring yields for nil on to the C#
                    // overload.
                    string _format = LuaAPI.lua_tostring(L, 2);
                    
                    string gen_ret = gen_to_be_invoked.GetDateString( _format );
                    LuaAPI.lua_pushstring(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached for more than one argument after the instance, or a format that is neither
            // string nor nil, for example a number.
            return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.AzureSky.AzureTimeController.GetDateString!");
        }
        
        /// <summary>
        /// Returns the instance's celestial rotation to Lua as a Quaternion value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetCelestialRotation(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    UnityEngine.Quaternion gen_ret = gen_to_be_invoked.GetCelestialRotation(  );
                    // A translator routine specific to Quaternion pushes the result, rather than
                    // the general Push used for other objects.
                    translator.PushUnityEngineQuaternion(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Returns the sun rotation as a Vector3 through the translator's Vector3 push routine.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetSunRealisticRotation(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    UnityEngine.Vector3 gen_ret = gen_to_be_invoked.GetSunRealisticRotation(  );
                    // Vector3 results use the translator's dedicated Vector3 push.
                    translator.PushUnityEngineVector3(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Returns the moon rotation as a Vector3 to Lua, in the same way as
        /// GetSunRealisticRotation.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_GetMoonRealisticRotation(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    UnityEngine.Vector3 gen_ret = gen_to_be_invoked.GetMoonRealisticRotation(  );
                    translator.PushUnityEngineVector3(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        
        
        
        
        
        
        
        
        /// <summary>
        /// Each getter reads one member of the instance in slot 1 and pushes it. Enum and object
        /// members go through translator.Push; numeric and boolean members use the matching LuaAPI
        /// push.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_timeSystem(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                    // timeSystem is pushed through the translator because it is not a plain Lua
                    // number, string or boolean.
                    translator.Push(L, gen_to_be_invoked.timeSystem);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Returning 1 outside the try reports the single value pushed; the error path has
            // already left through luaL_error.
            return 1;
        }
        
        /// <summary>
        /// Pushes the timeDirection member through the general translator push, as with timeSystem.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_timeDirection(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.timeDirection);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Pushes repeatMode through the translator; its setter below reads it back with
        /// translator.Get.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_repeatMode(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.repeatMode);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// timeline is pushed as a Lua number, so Lua sees a double built from the float value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_timeline(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.timeline);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// hour is pushed as a Lua integer; minute, day, month, year and selectedCalendarDay below
        /// use the same integer push.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_hour(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.hour);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_minute(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.minute);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_day(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.day);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_month(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.month);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_year(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.year);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_selectedCalendarDay(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.xlua_pushinteger(L, gen_to_be_invoked.selectedCalendarDay);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// latitude is pushed as a Lua number; longitude, utc and dayLength below use the same
        /// path.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_latitude(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.latitude);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_longitude(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.longitude);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_utc(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.utc);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_dayLength(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.dayLength);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Pushed as a real Lua boolean, so Lua code can test it directly.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_isTimeEvaluatedByCurve(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.isTimeEvaluatedByCurve);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// The AnimationCurve member goes through the general translator push, as an object value.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_dayLengthCurve(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.dayLengthCurve);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// WeekList is pushed through the general translator push; no setter is registered for it,
        /// so Lua can only read it.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_WeekList(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.WeekList);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Pushes MonthList through the translator; like WeekList, it is read-only from Lua here.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_MonthList(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.MonthList);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Pushes DayList through the translator; no setter exists for it in this wrapper.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_DayList(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                    translator.Push(L, gen_to_be_invoked.DayList);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        /// <summary>
        /// Each setter reads the new value from slot 2 and assigns it to the instance in slot 1,
        /// returning 0 because nothing is pushed back.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_timeSystem(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                // translator.Get turns the Lua value in slot 2 into the enum through its out
                // parameter; a value it cannot convert surfaces through the catch as a Lua error.
                UnityEngine.AzureSky.AzureTimeSystem gen_value;translator.Get(L, 2, out gen_value);
				gen_to_be_invoked.timeSystem = gen_value;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Zero results: a Lua assignment expects no return values.
            return 0;
        }
        
        /// <summary>
        /// Sets timeDirection from slot 2 through the translator's enum conversion, as with
        /// timeSystem.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_timeDirection(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                UnityEngine.AzureSky.AzureTimeDirection gen_value;translator.Get(L, 2, out gen_value);
				gen_to_be_invoked.timeDirection = gen_value;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Sets repeatMode from slot 2 through the translator's out-parameter conversion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_repeatMode(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                UnityEngine.AzureSky.AzureTimeRepeatMode gen_value;translator.Get(L, 2, out gen_value);
				gen_to_be_invoked.repeatMode = gen_value;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns timeline from slot 2 as a float. Nothing checks the type, so a value that
        /// lua_tonumber cannot convert sets timeline to 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_timeline(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                // The double from Lua is narrowed to float on assignment.
                gen_to_be_invoked.timeline = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns hour from slot 2 as an integer, with no range check in this wrapper.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_hour(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                // The value goes to the member directly, so any range rule lives only in the
                // member itself, if it has one.
                gen_to_be_invoked.hour = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns minute from slot 2 as an integer read with xlua_tointeger.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_minute(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.minute = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns day directly as an integer, unlike SetNewDay, which goes through a method of the
        /// instance.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_day(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.day = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns month directly from slot 2, not through SetNewMonth.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_month(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.month = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns year directly from slot 2, not through SetNewYear.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_year(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.year = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns selectedCalendarDay from slot 2 as an integer.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_selectedCalendarDay(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.selectedCalendarDay = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns latitude as a float. For example 12.3456789 from Lua is stored as the nearest
        /// float, which keeps only about seven significant digits.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_latitude(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.latitude = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns longitude from slot 2 with the same double-to-float narrowing as latitude.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_longitude(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.longitude = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns utc from slot 2 as a float.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_utc(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.utc = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns dayLength from slot 2 as a float; a value lua_tonumber cannot convert stores 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_dayLength(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.dayLength = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Uses Lua truthiness: only nil and false give false, so ctrl.isTimeEvaluatedByCurve = 0
        /// stores true.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_isTimeEvaluatedByCurve(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.isTimeEvaluatedByCurve = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns dayLengthCurve from the object in slot 2, converted by GetObject and cast to
        /// AnimationCurve. A value of another type makes the cast throw, and the catch turns that
        /// into a Lua error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_dayLengthCurve(RealStatePtr L)
        {
		    try {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.AzureSky.AzureTimeController gen_to_be_invoked = (UnityEngine.AzureSky.AzureTimeController)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.dayLengthCurve = (UnityEngine.AnimationCurve)translator.GetObject(L, 2, typeof(UnityEngine.AnimationCurve));
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
