/// <summary>
/// None is last, with value 15, so it is not the default value. Num counts the slots before it.
/// </summary>
public enum ItemSlotType
{
	Glove,
	Helm,
	Axe,
	Bracelet,
	Burp,
	Gold,
	Ink,
	Magnet,
	FreeStuff,
	ResurrectionToken,
	ComboDeal,
	Mammoth,
	HardCurrency,
	PowerUp,
	Runtime,
	None,
	Num = None
}
