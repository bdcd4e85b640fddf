/// <summary>
/// Main menu purposes: MainMenu (0, the default), Shop (1) or Share (2).
/// </summary>
public enum MainMenuPurpose
{
	MainMenu,
	Shop,
	Share
}
