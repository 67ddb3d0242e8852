/*
 * Interface exposing a read-only object property named Target.
 */
namespace XLua
{
	public interface RawObject
	{
		object Target { get; }
	}
}
