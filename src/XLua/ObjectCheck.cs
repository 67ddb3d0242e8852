/*
 * Delegate that takes an IntPtr and an int index and returns a bool.
 */
namespace XLua
{
	public delegate bool ObjectCheck(System.IntPtr L, int idx);
}
