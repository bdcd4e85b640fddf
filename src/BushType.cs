/// <summary>
/// Bush kinds; MAX is 2, which equals the count of the kinds before it.
/// </summary>
public enum BushType
{
	ShrubBush,
	PalmTree,
	MAX
}
