/// <summary>
/// An interface despite its name, with one generic init&lt;T&gt;(object line) method.
/// </summary>
public interface TableObjBase
{
	void init<T>(object line);
}
