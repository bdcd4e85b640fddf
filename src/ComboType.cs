/// <summary>
/// Combo kinds: Count (0, the default), CoinCount (1) and MonsterCount (2).
/// </summary>
public enum ComboType
{
	Count,
	CoinCount,
	MonsterCount
}
