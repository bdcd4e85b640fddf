/// <summary>
/// Kinds of achievement; Perma, value 0, is the only member.
/// </summary>
public enum AchievementType
{
	Perma,
}
