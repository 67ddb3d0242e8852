/*
 * Bit flags; Default (0) sets none and PackAsTable is the value 1.
 */
namespace XLua
{
	[System.Flags]
	public enum OptimizeFlag
	{
		Default = 0,
		PackAsTable = 1
	}
}
