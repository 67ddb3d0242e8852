/*
 * Six member access kinds: method, field get/set, property get/set, and event.
 */
namespace XLua
{
	public enum LazyMemberTypes
	{
		Method,
		FieldGet,
		FieldSet,
		PropertyGet,
		PropertySet,
		Event
	}
}
