/// <summary>
/// Internal aim-leading modes: Basic is 0, the default, and Quadratic is 1.
/// </summary>
internal enum AimLeadingType
{
	Basic,
	Quadratic
}
