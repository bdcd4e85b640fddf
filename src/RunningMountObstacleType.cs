/// <summary>
/// Running mount obstacles; Unknown is 0, so it is the default value.
/// </summary>
public enum RunningMountObstacleType {
	Unknown,
	Cliff,
	Tar,
	Tree
}
