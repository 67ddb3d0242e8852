/// <summary>
/// Four list arrangement directions, the two vertical ones first, then the two horizontal ones.
/// </summary>
public enum ListItemArrangeType
{
	TopToBottom,
	BottomToTop,
	LeftToRight,
	RightToLeft
}
