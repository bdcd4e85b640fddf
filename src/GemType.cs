/// <summary>
/// Gem kinds; NotAGem is 0, so the default value means no gem.
/// </summary>
public enum GemType
{
	NotAGem,
	Emerald,
	Diamond,
	Ruby
}
