/*
 * Cloud modes, from EmptySky (0) through StaticClouds to DynamicClouds (2).
 */
namespace UnityEngine.AzureSky
{
    public enum AzureCloudMode
    {
        EmptySky,
        StaticClouds,
        DynamicClouds
    }
}
