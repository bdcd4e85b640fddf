/// <summary>
/// Item slot behaviours; SingleEquipped is 0, so it is the default value.
/// </summary>
public enum ItemSlotBehavior
{
	SingleEquipped,
	MultiEquippedAlways,
	MultiEquipped,
	DoNothing
}
