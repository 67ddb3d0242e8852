/// <summary>
/// Platform choices with None as 0, the type's default value.
/// </summary>
public enum PlatformType
{
	None,
	DRADERA,
	ZenmeVex,
	XFL
}
