/// <summary>
/// Four corners listed clockwise from LeftBottom, valued 0 to 3.
/// </summary>
public enum ItemCornerEnum
{
	LeftBottom,
	LeftTop,
	RightTop,
	RightBottom
}
