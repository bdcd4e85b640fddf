/// <summary>
/// Internal axe outcomes: the axe lives, the axe dies, or it lives only if its target dies.
/// </summary>
internal enum EAxeFate
{
	AxeLives,
	AxeDies,
	AxeLivesIfTargetDies
}
