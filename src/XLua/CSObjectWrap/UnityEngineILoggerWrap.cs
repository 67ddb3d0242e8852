/*
 * Exposes UnityEngine.ILogger objects to Lua through xLua. __Register puts six instance methods
 * and getter/setter pairs for three properties into the object metatable, and sets up a class
 * table whose constructor always raises a Lua error. Each callback finds the ObjectTranslator for
 * the Lua state, reads the receiver from stack slot 1, converts the remaining slots, calls the
 * interface member and returns how many values it pushed. Overloaded members choose a C# overload
 * by argument count and by type checks tried in a fixed order. Any C# exception is turned into a
 * Lua error that carries the exception text.
 */
namespace XLua.CSObjectWrap
{
    using System;
    using XLua;

    public class UnityEngineILoggerWrap
    {
        /// <summary>
        /// Called once per Lua state to install the bindings; every callback below depends on the
        /// translator this state maps to.
        /// </summary>
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Type type = typeof(UnityEngine.ILogger);
            // The last three counts equal the six method, three getter and three setter
            // registrations that follow, so adding or removing a registration means updating them
            // too.
            Utils.BeginObjectRegister(type, L, translator, 0, 6, 3, 3);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "IsLogTypeAllowed", _m_IsLogTypeAllowed);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "Log", _m_Log);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LogWarning", _m_LogWarning);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LogError", _m_LogError);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LogFormat", _m_LogFormat);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LogException", _m_LogException);
            // Getters and setters share property names but go into separate tables, so reading and
            // assigning logHandler from Lua reach different callbacks.
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "logHandler", _g_get_logHandler);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "logEnabled", _g_get_logEnabled);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "filterLogType", _g_get_filterLogType);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "logHandler", _s_set_logHandler);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "logEnabled", _s_set_logEnabled);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "filterLogType", _s_set_filterLogType);
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
            // __CreateInstance is given as the creator, so calling the class table from Lua ends
            // in the constructor error below.
            Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
            Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            // The wrapped type is an interface, so Lua cannot construct one; instances only arrive
            // from C# code that passes an existing logger to Lua.
            return XLua.LuaDLL.Lua.luaL_error(L, "UnityEngine.ILogger does not have a constructor!");
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_Log(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Slot 1 is the receiver of a colon call such as logger:Log(msg); if it is not an
                // ILogger the cast throws, and the catch below reports it as a Lua error.
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                // The count includes the receiver, so logger:Log(msg) gives 2 and logger:Log(type,
                // tag, msg, ctx) gives 5.
                int paramCount = XLua.LuaDLL.Lua.lua_gettop(L);
                // Branches are tried top to bottom and the first whose count and type checks pass
                // is the only overload called; reordering them changes which overload ambiguous
                // calls reach.
                if ((paramCount == 2) && translator.Assignable<object>(L, 2))
                {
                    object message = translator.GetObject(L, 2, typeof(object));
                    iLogger.Log(message);
                    return 0;
                }
                // With three arguments the LogType overload is tried first, so logger:Log(x, msg)
                // reaches the tag overload only if slot 2 fails the LogType check.
                if (((paramCount == 3) && translator.Assignable<UnityEngine.LogType>(L, 2)) && translator.Assignable<object>(L, 3))
                {
                    UnityEngine.LogType logType;
                    translator.Get<UnityEngine.LogType>(L, 2, out logType);
                    object message = translator.GetObject(L, 3, typeof(object));
                    iLogger.Log(logType, message);
                    return 0;
                }
                // A tag may be a Lua string or nil; lua_tostring on nil yields a null tag, which
                // is then passed on unchanged.
                if (((paramCount == 3) && (XLua.LuaDLL.Lua.lua_isnil(L, 2) || (XLua.LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) && translator.Assignable<object>(L, 3))
                {
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 2);
                    object message = translator.GetObject(L, 3, typeof(object));
                    iLogger.Log(tag, message);
                    return 0;
                }
                // Among four-argument calls the context overload with a LogType comes first; a
                // call whose fourth argument is not a UnityEngine.Object falls through to the two
                // tag overloads below.
                if ((((paramCount == 4) && translator.Assignable<UnityEngine.LogType>(L, 2)) && translator.Assignable<object>(L, 3)) && translator.Assignable<UnityEngine.Object>(L, 4))
                {
                    UnityEngine.LogType logType;
                    translator.Get<UnityEngine.LogType>(L, 2, out logType);
                    object message = translator.GetObject(L, 3, typeof(object));
                    UnityEngine.Object context = (UnityEngine.Object) translator.GetObject(L, 4, typeof(UnityEngine.Object));
                    iLogger.Log(logType, message, context);
                    return 0;
                }
                if (((paramCount == 4) && translator.Assignable<UnityEngine.LogType>(L, 2)) && ((XLua.LuaDLL.Lua.lua_isnil(L, 3) || (XLua.LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TSTRING)) && translator.Assignable<object>(L, 4)))
                {
                    UnityEngine.LogType logType = UnityEngine.LogType.Log;
                    translator.Get<UnityEngine.LogType>(L, 2, out logType);
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 3);
                    object message = translator.GetObject(L, 4, typeof(object));
                    iLogger.Log(logType, tag, message);
                    return 0;
                }
                // Reached for four arguments only when slot 2 was not taken as a LogType, with
                // slot 2 read as the tag and slot 4 as the context object.
                if ((((paramCount == 4) && (XLua.LuaDLL.Lua.lua_isnil(L, 2) || (XLua.LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) && translator.Assignable<object>(L, 3)) && translator.Assignable<UnityEngine.Object>(L, 4))
                {
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 2);
                    object message = translator.GetObject(L, 3, typeof(object));
                    UnityEngine.Object context = (UnityEngine.Object) translator.GetObject(L, 4, typeof(UnityEngine.Object));
                    iLogger.Log(tag, message, context);
                    return 0;
                }
                // The five-argument form is the only one that takes type, tag, message and context
                // together.
                if (((((paramCount == 5) && translator.Assignable<UnityEngine.LogType>(L, 2)) && (XLua.LuaDLL.Lua.lua_isnil(L, 3) || (XLua.LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TSTRING))) && translator.Assignable<object>(L, 4)) && translator.Assignable<UnityEngine.Object>(L, 5))
                {
                    UnityEngine.LogType logType;
                    translator.Get<UnityEngine.LogType>(L, 2, out logType);
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 3);
                    object message = translator.GetObject(L, 4, typeof(object));
                    UnityEngine.Object context = (UnityEngine.Object) translator.GetObject(L, 5, typeof(UnityEngine.Object));
                    iLogger.Log(logType, tag, message, context);
                    return 0;
                }
            }
            catch (Exception exception)
            {
                // Converts any managed exception, including a bad cast of the receiver or an
                // argument, into a Lua error so it does not cross back into native code.
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            // Reached only when no branch matched, for example a wrong argument count such as
            // logger:Log() with no message.
            return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UnityEngine.ILogger.Log!");
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_IsLogTypeAllowed(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                UnityEngine.LogType logType;
                // No count check here: slot 2 is always read as the LogType and any extra
                // arguments are ignored.
                translator.Get<UnityEngine.LogType>(L, 2, out logType);
                bool allowed = iLogger.IsLogTypeAllowed(logType);
                XLua.LuaDLL.Lua.lua_pushboolean(L, allowed);
                // Returns 1 because exactly one boolean was pushed for Lua to receive.
                return 1;
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_LogError(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                int paramCount = XLua.LuaDLL.Lua.lua_gettop(L);
                // Only the tag forms are bound for LogError, so logger:LogError(msg) with a single
                // argument has a count of 2, matches neither branch and raises the
                // invalid-arguments error.
                if (((paramCount == 3) && (XLua.LuaDLL.Lua.lua_isnil(L, 2) || (XLua.LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) && translator.Assignable<object>(L, 3))
                {
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 2);
                    object message = translator.GetObject(L, 3, typeof(object));
                    iLogger.LogError(tag, message);
                    return 0;
                }
                if ((((paramCount == 4) && (XLua.LuaDLL.Lua.lua_isnil(L, 2) || (XLua.LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) && translator.Assignable<object>(L, 3)) && translator.Assignable<UnityEngine.Object>(L, 4))
                {
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 2);
                    object message = translator.GetObject(L, 3, typeof(object));
                    UnityEngine.Object context = (UnityEngine.Object) translator.GetObject(L, 4, typeof(UnityEngine.Object));
                    iLogger.LogError(tag, message, context);
                    return 0;
                }
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            // Reached when the count is neither 3 nor 4 or a type check fails.
            return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UnityEngine.ILogger.LogError!");
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_LogException(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                // Slot 2 is converted and cast to Exception; a value that cannot be converted
                // makes the cast throw, which the catch reports as a Lua error.
                Exception exception = (Exception) translator.GetObject(L, 2, typeof(Exception));
                iLogger.LogException(exception);
                return 0;
            }
            catch (Exception e)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_LogFormat(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                UnityEngine.LogType logType;
                translator.Get<UnityEngine.LogType>(L, 2, out logType);
                // The format string comes from slot 3 as a Lua string.
                string messageFormat = XLua.LuaDLL.Lua.lua_tostring(L, 3);
                // Every argument from slot 4 onward is gathered into one array for the params
                // parameter, so logger:LogFormat(t, "{0} {1}", a, b) passes a and b as the array.
                object[] args = translator.GetParams<object>(L, 4);
                iLogger.LogFormat(logType, messageFormat, args);
                return 0;
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_LogWarning(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                int paramCount = XLua.LuaDLL.Lua.lua_gettop(L);
                // Mirrors LogError: only the tag forms with three or four arguments are accepted.
                if (((paramCount == 3) && (XLua.LuaDLL.Lua.lua_isnil(L, 2) || (XLua.LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) && translator.Assignable<object>(L, 3))
                {
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 2);
                    object message = translator.GetObject(L, 3, typeof(object));
                    iLogger.LogWarning(tag, message);
                    return 0;
                }
                if ((((paramCount == 4) && (XLua.LuaDLL.Lua.lua_isnil(L, 2) || (XLua.LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) && translator.Assignable<object>(L, 3)) && translator.Assignable<UnityEngine.Object>(L, 4))
                {
                    string tag = XLua.LuaDLL.Lua.lua_tostring(L, 2);
                    object message = translator.GetObject(L, 3, typeof(object));
                    UnityEngine.Object context = (UnityEngine.Object) translator.GetObject(L, 4, typeof(UnityEngine.Object));
                    iLogger.LogWarning(tag, message, context);
                    return 0;
                }
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            // Reached when no LogWarning form matched the arguments.
            return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UnityEngine.ILogger.LogWarning!");
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_filterLogType(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                UnityEngine.LogType logType;
                // Slot 2 is the assigned value when Lua writes logger.filterLogType = value.
                translator.Get<UnityEngine.LogType>(L, 2, out logType);
                iLogger.filterLogType = logType;
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            // A setter pushes nothing, hence 0 results.
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_logEnabled(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                // lua_toboolean follows Lua truthiness, so only nil and false turn logging off; a
                // number such as 0 counts as true.
                iLogger.logEnabled = XLua.LuaDLL.Lua.lua_toboolean(L, 2);
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_logHandler(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                // Slot 2 is converted to ILogHandler; a value that cannot be converted makes the
                // cast throw, and the catch turns that into a Lua error.
                UnityEngine.ILogHandler objectToSet = (UnityEngine.ILogHandler) translator.GetObject(L, 2, typeof(UnityEngine.ILogHandler));
                iLogger.logHandler = objectToSet;
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_filterLogType(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                // The enum value is pushed through the translator so Lua gets a LogType value
                // rather than a plain string.
                translator.Push(L, iLogger.filterLogType);
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            // Every getter returns 1 for the single value it pushed.
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_logEnabled(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                XLua.LuaDLL.Lua.lua_pushboolean(L, iLogger.logEnabled);
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return 1;
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _g_get_logHandler(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                UnityEngine.ILogger iLogger = (UnityEngine.ILogger) translator.FastGetCSObj(L, 1);
                // PushAny is used because the handler is only known as an interface.
                translator.PushAny(L, iLogger.logHandler);
            }
            catch (Exception exception)
            {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return 1;
        }
    }
}
