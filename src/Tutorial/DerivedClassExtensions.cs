namespace Tutorial
{
	/// <summary>
	/// Holder of the tutorial's extension methods; Lua sees it as CS.Tutorial.DerivedClassExtensions.
	/// </summary>
	public static class DerivedClassExtensions
	{
	}
}
