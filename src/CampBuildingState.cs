/// <summary>
/// Camp building states; Unbuilt is 0, so it is the default value.
/// </summary>
public enum CampBuildingState
{
	Unbuilt,
	Built
}
