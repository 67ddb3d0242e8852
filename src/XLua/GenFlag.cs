/*
 * Flags passed to XLua attributes; LuaCallCSharp uses No throughout this code.
 */
namespace XLua
{
	public enum GenFlag
	{
		No,

		[System.Obsolete("use GCOptimizeAttribute instead")]
		GCOptimize
	}
}
