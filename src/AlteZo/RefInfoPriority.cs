/*
 * Three priority levels, Low (0) to High (2), returned by IRefInfo.GetPriority.
 */
namespace AlteZo
{
	public enum RefInfoPriority
	{
		Low,
		Normal,
		High
	}
}
