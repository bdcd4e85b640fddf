/// <summary>
/// Four crate kinds, from CrateGeneric (0, the default) through FruitStand (3).
/// </summary>
public enum CrateType
{
	CrateGeneric,
	ExplodingCrate,
	DeathCrate,
	FruitStand
}
