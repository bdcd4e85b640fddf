/*
 * Wraps the Amazon ad binding as a static ad provider behind a lazily created single instance. The
 * location argument is ignored, caching and the display switch do nothing, and the back button is
 * never handled.
 */
using UnityEngine;

class NORVEVOAmazonAds : StaticAdProvider   
{
    static NORVEVOAmazonAds _Instance = null;
    public static NORVEVOAmazonAds Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new NORVEVOAmazonAds();
            }
            return _Instance;
        }
    }
    
    private NORVEVOAmazonAds()
    {
        // Runs once, when Instance is first read.
        NORVEVOAmazonAdsBinding.Init(VersionInfo.Instance.Config.AmazonAdKey, Debug.isDebugBuild);
    }
    
    public void CacheAd(string inLocation)
    {
    }
    
    public bool IsAdAvailable(string inLocation)
    {
        return NORVEVOAmazonAdsBinding.IsAdAvailable();
    }
    
    public void ShowAd(string inLocation)
    {
        NORVEVOAmazonAdsBinding.ShowAd();
    }
    
    public void SetShouldDisplayInterstitial(bool inShoulDisplay)
    {
    }
    
    public bool IsAdShowing { get { return NORVEVOAmazonAdsBinding.IsAdShowing(); } }
    
    public bool HandleStaticAdBackButton()
    {
        return false;
    }
}
