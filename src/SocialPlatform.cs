/// <summary>
/// Social platforms; None is 0, so the default value means no platform.
/// </summary>
public enum SocialPlatform
{
	None,
	GameCenter,
	Facebook,
	GooglePlayGameServices,
	GameCircle
}
