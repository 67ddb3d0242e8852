/*
 * Gives click and other input listeners a shared owner GameObject and calls named functions on a
 * Lua table. Dispose drops the GameObject reference. The _callLuaMethod overloads look the
 * function up by name on each call and pass the table itself as the first argument, like a Lua
 * method call.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XLua;
using Random = UnityEngine.Random;

public class InputEventListenerContext : IInputEventListenerContext
{
    protected GameObject m_gameobject;
    public InputEventListenerContext(GameObject gameobject)
    {
        m_gameobject = gameobject;
    }
    public virtual void Dispose()
    {
        m_gameobject = null;
    }
    protected virtual void AddListener(bool first = false)
    {
    }
    public virtual void RemoveListener()
    {
    }
    protected void _callLuaMethod<T, T1>(LuaTable luaTable, string method, T t, T1 custom)
    {
        // A null table or a missing function is skipped quietly, so the Unity event that triggered
        // the call does not fail.
        if (luaTable == null)
        {
            return;
        }
        var func = luaTable.Get<Action<LuaTable, T, T1>>(method);
        func?.Invoke(luaTable, t, custom);
    }
    protected UIEventTriggerListener.DelegateGameObject CreateVoidEventHandler(LuaTable target, string method_name, BeforeClickHook beforeclickHook)
    {
        return null;
    }
    protected void _callLuaMethod<T>(LuaTable luaTable, string method, T t)
    {
        if (luaTable == null)
        {
            return;
        }
        var func = luaTable.Get<Action<LuaTable, T>>(method);
        func?.Invoke(luaTable, t);
    }
}
