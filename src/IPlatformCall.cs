/// <summary>
/// Base platform contract with a single QuitApp method.
/// </summary>
public interface IPlatformCall
{
	void QuitApp();
}
