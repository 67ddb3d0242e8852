/// <summary>
/// Declares Dispose without inheriting IDisposable, so a using statement can't take it.
/// </summary>
public interface IInputEventListenerContext
{
	void RemoveListener();

	void Dispose();
}
