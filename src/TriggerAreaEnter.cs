using System;
using UnityEngine;

/// <summary>
/// Tells Lua (luaOnTriggerEnter) when a collider enters this object's trigger.
/// </summary>
public class TriggerAreaEnter : MonoBehaviour
{
    public event Action<TriggerAreaEnter> luaOnTriggerEnter;

    void OnTriggerEnter(Collider other)
    {
        luaOnTriggerEnter?.Invoke(this);
    }
}
