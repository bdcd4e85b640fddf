/*
 * Sends analytics events to Flurry on Android and, when tuning allows, serves full-screen video
 * ads from the configured ad space behind one lazily created instance. The constructor subscribes
 * to the plugin's ad events before starting the session, then requests the first ad. Receive and
 * fail events set whether an ad is ready. WatchVideo shows one or, if none is ready, requests one.
 * A completed video ends the watch and requests the next ad, and the reward is reported after a
 * short delay.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

class NORVEVOFlurry : AnalyticsProvider, VideoAdProvider 
{
    /// <summary>
    /// True from WatchVideo until FinishAd, so HandlePostAdWatch is sent only for a watch that
    /// began here.
    /// </summary>
    bool _IsAdShowing = false;
    
    bool _IsAdAvailable = false;
    
    
    private NORVEVOFlurry()
    {
        // Video is used only when both tuning switches are on, and the same value is passed to the
        // session start.
        bool useVideo = TuningVariables.Instance.ShouldUseFlurryVideo && TuningVariables.Instance.IsVideoAdAllowed;

        FlurryAndroidManager.spaceDidReceiveAdEvent += HandleSpaceDidReceiveAd;
        FlurryAndroidManager.spaceDidFailToReceiveAdEvent += HandleSpaceDidFailToReceiveAd;
        FlurryAndroidManager.onVideoCompletedEvent += HandleVideoCompleteAd;
        FlurryAndroidManager.onRenderFailedEvent += HandleRenderFailed;
        FlurryAndroidManager.onAdClosedEvent += HandleAdClosed;
        FlurryAndroidManager.onAdOpenedEvent += HandleAdOpened;
        
        FlurryAndroid.onStartSession(VersionInfo.Instance.Config.FlurryKey, useVideo, false);
        if (useVideo) {
            CacheVideo();
        }
        Debug.Log("NORVEVOFlurry initialized");
    }
    
    static private NORVEVOFlurry _Instance;
    static public NORVEVOFlurry Instance { 
        get {
            if (_Instance == null) {
                _Instance = new NORVEVOFlurry();
            }
            return _Instance;
        }
    }
    
    public void SendIAPEvent(string inIAPId, int inLevelNum, string inFormattedPrice)
    {
        // Arguments after the event name go in as name, value pairs; here they are Level, Item and
        // Price.
        SendEvent("Paid Real Money For Item", "Level", inLevelNum, "Item", inIAPId, "Price", inFormattedPrice);
    }
    
    public void SendEvent(string inEventName)
    {
        FlurryAndroid.logEvent(inEventName, false);
    }
    
    public void SendEvent(string inEventName, params object[] inArgs)
    {
        FlurryAndroid.logEvent(inEventName, MakeFlurryDictionaryOfParams(inArgs), false);
    }
    
    public void SetUserId(string inUserId) {
        FlurryAndroid.setUserID(inUserId);
    }
    
    #region VideoAdProvider implementation
    
    public void CacheVideo()
    {
        FlurryAndroid.fetchAdsForSpace(VersionInfo.Instance.Config.FlurryAdSpace, FlurryAdPlacement.FullScreen);
    }
    
    
    public bool IsVideoAvailable()
    {
        return _IsAdAvailable;
    }
    
    public void WatchVideo()
    {
        if (_IsAdAvailable)
        {   
            PlatformServices.Instance.Ads.HandlePreAdWatch();
            _IsAdShowing = true;
            // Cleared before display so a second call cannot show the same ad. It becomes true
            // again only on the next received-ad event.
            _IsAdAvailable = false;
            FlurryAndroid.displayAd(VersionInfo.Instance.Config.FlurryAdSpace, FlurryAdPlacement.FullScreen);
        } else {
            // With nothing ready, the call only requests an ad and shows nothing; the caller must
            // try again once one arrives.
            CacheVideo();
        }
    }
    
    private void HandleSpaceDidReceiveAd(string inSpace)
    {
        Debug.Log("NORVEVOFlurry.HandleSpaceDidReceiveAd: " + inSpace);
        _IsAdAvailable = true;
    }
    
    private void HandleSpaceDidFailToReceiveAd(string inSpace)
    {
        Debug.Log("NORVEVOFlurry.HandleSpaceDidFailToReceiveAd: " + inSpace);
        _IsAdAvailable = false;
    }
    
    private void HandleRenderFailed(string inSpace)
    {
        Debug.Log("NORVEVOFlurry.HandleRenderFailed: " + inSpace);
        //Strange that we need this delay, but it was causing a crash with a black screen otherwise. 
        DelayedFunctionCaller.CallAfterDelay(0.5f, () => {
            PlatformServices.Instance.Ads.HandleVideoAdWatched(false, inSpace);
        });
        //Cache next ad - this is to do what HandlePostAdWatch does (FinishAd)
        CacheVideo();
    }
    
    /// <summary>
    /// FinishAd runs first, so post-watch handling and the next request happen before the delayed
    /// reward.
    /// </summary>
    private void HandleVideoCompleteAd(string inSpace)
    {
        Debug.Log("NORVEVOFlurry.HandleVideoCompleteAd: " + inSpace);
        //Complete ad watch
        FinishAd();
        //Give reward
        //Strange that we need this delay, otherwise the reward we give doesn't get applied
        DelayedFunctionCaller.CallAfterDelay(0.5f, () => {
            PlatformServices.Instance.Ads.HandleVideoAdWatched(true, inSpace);
        });
    }
    
    private void HandleAdClosed(string inSpace)
    {
        Debug.Log("NORVEVOFlurry.HandleAdClosed: " + inSpace);
    }
    
    private void HandleAdOpened(string inSpace)
    {
        Debug.Log("NORVEVOFlurry.HandleAdOpened: " + inSpace);
    }
    
    private void FinishAd()
    {
        Debug.Log("NORVEVOFlurry.FinishAd: " + _IsAdShowing);
        // Post-watch handling runs only when a watch started here; the next ad is requested either
        // way.
        if (_IsAdShowing) {
            PlatformServices.Instance.Ads.HandlePostAdWatch();
            _IsAdShowing = false;
        }
        CacheVideo(); //Cache the next ad
    }
    #endregion
    
    #region Convert the method params array into a dictionary for easier use and tidy code
    private Dictionary<string, string> MakeFlurryDictionaryOfParams(object[] inArgs) 
    {
        Dictionary<string, string> paramMap = new Dictionary<string, string>();
        // Reads arguments two at a time as key, then value. For example, ("Level", 3, "Item",
        // null) gives Level=3 and an empty Item. Dictionary.Add throws if a key repeats.
        for (int i = 0; i < inArgs.Length; i += 2)
        {
            object flurryValue = inArgs[i+1];
            paramMap.Add(inArgs[i].ToString(), flurryValue == null ? string.Empty : flurryValue.ToString());
        }
        return paramMap;
    }
    #endregion
}
