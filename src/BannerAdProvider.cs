/// <summary>
/// Banner ad contract: show at a BannerLocation, hide, and query visibility or availability.
/// </summary>
public interface BannerAdProvider
{
	void ShowBannerAd (BannerLocation inLocation);
	
	void HideBannerAd ();
	
	bool IsBannerAdVisible ();
	
	bool IsBannerAdAvailable ();
}
