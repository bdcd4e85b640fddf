/// <summary>
/// Four buy-button modes, from GoldBuy (0, the default) through Upgrade (3).
/// </summary>
public enum BuyButtonType
{
	GoldBuy,
	HardCurrencyBuy,
	Equip,
	Upgrade
}
