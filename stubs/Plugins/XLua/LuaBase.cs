// Stand-in for XLua.LuaBase, LuaTable and LuaFunction (XLua plug-in), written from this project's callers.
using System;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    /// <summary>A C# handle on a Lua value, held as a reference in the Lua registry.</summary>
    public abstract class LuaBase : IDisposable
    {
        protected bool disposed;
        protected internal readonly int luaReference;
        protected internal readonly LuaEnv luaEnv;

        protected LuaBase(int reference, LuaEnv luaenv)
        {
            luaReference = reference;
            luaEnv = luaenv;
        }

        ~LuaBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposeManagedResources)
        {
            if (disposed)
                return;
            // XLua skips the release when luaReference is 0, but this stub passes every reference
            // to ReleaseRef, zero included.
            luaEnv.ReleaseRef(luaReference, !disposeManagedResources);
            disposed = true;
        }

        /// <summary>Views the value as T: an interface with a generated bridge (tables) or a delegate (functions).</summary>
        public T Cast<T>()
        {
            IntPtr L = luaEnv.L;
            LuaAPI.lua_getref(L, luaReference);
            object v = luaEnv.translator.GetObject(L, -1, typeof(T));
            LuaAPI.lua_pop(L, 1);
            return (T)v;
        }
    }

    public class LuaTable : LuaBase
    {
        public LuaTable(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        /// <summary>Reads key; a dotted key ("A.B") walks the nested tables.</summary>
        public T Get<T>(string key)
        {
            IntPtr L = luaEnv.L;
            int oldTop = LuaAPI.lua_gettop(L);
            LuaAPI.lua_getref(L, luaReference);
            // Unlike XLua, whose Get takes the whole string as one key and leaves dotted paths to
            // GetInPath, this stub splits the key on dots and walks nested tables, so here a key
            // that itself contains a dot cannot be read as one key.
            foreach (string part in key.Split('.'))
            {
                if (LuaAPI.lua_type(L, -1) != LuaTypes.LUA_TTABLE && LuaAPI.lua_type(L, -1) != LuaTypes.LUA_TUSERDATA)
                {
                    LuaAPI.lua_settop(L, oldTop);
                    return default(T);
                }
                LuaAPI.lua_pushstring(L, part);
                if (LuaAPI.xlua_pgettable(L, -2) != 0)
                    luaEnv.ThrowExceptionFromError(oldTop);
                LuaAPI.lua_remove(L, -2);
            }
            object v = luaEnv.translator.GetObject(L, -1, typeof(T));
            LuaAPI.lua_settop(L, oldTop);
            return v == null ? default(T) : (T)v;
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            IntPtr L = luaEnv.L;
            int oldTop = LuaAPI.lua_gettop(L);
            LuaAPI.lua_getref(L, luaReference);
            luaEnv.translator.Push(L, key);
            luaEnv.translator.Push(L, value);
            if (LuaAPI.xlua_psettable(L, -3) != 0)
                luaEnv.ThrowExceptionFromError(oldTop);
            LuaAPI.lua_settop(L, oldTop);
        }

        public override string ToString()
        {
            return "table :" + luaReference;
        }
    }

    public class LuaFunction : LuaBase
    {
        public LuaFunction(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        public object[] Call(params object[] args)
        {
            return Call(args, null);
        }

        /// <summary>Calls the function; with returnType set, gives only the first result converted to it.</summary>
        internal object[] Call(object[] args, Type returnType)
        {
            IntPtr L = luaEnv.L;
            ObjectTranslator translator = luaEnv.translator;
            int oldTop = LuaAPI.lua_gettop(L);
            int errFunc = LuaAPI.load_error_func(L, luaEnv.errorFuncRef);
            LuaAPI.lua_getref(L, luaReference);
            foreach (object arg in args ?? new object[0])
                translator.PushAny(L, arg);
            if (LuaAPI.lua_pcall(L, args == null ? 0 : args.Length, LuaAPI.LUA_MULTRET, errFunc) != 0)
                luaEnv.ThrowExceptionFromError(oldTop);
            var ret = new object[returnType == null ? LuaAPI.lua_gettop(L) - errFunc : 1];
            for (int i = 0; i < ret.Length; i++)
                ret[i] = translator.GetObject(L, errFunc + 1 + i, returnType ?? typeof(object)) ?? (returnType != null && returnType.IsValueType ? Activator.CreateInstance(returnType) : null);
            LuaAPI.lua_settop(L, oldTop);
            return ret;
        }

        public override string ToString()
        {
            return "function :" + luaReference;
        }
    }
}
