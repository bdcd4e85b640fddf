/// <summary>
/// Themes: Forest 0, Winter 1 and Egypt 2; Forest is the default value.
/// </summary>
public enum Theme
{
	Forest,
	Winter,
	Egypt,
}
