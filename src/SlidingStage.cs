/// <summary>
/// Internal sliding stages: SlidingIn (0, the default), Idle (1) and SlidingOut (2).
/// </summary>
internal enum SlidingStage
{
	SlidingIn,
	Idle,
	SlidingOut
}
