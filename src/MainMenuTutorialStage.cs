/// <summary>
/// Internal main menu tutorial stages; None is 0, so it is the default.
/// </summary>
internal enum MainMenuTutorialStage
{
	None,
	Blackheart,
	Multiplayer
}
