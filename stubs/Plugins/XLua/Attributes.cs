// Stand-in for the XLua plug-in's attributes, LuaTypes and LuaException, written from this project's callers.
using System;

namespace XLua
{
    /// <summary>Marks a type for generated Lua bindings; the bindings themselves live in XLua.CSObjectWrap.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; private set; }

        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            Flag = flag;
        }
    }

    /// <summary>Marks types and methods that Lua scripts may patch.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public class HotfixAttribute : Attribute
    {
    }

    /// <summary>Marks a static method that native code calls back.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public Type Type { get; private set; }

        public MonoPInvokeCallbackAttribute(Type type)
        {
            Type = type;
        }
    }

    /// <summary>Lua 5.3 value types, as lua_type reports them.</summary>
    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8
    }

    /// <summary>A Lua error surfaced to C#; the message carries the Lua traceback.</summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }
}
