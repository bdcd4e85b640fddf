/*
 * Serves interstitials, rewarded video and the more-apps page through the Chartboost SDK behind
 * one lazily created instance. The constructor copies the ids into CBSettings, creates a
 * persistent GameObject carrying the Chartboost component and subscribes to its callbacks.
 * Interstitial readiness is tracked per location name in a set; the cached callback fills it, and
 * the shown callback empties it and requests the next interstitial. Rewarded video readiness is a
 * flag, set when a video caches and cleared when one is shown. Display and dismissal callbacks are
 * forwarded to the shared Ads handlers.
 */
using System.Collections.Generic;
using ChartboostSDK;
using System;
using UnityEngine;


public class NORVEVOChartboost : VideoAdProvider, StaticAdProvider, MoreAppsProvider {
    private bool _IsVideoPlaying = false;
    
    /// <summary>
    /// Returned to the SDK from ShouldDisplayInterstitial. It is false until
    /// SetShouldDisplayInterstitial is called, so interstitials are held back until then.
    /// </summary>
    private bool _IsOkayToDisplayInterstitial = false;
    private bool _IsMoreAppsShowing = false;

    private bool _IsVideoAvailable = false;

    /// <summary>
    /// Makes CacheMoreApps request at most once for this instance's lifetime, even if that request
    /// fails.
    /// </summary>
    private bool _HasEverTriedToCacheMoreApps = false;

    private static NORVEVOChartboost _Instance;
    
    /// <summary>
    /// Names of locations whose interstitial has cached and not yet been shown. IsAdAvailable reads
    /// only this set, not the SDK.
    /// </summary>
    private HashSet<string> _LocationsWithCachedAds = new HashSet<string>();
    
    public static NORVEVOChartboost Instance { 
        get {
            if (_Instance == null) {
                _Instance = new NORVEVOChartboost();
            }
            return _Instance;
        }
    }
    
    protected NORVEVOChartboost() {
        InitChartboostSettings();
        GameObject chartboostGameObject = new GameObject("Chartboost");
        chartboostGameObject.AddComponent<Chartboost>();
        // Kept across scene loads so the component, and the callbacks it raises, outlive the scene
        // that created it.
        UnityEngine.Object.DontDestroyOnLoad(chartboostGameObject);

        Chartboost.didDismissInterstitial += HandleInterstitialDismissed;
        Chartboost.didFailToLoadInterstitial += HandleInterstitialLoadFailed;
        Chartboost.didCacheInterstitial += HandleInterstitialCached;
        Chartboost.didDisplayInterstitial += HandleInterstitialShown;
        Chartboost.didCacheMoreApps += HandleCachedMoreApps;
        Chartboost.didFailToLoadMoreApps += HandleFailedToLoadMoreApps;
        Chartboost.didDismissMoreApps += HandleDidDismissMoreApps;
        Chartboost.didDisplayMoreApps += HandleDidShowMoreApps;

        // Unlike the other subscriptions, this one returns a value that the SDK uses to decide
        // whether an interstitial may be displayed.
        Chartboost.shouldDisplayInterstitial += ShouldDisplayInterstitial;
                
        Chartboost.didCacheRewardedVideo += HandleDidCacheRewardedVideo;
        Chartboost.didDismissRewardedVideo += HandleDidDismissRewardedVideo;
        Chartboost.didCompleteRewardedVideo += HandleDidCompleteRewardedVideo;
        Chartboost.didFailToLoadRewardedVideo += HandleDidFailToLoadRewardedVideo;
        Chartboost.didDisplayRewardedVideo += HandleDidDisplayRewardedVideo;

        Debug.Log("NORVEVOChartboost.about to try to cache rewarded video and initialized");
    }
    
    private void InitChartboostSettings() {
        CBSettings settings = CBSettings.Instance;
        
        // The same id and signature are used for iOS, Android and Amazon.
        settings.iOSAppId = VersionInfo.Instance.Config.ChartboostId;
        settings.iOSAppSecret = VersionInfo.Instance.Config.ChartboostSignature;
        
        settings.androidAppId = VersionInfo.Instance.Config.ChartboostId;
        settings.androidAppSecret = VersionInfo.Instance.Config.ChartboostSignature;
        
        settings.amazonAppId = VersionInfo.Instance.Config.ChartboostId;
        settings.amazonAppSecret = VersionInfo.Instance.Config.ChartboostSignature;
        
        // Only Amazon store builds change the selected Android platform index; other builds keep
        // its default.
        if (VersionInfo.Instance.PlatformAppStore == PlatformAppStore.AmazonAppStore) {
            settings.selectedAndroidPlatformIndex = 1;
        }
    }
    
    protected void HandleInterstitialDismissed(CBLocation inLocation) {
        Debug.Log("Chartboost ad dismissed at location: " + inLocation.ToString());
        // Requests a new interstitial only if this location's name is not in the cached set, so a
        // dismissal does not repeat a request that has already completed.
        if (!_LocationsWithCachedAds.Contains(inLocation.ToString())) {
            CacheAd(inLocation);
        }
    }
    
    protected void HandleInterstitialLoadFailed(CBLocation inLocation, CBImpressionError inError) {
        Debug.Log("NORVEVOChartboost.HandleInterstitialLoadFailed " + inLocation + " failed to load: " + inError);
    }

    protected void HandleInterstitialCached(CBLocation inLocation) {
        Debug.Log("NORVEVOChartboost.HandleInterstitialCached " + inLocation);
        // Keyed by CBLocation.ToString(), while IsAdAvailable is called with plain names, so this
        // relies on ToString giving the location's name. Adding a name already present has no
        // effect.
        _LocationsWithCachedAds.Add(inLocation.ToString());
    }

    protected void HandleInterstitialShown(CBLocation inLocation) {
        Debug.Log("NORVEVOChartboost.HandleInterstitialShown " + inLocation);
        // Removing the name before recaching means IsAdAvailable reports false until the next
        // didCacheInterstitial.
        _LocationsWithCachedAds.Remove(inLocation.ToString());
        
        CacheAd(inLocation);
    }
    
    protected void HandleCachedMoreApps(CBLocation inLocation) {
        Debug.Log("NORVEVOChartboost.HandleCachedMoreApps");
        PlatformServices.Instance.Ads.HandleMoreAppsCached();
    }
    
    protected void HandleFailedToLoadMoreApps(CBLocation inLocation, CBImpressionError inError) {
        Debug.Log("NORVEVOChartboost.HandleFailedToLoadMoreApps: " + inError + " at location " + inLocation);
    }
    
    protected void HandleDidShowMoreApps(CBLocation inLocation) {
        Debug.Log("HandleDidShowMoreApps");
        _IsMoreAppsShowing = true;
    }

    protected void HandleDidDismissMoreApps(CBLocation inLocation) {
        Debug.Log("HandleDidDismissMoreApps");
        _IsMoreAppsShowing = false;
    }
    
    public void SetShouldDisplayInterstitial(bool inIsOkayToDisplayInterstitial) {
        _IsOkayToDisplayInterstitial = inIsOkayToDisplayInterstitial;
    }
    
    protected bool ShouldDisplayInterstitial(CBLocation inLocation) {
        return _IsOkayToDisplayInterstitial;
    }
    
    /// <summary>
    /// Overload for SDK callbacks, which already hold a CBLocation; the public overload converts a
    /// name.
    /// </summary>
    private void CacheAd(CBLocation inLocation) {
        Chartboost.cacheInterstitial(inLocation);
    }
    
    public void CacheAd(string inLocationName) {
        Chartboost.cacheInterstitial(CBLocation.locationFromName(inLocationName));
    }
    
    public bool IsAdAvailable(string inLocationName) {
        bool result = _LocationsWithCachedAds.Contains(inLocationName);
        Debug.Log("Checking if Chartboost interstitial available at " + inLocationName + ": " + result);
        return result;
    }
    
    public void ShowAd(string inLocationName) {
        Chartboost.showInterstitial(CBLocation.locationFromName(inLocationName));
    }
    
    /// <summary>
    /// Asks the SDK directly rather than tracking state locally.
    /// </summary>
    public bool IsAdShowing { 
        get { 
            return Chartboost.isImpressionVisible();
        } 
    }
    
    public bool HandleStaticAdBackButton() {
        return false;
    }
    
    /// <summary>
    /// Reports true whatever the cache state; the call goes to the SDK even if nothing was cached.
    /// </summary>
    public bool ShowMoreApps() {
        Chartboost.showMoreApps(CBLocation.Default);
        return true;
    }
    
    public void CacheMoreApps() {
        if (!_HasEverTriedToCacheMoreApps) {
            _HasEverTriedToCacheMoreApps = true;
            Chartboost.cacheMoreApps(CBLocation.Default);
        }
    }
    
    public bool IsMoreAppsShowing {
        get {
            return _IsMoreAppsShowing;
        }
    }
    
    public bool HandleMoreAppsBackButton() {
        return false;
    }
    
    public bool IsVideoAvailable() {
        return _IsVideoAvailable;
    }
    
    public void WatchVideo() {
        // Showing clears the flag first and requests the next video at once. Availability returns
        // only when didCacheRewardedVideo fires.
        if (!_IsVideoAvailable) {
            Debug.LogError("How are you trying to watch video when there's no reward video?");
        } else {
            _IsVideoAvailable = false;
            Chartboost.showRewardedVideo(CBLocation.Default);
            Chartboost.cacheRewardedVideo(CBLocation.Default);
        }
    }
    
    public void CacheVideo() {
        Chartboost.cacheRewardedVideo(CBLocation.Default);
    }

    protected void HandleDidCacheRewardedVideo (CBLocation inLocation) {
        Debug.Log("NORVEVOChartboost.HandleDidCacheRewardedVideo: " + inLocation);
        _IsVideoAvailable = true;
    }

    /// <summary>
    /// Only logged: the flag stays as it was, so after a watched video it remains false until a
    /// later cache succeeds.
    /// </summary>
    protected void HandleDidFailToLoadRewardedVideo (CBLocation inLocation, CBImpressionError inError) {
        Debug.Log("NORVEVOChartboost.HandleDidFailToLoadRewardedVideo: " + inLocation + " error: " + inError);
    }

    protected void HandleDidDismissRewardedVideo (CBLocation inLocation) {
        Debug.Log("NORVEVOChartboost.HandleDidDismissRewardedVideo: " + inLocation);
        PlatformServices.Instance.Ads.HandlePostAdWatch();
    }

    /// <summary>
    /// The SDK's reward amount is ignored, and an empty name is passed with success.
    /// </summary>
    protected void HandleDidCompleteRewardedVideo (CBLocation inLocation, int inReward) {
        Debug.Log("NORVEVOChartboost.HandleDidCompleteRewardedVideo: " + inLocation + " Reward: " + inReward + " _IsVideoPlaying: " + _IsVideoPlaying);
        PlatformServices.Instance.Ads.HandleVideoAdWatched(true, string.Empty);
    }

    protected void HandleDidDisplayRewardedVideo (CBLocation inLocation) {
        Debug.Log("NORVEVOChartboost.HandleDidDisplayRewardedVideo: " + inLocation);
        PlatformServices.Instance.Ads.HandlePreAdWatch();
        _IsVideoPlaying = true;
    }

}
