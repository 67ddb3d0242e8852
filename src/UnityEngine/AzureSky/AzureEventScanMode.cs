/*
 * Two event scan granularities: ByMinute (0, the default) and ByHour.
 */
namespace UnityEngine.AzureSky
{
	public enum AzureEventScanMode
	{
		ByMinute,
		ByHour
	}
}
