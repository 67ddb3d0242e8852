/*
 * Probe state where On is 0, so a default value means On.
 */
namespace UnityEngine.AzureSky
{
    public enum AzureReflectionProbeState
    {
        On,
        Off
    }
}
