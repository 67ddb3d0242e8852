/*
 * Delegate that takes an IntPtr, an int index and a target object, and returns an object.
 */
namespace XLua
{
	public delegate object ObjectCast(System.IntPtr L, int idx, object target);
}
