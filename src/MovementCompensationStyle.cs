/// <summary>
/// Movement compensation styles; None is 0, so it is the default value.
/// </summary>
public enum MovementCompensationStyle
{
	None,
	MoveEntirePath,
	SpawnAxeAtStartOfPath
}
