/// <summary>
/// Double-tap abilities; Nothing is 0, so the default value is no ability.
/// </summary>
public enum DoubleTapAbility
{
	Nothing,
	FreezeAll,
	BreakRocks,
	HurtAll,
	KillAll,
	KnockBack,
	Magnet
}
