/// <summary>
/// Android channel choices; None is 0, which is the type's default value.
/// </summary>
public enum Android_Channel_Type
{
	None,
	Android_DRADERA
}
