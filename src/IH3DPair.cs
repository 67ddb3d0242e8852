/// <summary>
/// Pair contract with read-only object Key and Value properties.
/// </summary>
public interface IH3DPair
{
	object Key { get; }

	object Value { get; }
}
