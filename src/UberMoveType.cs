/// <summary>
/// Move styles; Default has value 3, so the zero value is MoveTowardsVictim.
/// </summary>
public enum UberMoveType
{
	MoveTowardsVictim,
	MoveStraightThenTowardsVictim,
	MoveFromAnimationCurve,
	Default,
	MoveAwayFromVictim
}
