/// <summary>
/// Miscellaneous types; Distance, value 0, is the only member.
/// </summary>
public enum MiscType
{
	Distance
}
