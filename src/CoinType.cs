/// <summary>
/// Pickup kinds; MAX is 8, which counts the eight entries before it.
/// </summary>
public enum CoinType
{
	Small,
	Large,
	Bag,
	Gem,
	DiceToken,
	Sack,
	Coin,
	Damsel,
	MAX
}
