/// <summary>
/// Mask styles, each with the MT_ prefix; MT_None is 0.
/// </summary>
public enum MaskType
{
	MT_None,
	MT_Default,
	MT_MoreBlackMask,
	MT_LessBlackMask,
	MT_BlurMask
}
