/*
 * Serializable pairing of a sky profile with a float transition time.
 */
using System;

namespace UnityEngine.AzureSky
{
	[Serializable]
	public struct AzureGlobalWeather
	{
		public AzureSkyProfile profile;

		public float transitionTime;
	}
}
