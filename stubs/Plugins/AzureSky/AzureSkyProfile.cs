// Stand-in for UnityEngine.AzureSky.AzureSkyProfile (AzureSky plug-in), written from this project's callers.
namespace UnityEngine.AzureSky
{
    /// <summary>A weather profile asset; AzureGlobalWeather only holds a reference to one.</summary>
    public partial class AzureSkyProfile : ScriptableObject
    {
    }
}
