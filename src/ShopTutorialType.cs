/// <summary>
/// Shop tutorial kinds; None is 0, the default, followed by five others.
/// </summary>
public enum ShopTutorialType
{
	None,
	Helmet,
	Axe,
	Inventory,
	PowerUp,
	WelcomeBack
}
