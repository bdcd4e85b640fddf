/// <summary>
/// Damage flash styles: Borders (0, the default) or FullScreen (1).
/// </summary>
public enum DamageFlashType
{
	Borders,
	FullScreen
}
