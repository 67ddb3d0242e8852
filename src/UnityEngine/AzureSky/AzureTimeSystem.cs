/*
 * Time system, either Simple (0, the default) or Realistic.
 */
namespace UnityEngine.AzureSky
{
	public enum AzureTimeSystem
	{
		Simple,
		Realistic
	}
}
