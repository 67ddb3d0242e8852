/*
 * Scattering is either Automatic (0, the default) or CustomColor.
 */
namespace UnityEngine.AzureSky
{
	public enum AzureScatteringMode
	{
		Automatic,
		CustomColor
	}
}
