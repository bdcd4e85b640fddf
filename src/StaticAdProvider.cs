/// <summary>
/// Caching, availability and showing are each keyed by a zone string.
/// </summary>
public interface StaticAdProvider
{
	void CacheAd(string inZone);
	bool IsAdAvailable(string inZone);
	void ShowAd(string inZone);
	
	void SetShouldDisplayInterstitial (bool inShouldDisplayInterstitial);
	
	//Returns false if the app doesn't handle the back button
	bool HandleStaticAdBackButton ();
	
	bool IsAdShowing { get; }
}
