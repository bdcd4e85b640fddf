/// <summary>
/// Internal main menu styles: two first-time variants, then NotFirstTime (2).
/// </summary>
internal enum MainMenuDisplayStyle
{
	FirstTimeWithFacebook,
	FirstTimeWithoutFacebook,
	NotFirstTime
}
