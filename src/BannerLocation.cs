/// <summary>
/// Banner placements for ShowBannerAd: Top (0, the default) or Bottom (1).
/// </summary>
public enum BannerLocation
{
	Top,
	Bottom
}
