/*
 * Lua-exposed enum with two members, E1 (0) and E2 (1).
 */
using XLua;

namespace Tutorial
{
	[LuaCallCSharp(GenFlag.No)]
	public enum TestEnum
	{
		E1,
		E2
	}
}
