/// <summary>
/// Six currency kinds: Gold 0, Rez 1 and Hard 2, then three theme tokens.
/// </summary>
public enum CurrencyType
{
	Gold,
	Rez,
	Hard,
	ForestToken,
	WinterToken,
	EgyptToken
}
