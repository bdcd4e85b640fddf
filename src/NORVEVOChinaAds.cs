/*
 * Adapts the China services binding as both a video and a static ad provider behind one lazily
 * created instance. Most methods pass straight through to the binding, keyed by zone for static
 * ads. The only event it listens to is video closed, which reports the end of the ad and then,
 * half a second later, whether a reward is due.
 */
using UnityEngine;

class NORVEVOChinaAds : VideoAdProvider, StaticAdProvider
{
    
    static NORVEVOChinaAds _Instance;
    
    public static NORVEVOChinaAds Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new NORVEVOChinaAds();
            }
            return _Instance;
        }
    }
    
    /// <summary>
    /// The subscription lasts for the process, since the instance is only created while none
    /// exists.
    /// </summary>
    private NORVEVOChinaAds()
    {
        NORVEVOChinaServicesListener.VideoAdClosedEvent += HandleVideoAdClosed;
    }
    
    #region VideoAdProvider implementation
    
    public void CacheVideo()
    {
        // NORVEVOChinaAds doesn't cache video
    }
    
    public bool IsVideoAvailable()
    {
        return NORVEVOChinaServicesBinding.IsVideoAdAvailable();
    }
    
    public void WatchVideo()
    {
        // Pre-watch handling is triggered here, before the binding is asked to show the ad, rather
        // than from a binding callback.
        PlatformServices.Instance.Ads.HandlePreAdWatch();
        NORVEVOChinaServicesBinding.ShowVideoAd();
    }
    
    #endregion
    
    #region StaticAdProvider implementation
    
    public void CacheAd(string inZone)
    {
        NORVEVOChinaServicesBinding.CacheStaticAd(inZone);
    }
    
    public bool IsAdAvailable(string inZone)
    {
        return NORVEVOChinaServicesBinding.IsStaticAdAvailable(inZone);
    }
    
    public void ShowAd(string inZone)
    {
        NORVEVOChinaServicesBinding.ShowStaticAd(inZone);
    }
    
    public void SetShouldDisplayInterstitial(bool inShouldDisplayInterstitial)
    {
        NORVEVOChinaServicesBinding.SetShouldDisplayStaticAd(inShouldDisplayInterstitial);
    }
    
    public bool HandleStaticAdBackButton()
    {
        return NORVEVOChinaServicesBinding.HandleStaticAdBackButton();
    }
    
    public bool IsAdShowing { get { return NORVEVOChinaServicesBinding.IsStaticAdShowing(); } }
    
    #endregion
    
    void HandleVideoAdClosed(bool inShouldGiveReward)
    {
        Debug.Log("NORVEVOChinaAds.HandleVideoClosed: " + inShouldGiveReward);
        // Post-watch handling runs at once, and the reward result, passed through unchanged,
        // follows after the delay, so the two always arrive in this order.
        PlatformServices.Instance.Ads.HandlePostAdWatch();
        //Strange that we need this delay, but it was causing a crash with a black screen otherwise. 
        DelayedFunctionCaller.CallAfterDelay(0.5f, () => {
            PlatformServices.Instance.Ads.HandleVideoAdWatched(inShouldGiveReward, string.Empty);
        });
    }
    
    
}
