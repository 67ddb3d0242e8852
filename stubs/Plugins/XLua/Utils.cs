// Stand-in for XLua.Utils (XLua plug-in), written from the generated wraps in src/XLua/CSObjectWrap that call it.
using System;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    /// <summary>Builds the Lua side of a type. Object register leaves meta, methods, getters, setters on the
    /// stack (-4..-1); class register leaves class table, class meta, static getters, static setters.</summary>
    public static class Utils
    {
        public const int OBJ_META_IDX = -4;
        public const int METHOD_IDX = -3;
        public const int GETTER_IDX = -2;
        public const int SETTER_IDX = -1;
        public const int CLS_IDX = -4;

        /// <summary>
        /// The type and type_id arguments are not read here, so each call builds a fresh metatable;
        /// xLua instead reuses the metatable registered under the type's full name, or fetches it
        /// from the registry by type_id when no type is given.
        /// </summary>
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1)
        {
            LuaAPI.lua_createtable(L, 0, meta_count + 5);
            LuaAPI.xlua_markcsmeta(L, -1);
            LuaAPI.lua_createtable(L, 0, method_count);
            LuaAPI.lua_createtable(L, 0, getter_count);
            LuaAPI.lua_createtable(L, 0, setter_count);
        }

        /// <summary>Finishes the object metatable: wrap members first, then reflection; null arguments are defaults.</summary>
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer, lua_CSFunction csNewIndexer, Type base_type, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer)
        {
            // This stub ignores base_type, arrayIndexer and arrayNewIndexer, so lookups fall back
            // only to the given or reflection indexers; xLua passes them into its indexer so that
            // inherited members and array elements resolve too.
            int meta = LuaAPI.lua_absindex(L, OBJ_META_IDX);
            LuaAPI.lua_pushstring(L, "__index");
            LuaAPI.lua_pushvalue(L, meta + 1);
            LuaAPI.lua_pushvalue(L, meta + 2);
            LuaAPI.lua_pushstdcallcfunction(L, csIndexer ?? ObjectTranslator.ReflectionIndex);
            LuaAPI.xlua_gen_indexer(L);
            LuaAPI.lua_rawset(L, meta);
            LuaAPI.lua_pushstring(L, "__newindex");
            LuaAPI.lua_pushvalue(L, meta + 3);
            LuaAPI.lua_pushstdcallcfunction(L, csNewIndexer ?? ObjectTranslator.ReflectionNewIndex);
            LuaAPI.xlua_gen_newindexer(L);
            LuaAPI.lua_rawset(L, meta);
            SetMetaFunction(L, meta, "__gc", ObjectTranslator.Collect);
            SetMetaFunction(L, meta, "__tostring", ObjectTranslator.ToStr);
            SetMetaFunction(L, meta, "__eq", ObjectTranslator.Equal);
            LuaAPI.lua_pushvalue(L, meta);
            translator.SetMetaRef(type, LuaAPI.luaL_ref(L, LuaAPI.LUA_REGISTRYINDEX));
            LuaAPI.lua_settop(L, meta - 1);
        }

        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count)
        {
            LuaAPI.lua_createtable(L, 0, class_field_count + 1);
            LuaAPI.lua_createtable(L, 0, 3);
            if (creator != null)
                SetMetaFunction(L, LuaAPI.lua_gettop(L), "__call", creator);
            LuaAPI.lua_createtable(L, 0, static_getter_count);
            LuaAPI.lua_createtable(L, 0, static_setter_count);
        }

        /// <summary>Finishes the class table (static members from the wrap, then reflection) and records it for CS.</summary>
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            int cls = LuaAPI.lua_absindex(L, CLS_IDX);
            LuaAPI.lua_pushstring(L, "UnderlyingSystemType");
            translator.Push(L, type);
            LuaAPI.lua_rawset(L, cls);
            LuaAPI.lua_pushstring(L, "__index");
            LuaAPI.lua_pushnil(L);
            LuaAPI.lua_pushvalue(L, cls + 2);
            LuaAPI.lua_pushstdcallcfunction(L, ObjectTranslator.ReflectionIndex);
            LuaAPI.xlua_gen_indexer(L);
            LuaAPI.lua_rawset(L, cls + 1);
            LuaAPI.lua_pushstring(L, "__newindex");
            LuaAPI.lua_pushvalue(L, cls + 3);
            LuaAPI.lua_pushstdcallcfunction(L, ObjectTranslator.ReflectionNewIndex);
            LuaAPI.xlua_gen_newindexer(L);
            LuaAPI.lua_rawset(L, cls + 1);
            LuaAPI.lua_pushvalue(L, cls + 1);
            LuaAPI.lua_setmetatable(L, cls);
            LuaAPI.lua_pushvalue(L, cls);
            translator.SetClassRef(type, LuaAPI.luaL_ref(L, LuaAPI.LUA_REGISTRYINDEX));
            LuaAPI.lua_settop(L, cls - 1);
        }

        static void SetMetaFunction(IntPtr L, int table, string name, lua_CSFunction f)
        {
            LuaAPI.lua_pushstring(L, name);
            LuaAPI.lua_pushstdcallcfunction(L, f);
            LuaAPI.lua_rawset(L, table);
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, lua_CSFunction func)
        {
            idx = LuaAPI.lua_absindex(L, idx);
            LuaAPI.lua_pushstring(L, name);
            LuaAPI.lua_pushstdcallcfunction(L, func);
            LuaAPI.lua_rawset(L, idx);
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj)
        {
            idx = LuaAPI.lua_absindex(L, idx);
            LuaAPI.lua_pushstring(L, name);
            translator.PushAny(L, obj);
            LuaAPI.lua_rawset(L, idx);
        }
    }
}
