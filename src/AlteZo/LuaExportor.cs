/*
 * Declares an empty internal class with no members.
 */
using UnityEngine;
using UnityEngine.AI;
using XLua;
using XLua.LuaDLL;
using Object = System.Object;

namespace AlteZo
{
    internal class LuaExportor
    {
        
    }
}
