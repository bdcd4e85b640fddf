/// <summary>
/// Item statuses, from Locked (0, the default) through Equipped (4), in declaration order.
/// </summary>
public enum ItemStatus
{
	Locked,
	NewlyUnlocked,
	ForSale,
	Owned,
	Equipped
}
