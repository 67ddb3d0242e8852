/// <summary>
/// Redeclares QuitApp from IPlatformCall; a single public QuitApp in an implementing class
/// satisfies both.
/// </summary>
public interface IIOSChannel : IPlatformCall
{
	void QuitApp();
}
