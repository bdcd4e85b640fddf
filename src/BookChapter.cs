/// <summary>
/// Book chapters, valued 0 to 5; TableOfContents comes last, after the five others.
/// </summary>
public enum BookChapter
{
	Threats,
	Friendlies,
	Pickups,
	Areas,
	Breakables,
	TableOfContents
}
