/// <summary>
/// Object-keyed map contract with an indexer, Count and Keys, whose Add returns a bool.
/// </summary>
public interface IH3DDictionary
{
	object this[object key] { get; set; }

	bool Add(object key, object value);

	void Clear();

	int Count { get; }

	System.Collections.ICollection Keys { get; }
}
