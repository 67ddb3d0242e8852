/*
 * Repeat modes: Off (0), then ByDay, ByMonth and ByYear.
 */
namespace UnityEngine.AzureSky
{
	public enum AzureTimeRepeatMode
	{
		Off,
		ByDay,
		ByMonth,
		ByYear
	}
}
