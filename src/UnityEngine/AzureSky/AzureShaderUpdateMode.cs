/*
 * Shader updates run either Global (0, the default) or ByMaterial.
 */
namespace UnityEngine.AzureSky
{
	public enum AzureShaderUpdateMode
	{
		Global,
		ByMaterial
	}
}
