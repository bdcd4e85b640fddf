/// <summary>
/// Star requirement kinds, from Score (0, the default) through ReceivedDamage (4).
/// </summary>
public enum StarRequirementType
{
	Score,
	Kill,
	Combo,
	Gold,
	ReceivedDamage
}
