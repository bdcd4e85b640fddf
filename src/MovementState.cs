/// <summary>
/// Internal movement states, from Walking (0, the default) through Dismounting (7).
/// </summary>
internal enum MovementState
{
	Walking,
	Idle,
	Hurt,
	Dead,
	Resurrecting,
	Attacking,
	Mounted,
	Dismounting
}
