/// <summary>
/// Menu transitions: None (0, the default), six scroll directions, then FadeOut and FadeIn.
/// </summary>
public enum MenuTransitionType
{
	None,
	ScrollOffToLeft,
	ScrollInFromRight,
	ScrollOffToRight,
	ScrollInFromLeft,
	ScrollOffToTop,
	ScrollInFromTop,
	FadeOut,
	FadeIn
}
