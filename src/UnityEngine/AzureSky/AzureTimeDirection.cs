/*
 * Time direction; Forward is 0 and is therefore the default.
 */
namespace UnityEngine.AzureSky
{
	public enum AzureTimeDirection
	{
		Forward,
		Back
	}
}
