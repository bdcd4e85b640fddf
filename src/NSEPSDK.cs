/*
 * Offers rewarded video and banners through the PSDK plugin behind one lazily created instance.
 * The constructor runs PSDK setup and, on success, takes the rewarded ads and banner services and
 * subscribes to rewarded ad events. Those events forward the start and close of an ad to the
 * shared Ads handlers. They also report reward or no reward, tagged PSDK, after half a second.
 * Caching is left to the SDK, so CacheVideo does nothing.
 */
using UnityEngine;
using TabTale.Plugins.PSDK;

public class NSEPSDK : BannerAdProvider, VideoAdProvider
{
    IPsdkRewardedAds _RewardedAds;
    
    IPsdkBanners _BannerAds;

    static NSEPSDK _Instance;
    public static NSEPSDK Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new NSEPSDK();
            }
            return _Instance;
        }
    }
    
    private NSEPSDK()
    {
        // The services are assigned only when Setup succeeds; without them the provider methods
        // below report no ad and do nothing.
        if (PSDKMgr.Instance.Setup(null))
        {
            PSDKMgr.Instance.GetAppLifecycleManager();
            _RewardedAds = PSDKMgr.Instance.GetRewardedAdsService();
            _BannerAds = PSDKMgr.Instance.GetBannersService();

            PsdkRewardedAdsListnerService.Instance.adWillShowEvent += HandleAdWillShow;
            PsdkRewardedAdsListnerService.Instance.adDidCloseEvent += HandleAdDidClose;
            PsdkRewardedAdsListnerService.Instance.adIsNotReadyEvent += HandleAdIsNotReady;
            PsdkRewardedAdsListnerService.Instance.adIsReadyEvent += HandleAdIsReady;
            PsdkRewardedAdsListnerService.Instance.adShouldNotRewardEvent += HandleShouldNotReward;
            PsdkRewardedAdsListnerService.Instance.adShouldRewardEvent += HandleShouldReward;

        }
    }

    #region VideoAdProvider Methods.
    public void CacheVideo() 
    {

    }

    public bool IsVideoAvailable() 
    {
        return _RewardedAds != null && _RewardedAds.IsAdReady();
    }

    public void WatchVideo() 
    {
        if (_RewardedAds != null) _RewardedAds.ShowAd();
    }
    #endregion

    #region BannerAdProvider Methods
    /// <summary>
    /// The location argument is ignored.
    /// </summary>
    public void ShowBannerAd(BannerLocation inLocation) 
    {
        if (_BannerAds != null) _BannerAds.Show();   
    }

    public void HideBannerAd() 
    {
        if (_BannerAds != null) _BannerAds.Hide();
    }

    public bool IsBannerAdVisible() 
    {
        return _BannerAds != null && _BannerAds.IsActive();
    }

    public bool IsBannerAdAvailable() 
    {
        // Always true, without asking the banner service; IsBannerAdVisible checks visibility
        // separately.
        return true;
    }
    #endregion

    #region PSDKVideo Events.
    private void HandleAdIsReady()
    {
        Debug.Log("NSEPSDK::HandleAdIsReady!");
    }
    private void HandleAdIsNotReady()
    {
        Debug.Log("NSEPSDK::HandleAdIsNotReady !");
    }
    private void HandleAdWillShow()
    {
        Debug.Log("NSEPSDK::HandleAdWillShow !");
        // Pre-watch handling waits for the SDK's will-show event, not for WatchVideo.
        PlatformServices.Instance.Ads.HandlePreAdWatch();
    }
    private void HandleAdDidClose()
    {
        Debug.Log("NSEPSDK::HandleAdDidClose !");
        PlatformServices.Instance.Ads.HandlePostAdWatch();
    }
    private void HandleShouldReward()
    {
        Debug.Log("NSEPSDK::HandleShouldReward !");
        // Reward results are delayed half a second, as with the China and Flurry providers, and
        // are always named PSDK.
        DelayedFunctionCaller.CallAfterDelay(0.5f, () => {
            PlatformServices.Instance.Ads.HandleVideoAdWatched(true, "PSDK");
        });
    }
    private void HandleShouldNotReward()
    {
        Debug.Log("NSEPSDK::HandleShouldNotReward !");
        DelayedFunctionCaller.CallAfterDelay(0.5f, () => {
            PlatformServices.Instance.Ads.HandleVideoAdWatched(false, "PSDK");
        });
    }
    #endregion

    #region PSDKBanner Events
    private void HandleBannerConfigurationUpdate() 
    {
        Debug.Log("NSEPSDK.HandleBannerConfigurationUpdate");
    }
    
    private void HandleBannerFailed() 
    {
        Debug.Log("NSEPSDK.HandleBannerFailed");
    }

    private void HandleBannerShown() 
    {
        Debug.Log("NSEPSDK.HandleBannerShown");
    }
    /// <summary>
    /// Does nothing itself; calling it through Instance is enough to build the instance and run
    /// PSDK setup.
    /// </summary>
    public void EnsureLoaded()
    {
    }
    #endregion
}
