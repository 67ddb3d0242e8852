/*
 * Eight output kinds: a slider, curves and gradients for timeline, sun and moon, and a color.
 */
namespace UnityEngine.AzureSky
{
	public enum AzureOutputType
	{
		Slider,
		TimelineCurve,
		SunCurve,
		MoonCurve,
		Color,
		TimelineGradient,
		SunGradient,
		MoonGradient
	}
}
