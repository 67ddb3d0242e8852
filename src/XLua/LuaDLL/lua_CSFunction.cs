/*
 * Delegate signature with one IntPtr argument, L, and an int result.
 */
using System;

namespace XLua.LuaDLL
{
	public delegate int lua_CSFunction(IntPtr L);
}
