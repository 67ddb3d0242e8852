/// <summary>
/// Four snap states, from NoTargetSet (0) to SnapMoveFinish (3).
/// </summary>
public enum SnapStatus
{
	NoTargetSet,
	TargetHasSet,
	SnapMoving,
	SnapMoveFinish
}
