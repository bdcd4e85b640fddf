/// <summary>
/// Mission difficulties; Count is 3, which equals the number of levels before it.
/// </summary>
public enum MissionDifficulty
{
	Easy,
	Medium,
	Hard,
	Count
}
