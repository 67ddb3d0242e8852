/*
 * Option enums for impostor settings. DeferredBuffers and OverrideMask are [Flags] bit sets meant
 * to be combined, and TextureScale uses explicit numeric values instead of 0-based ones.
 */
using System;

namespace AmplifyImpostors
{
	public enum CutMode
	{
		Automatic,
		Manual
	}
	/// <summary>
	/// Each member is its own bit, so AlbedoAlpha | NormalDepth is 1 + 4 = 5.
	/// </summary>
	[Flags]
	public enum DeferredBuffers
	{
		AlbedoAlpha = 1,
		SpecularSmoothness = 2,
		NormalDepth = 4,
		EmissionOcclusion = 8
	}
	public enum FolderMode
	{
		RelativeToPrefab,
		Global
	}
	public enum ImageFormat
	{
		PNG,
		TGA,
		EXR
	}
	public enum ImpostorType
	{
		Spherical,
		Octahedron,
		HemiOctahedron
	}
	public enum LODReplacement
	{
		DoNothing,
		ReplaceCulled,
		ReplaceLast,
		ReplaceAllExceptFirst,
		ReplaceSpecific,
		ReplaceAfterSpecific,
		InsertAfter
	}
	/// <summary>
	/// Six separate bits; NameSuffix | FileFormat gives 2 + 32 = 34.
	/// </summary>
	[Flags]
	public enum OverrideMask
	{
		OutputToggle = 1,
		NameSuffix = 2,
		RelativeScale = 4,
		ColorSpace = 8,
		QualityCompression = 16,
		FileFormat = 32
	}
	public enum PresetPipeline
	{
		Legacy,
		Lightweight,
		HighDefinition
	}
	public enum RenderPipelineInUse
	{
		None,
		LW,
		HD,
		URP,
		Custom
	}
	public enum RenderingMaps
	{
		Standard,
		Custom
	}
	public enum TextureChannels
	{
		RGBA,
		RGB
	}
	public enum TextureCompression
	{
		None,
		Normal,
		High,
		Low
	}
	/// <summary>
	/// Half takes 2 by implicit numbering after Full = 1, so the values run 1, 2, 4, 8.
	/// </summary>
	public enum TextureScale
	{
		Full = 1,
		Half,
		Quarter = 4,
		Eighth = 8
	}
}
