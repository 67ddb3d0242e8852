public enum CamState
{
	/// <summary>
	/// None is 0 and is the default for an unset camera state.
	/// </summary>
	None,
	Focus,
	Free,
	Follow,
	Common
}
