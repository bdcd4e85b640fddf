/// <summary>
/// Rock kinds; MAX is 1, which counts the single Rock kind.
/// </summary>
public enum RockType
{
	Rock,
	MAX
}
