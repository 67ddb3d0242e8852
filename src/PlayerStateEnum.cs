/// <summary>
/// Player states: Free (0), then manual and automatic wander modes.
/// </summary>
public enum PlayerStateEnum
{
	Free,
	ManualWander,
	AutoWander
}
