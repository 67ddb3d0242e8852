public enum IOS_Channel_Type
{
	/// <summary>
	/// There is no None member, so default(IOS_Channel_Type) is DRADERA.
	/// </summary>
	DRADERA
}
