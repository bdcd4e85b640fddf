/// <summary>
/// Internal damsel statuses, from Silent (0, the default) through Gratitude (5).
/// </summary>
internal enum DamselStatus
{
	Silent,
	CryingForHelp,
	WantsToWarn,
	SilentBeforeWarning,
	Warning,
	Gratitude
}
