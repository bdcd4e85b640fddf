/*
 * Ads fronts four ordered lists of ad providers: video, static, more-apps and banner. The Add
 * methods fill these lists, and most queries walk a list in registration order and stop at the
 * first provider that answers. A rewarded video runs as a sequence. WatchVideoForItem records the
 * item and turns interstitials off, the provider calls HandlePreAdWatch to mute audio and then
 * HandlePostAdWatch to restore it, and HandleVideoAdWatched reports the outcome and clears the
 * recorded item. Static ads are shown by zone name and cached on demand when no provider is ready.
 * Static and banner ads are skipped once the player has ads removed. CheatVideoAdProvider plays
 * the provider side of the video sequence from cheat settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ads
{

    /// <summary>
    /// Outcome passed to OnVideoWatchComplete: None after a successful watch, and
    /// DidNotWatchEnoughVideo whenever the provider reports failure.
    /// </summary>
    public enum Error
    {
        None,
        DidNotWatchEnoughVideo,
    }

    /// <summary>
    /// Raised by HandleVideoAdWatched after every video, successful or not; for a success it comes
    /// after OnVideoWatchSuccessful has run.
    /// </summary>
    public event Action<Error> OnVideoWatchComplete;

    /// <summary>
    /// Raised when more-apps content is ready, either by HandleMoreAppsCached or straight away by
    /// CacheMoreApps once the cached flag is set.
    /// </summary>
    public event Action OnMoreAppsCached;

    /// <summary>
    /// Caches the two fixed locations on every registered static provider, and each name also lands
    /// in StaticAdLocationNames.
    /// </summary>
    public void CacheAllInitialAdsThatCantBeCachedAtStartup()
    {
        CacheStaticAd("sessionStart"); // We cache this after GameCenter Prompt (last prompt) has been Thrown up.
        CacheStaticAd("postLevel");
    }

    /// <summary>
    /// Holds every location or zone name passed to CacheStaticAd or ShowStaticAd, one copy of each;
    /// the getter hands out the live set itself.
    /// </summary>
    public System.Collections.Generic.HashSet<string> StaticAdLocationNames { get { return _StaticAdLocationNames; } }
    private System.Collections.Generic.HashSet<string> _StaticAdLocationNames = new System.Collections.Generic.HashSet<string>();


    /// <summary>
    /// Receives the recorded item id and daily-login flag when a video succeeds. It must be
    /// assigned before a success is reported, because HandleVideoAdWatched invokes it directly.
    /// </summary>
    public Action<string, bool> OnVideoWatchSuccessful { get; set; }

    /// <summary>
    /// ShowStaticAd clears this each time it gets past the removed-ads check; nothing shown here
    /// sets it back to true.
    /// </summary>
    public bool HasStartedGameSinceShowingAd { get; set; }

    /// <summary>
    /// We want to make sure that the game gives us a chance to show an ad at 
    /// start of a fresh new game to get some ad impressions
    /// </summary>
    public bool HasShownAdAtSessionStart { get; set; }
    
    /// <summary>
    /// Set by HandleMoreAppsCached; once true, CacheMoreApps skips the providers and raises
    /// OnMoreAppsCached at once.
    /// </summary>
    private bool _HasMoreAppsCached = false;

    public void EnsureLoaded()
    {
        // No-op right now, but wll Ad platform specific initialization here.
    }

    #region VIDEO ADS

    #region Public APIs

    /// <summary>
    /// CLIENT APIS
    /// </summary>

    public bool IsVideoAvailableForItem(ItemData inItem)
    {
        // The item is not consulted. Availability depends only on the tuning flag and on some
        // provider having a video, and the provider lookup may ask earlier providers to cache as a
        // side effect.
        if (!IsVideoAdAllowed) return false;
        
        VideoAdProvider provider = GetAvailableVideoAdProvider();
        if (provider == null) return false;
        return true;
    }

    public bool IsVideoAdAllowed
    {
        // Read on every access, so tuning changes apply to the next check.
        get { return TuningVariables.Instance.IsVideoAdAllowed; }
    }

    /// <summary>
    /// Returns the first provider, in registration order, whose video is ready, and asks each
    /// provider passed over to cache one. With providers A and B where only B is ready,
    /// A.CacheVideo runs and B is returned; when none is ready, all are asked to cache and null
    /// comes back.
    /// </summary>
    public VideoAdProvider GetAvailableVideoAdProvider()
    {
        foreach (VideoAdProvider provider in _VideoAdProviders)
        {
            if (provider.IsVideoAvailable())
            {
                return provider;
            }
            provider.CacheVideo();
        }

        return null;
    }

    /// <summary>
    /// Returns the first provider whose ad for this zone is ready, or null; unlike the video
    /// lookup, it starts no caching.
    /// </summary>
    public StaticAdProvider GetAvailableStaticAdProvider(string inZone)
    {
        foreach (StaticAdProvider provider in _StaticAdProviders)
        {
            if (provider.IsAdAvailable(inZone)) return provider;
        }

        return null;
    }

    /// <summary>
    /// Returns false without starting anything when no provider has a video or another video's
    /// reward is still recorded. Otherwise it returns true once playback has been requested, and
    /// the reward itself arrives later through HandleVideoAdWatched.
    /// </summary>
    public bool WatchVideoForItem(ItemData inItem, bool isForDailyLogin)
    {
        string debugMessage = "Watching video for " + inItem.IDString + " is for daily login: " + isForDailyLogin + " at stack trace: \n" + StackTraceUtility.ExtractStackTrace() ;
        NORVEVOCrashlytics.Log(debugMessage);
        VideoAdProvider provider = GetAvailableVideoAdProvider();
        if (provider == null) return false;


        // A non-empty recorded id means an earlier video has not reached HandleVideoAdWatched yet,
        // so a second request is refused rather than overwriting that reward.
        if (!string.IsNullOrEmpty(_RewardItemIDString))
        {
            Debug.LogError("Uhoh, trying to watch video for " + inItem.IDString + " when already watching video for " + _RewardItemIDString);
            return false;
        }

        // HandleVideoAdWatched reads these two fields back, reports them and then resets them.
        _RewardItemIDString = inItem.IDString;
        _RewardItemIsForDailyLogin = isForDailyLogin;
        SetShouldDisplayInterstitial(false); // Don't show interstitials (RevMob) immediately after watching a video.

        provider.WatchVideo();

        return true;

    }

    /// <summary>
    /// Must run before HandlePostAdWatch, which restores the listener volume and music level saved
    /// here; in the other order, HandlePostAdWatch would restore whatever was saved last.
    /// </summary>
    public void HandlePreAdWatch()
    {
        // Needed for GameCenter broadcasting.
        GameplayVideoManager.Instance.PauseRecording();
        
        _TempVolume = AudioListener.volume;
        _TempMusicLevel = PersistentPlayerData.Instance.MusicLevel;
        AudioListener.volume = 0f;
        PersistentPlayerData.Instance.TempChangeMusicLevel(0f);                 // Mute the music as well.
        UIAudioManager.Instance.HandleMusicLevelSettingChange();
        Debug.Log("Turn Off Volume For Video Ad!");
    }

    /// <summary>
    /// Undoes HandlePreAdWatch by resuming recording and putting back the saved volume and music
    /// level.
    /// </summary>
    public void HandlePostAdWatch()
    {
        GameplayVideoManager.Instance.ResumeRecording();
        
        AudioListener.volume = _TempVolume;
        PersistentPlayerData.Instance.TempChangeMusicLevel(_TempMusicLevel);
        UIAudioManager.Instance.HandleMusicLevelSettingChange();
        Debug.Log("Volume Restored After Video Ad!");
    }

    /// <summary>
    /// Final step of a video: re-enables interstitials, reports success or failure, then empties
    /// the recorded reward so WatchVideoForItem accepts the next request. inName is not used here.
    /// </summary>
    public void HandleVideoAdWatched(bool inSuccess, string inName)
    {
        SetShouldDisplayInterstitial(true); // Allow interstitials (RevMob) to show again.
        Error error = Error.None;
        NORVEVOCrashlytics.Log("Watched Video. success: " + inSuccess + " _RewardItemIDString: " + _RewardItemIDString +  " _RewardItemIsForDailyLogin: " + _RewardItemIsForDailyLogin );
        if (inSuccess)
        {
            OnVideoWatchSuccessful(_RewardItemIDString, _RewardItemIsForDailyLogin);
        }
        else
        {
            error = Error.DidNotWatchEnoughVideo;
        }

        // Runs after the success callback, so completion handlers see that callback already done;
        // the recorded item is still set at this point.
        if (OnVideoWatchComplete != null)
        {
            OnVideoWatchComplete(error);
        }

        _RewardItemIDString = string.Empty;
        _RewardItemIsForDailyLogin = false;
    }

    /// <summary>
    /// Forwards the flag to every registered static provider; WatchVideoForItem turns it off and
    /// HandleVideoAdWatched turns it back on.
    /// </summary>
    public virtual void SetShouldDisplayInterstitial(bool inShouldDisplayInterstitial)
    {
        foreach (StaticAdProvider provider in _StaticAdProviders)
        {
            provider.SetShouldDisplayInterstitial(inShouldDisplayInterstitial);
        }
    }

    #endregion Public APIs

    #endregion VIDEO ADS


    #region STATIC ADS

    #region Public APIs

    /// <summary>
    /// CLIENT APIS
    /// </summary>

    /// <summary>
    /// Chartboost will return false if we have already cached the ad. So we should be conservative in calling this method.
    /// </summary>
    public virtual bool HasCachedChartboostAd(string inLocationName)
    {
        // This version always reports no cached ad; it is virtual so a subclass can answer.
        return false;
    }

    /// <summary>
    /// Records the name and asks every static provider to cache it, whether or not one already has
    /// it.
    /// </summary>
    public void CacheStaticAd(string inLocationName)
    {
        _StaticAdLocationNames.Add(inLocationName); // This is mainly to see what the list of all static ad locationsNames look like so we can cache them upfront.
        foreach (StaticAdProvider p in _StaticAdProviders)
        {
            p.CacheAd(inLocationName);
        }
    }

    /// <summary>
    /// Does nothing when ads are removed. Otherwise it clears HasStartedGameSinceShowingAd through
    /// the PlatformServices instance rather than this object, then shows the ad from the first
    /// ready provider. When none is ready, nothing is shown on this call and the zone is cached so
    /// a later call can succeed.
    /// </summary>
    public void ShowStaticAd(string inZone)
    {
        Debug.Log("I want to show a static ad");
        if (!PersistentPlayerData.Instance.ShouldRemoveAds)
        {
            PlatformServices.Instance.Ads.HasStartedGameSinceShowingAd = false;
           
            _StaticAdLocationNames.Add(inZone); // This is mainly to see what the list of all static ad locationsNames look like so we can cache them upfront.
            StaticAdProvider provider = GetAvailableStaticAdProvider(inZone);
            if (provider != null)
            {
                provider.ShowAd(inZone);
            }
            else
            {
                Debug.Log("I have not cached interstitial for any providers so I am doing it now");
                CacheStaticAd(inZone);
            }
        }
        else
        {
            Debug.Log("But ads have been removed permanently!");
        }
    }

    public IEnumerator ShowStaticAdEventually(string inLocationName, float inDuration)
    {
        // Waits on real time, so the delay runs its full length even when Time.timeScale slows or
        // stops the game; the loop yields once per frame until the end time passes.
        float end = Time.realtimeSinceStartup + inDuration;
        while (Time.realtimeSinceStartup < end) yield return null;

        ShowStaticAd(inLocationName);
    }
    
    public bool ShowStaticAdWithProbability(float inProbability, string inLocation, float inDelay, MonoBehaviour inOwner)
    {
        // The cheat flag forces a yes. Otherwise the player must be at or past the minimum ad
        // level and pass a roll: inProbability 0.3 shows the ad on about 30% of calls, and 0 never
        // passes because Random.value is never below zero.
        bool doIt = 
            CheatManager.Instance.ShouldAlwaysShowAdWhenRequested ||
            (PersistentPlayerData.Instance.PlayerLevelIndex >= TuningVariables.Instance.MinLevelIndexForAds && UnityEngine.Random.value < inProbability);

        // The returned value says only that an ad was requested; ShowStaticAd may still show
        // nothing.
        if (doIt)
        {
            if (inDelay > 0.0f)
            {
                // A positive delay runs the wait as a coroutine on inOwner, so the ad is requested
                // only while that object keeps the coroutine running.
                inOwner.StartCoroutine(ShowStaticAdEventually(inLocation, inDelay));
            }
            else
            {
                ShowStaticAd(inLocation);
            }
        }

        return doIt;
    }

    /// <summary>
    /// True when any static provider reports its ad on screen.
    /// </summary>
    public bool IsStaticAdShowing
    {
        get
        {
            foreach (StaticAdProvider provider in _StaticAdProviders)
            {
                if (provider.IsAdShowing) return true;
            }

            return false;
        }
    }

    #endregion Public APIs

    #endregion STATIC ADS

    #region MORE APPS

    /// <summary>
    /// Gives the back press to the first provider found showing a static ad, or else to the first
    /// showing more-apps, and returns that provider's answer. Returns false when nothing is
    /// showing.
    /// </summary>
    public bool HandleBackButton()
    {
        if (IsStaticAdShowing)
        {
            foreach (StaticAdProvider provider in _StaticAdProviders)
            {
                if (provider.IsAdShowing)
                {
                    return provider.HandleStaticAdBackButton();
                }
            }
        }

        if (IsMoreAppsShowing)
        {
            foreach (MoreAppsProvider provider in _MoreAppsProviders)
            {
                if (provider.IsMoreAppsShowing)
                {
                    return provider.HandleMoreAppsBackButton();
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Tries providers in order and stops at the first that returns true; if every provider returns
    /// false, nothing is shown.
    /// </summary>
    public void ShowMoreApps()
    {
        foreach (MoreAppsProvider provider in _MoreAppsProviders)
        {
            if (provider.ShowMoreApps())
            {
                return;
            }
        }
    }

    /// <summary>
    /// True when any more-apps provider is showing.
    /// </summary>
    public bool IsMoreAppsShowing
    {
        get
        {
            foreach (MoreAppsProvider provider in _MoreAppsProviders)
            {
                if (provider.IsMoreAppsShowing) return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Only logs; nothing here retries the load.
    /// </summary>
    protected void HandleInterstitialLoadFailed(string inLocation)
    {
        Debug.Log("Interstitial at location " + inLocation + " failed to load");
    }

    /// <summary>
    /// When content is already cached, handlers get OnMoreAppsCached right away instead of waiting
    /// on the providers. Otherwise every provider is asked to cache, and the event comes later
    /// through HandleMoreAppsCached.
    /// </summary>
    public void CacheMoreApps()
    {
        if (_HasMoreAppsCached)
        {
            if (OnMoreAppsCached != null)
            {
                OnMoreAppsCached();
            }
        }
        else
        {
            foreach (MoreAppsProvider provider in _MoreAppsProviders)
            {
                provider.CacheMoreApps();
            }
        }
    }

    /// <summary>
    /// Called when caching finishes; it sets the flag so later CacheMoreApps calls answer
    /// immediately, then raises the event.
    /// </summary>
    public void HandleMoreAppsCached()
    {
        _HasMoreAppsCached = true;

        if (OnMoreAppsCached != null)
        {
            OnMoreAppsCached();
        }
    }

    #endregion MORE APPS

    #region BANNER ADS

    /// <summary>
    /// Unlike the video and static lookups, this shows a banner on every provider that has one
    /// available, not just the first; with ads removed it shows none.
    /// </summary>
    public void ShowBannerAd(BannerLocation inBannerLocation)
    {
        if (!PersistentPlayerData.Instance.ShouldRemoveAds)
        {
            
            foreach (BannerAdProvider provider in _BannerAdProviders)
            {
                if (provider.IsBannerAdAvailable())
                {
                    provider.ShowBannerAd(inBannerLocation);
                }
            }
        }
    }

    /// <summary>
    /// Hides each provider's banner that reports itself visible.
    /// </summary>
    public void HideAllBannerAds()
    {
        foreach (BannerAdProvider provider in _BannerAdProviders)
        {
            if (provider.IsBannerAdVisible())
            {
                provider.HideBannerAd();
            }
        }
    }

    /// <summary>
    /// True when any provider has a visible banner.
    /// </summary>
    public bool IsBannerAdVisible()
    {
        foreach (BannerAdProvider provider in _BannerAdProviders)
        {
            if (provider.IsBannerAdVisible())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any provider has a banner ready to show.
    /// </summary>
    public bool IsBannerAdAvailable()
    {
        foreach (BannerAdProvider provider in _BannerAdProviders)
        {
            if (provider.IsBannerAdAvailable())
            {
                return true;
            }
        }

        return false;
    }

    #endregion BANNER ADS

    #region Member Variables
    /// <summary>
    /// Item id of the video in progress; empty means none, which WatchVideoForItem requires before
    /// starting another.
    /// </summary>
    private string _RewardItemIDString = string.Empty;
    private bool _RewardItemIsForDailyLogin = false;
    /// <summary>
    /// Audio levels saved by HandlePreAdWatch for HandlePostAdWatch to restore.
    /// </summary>
    private float _TempVolume;
    private float _TempMusicLevel;
    #endregion Member Variables
     
    #region Ad Provider Management

    /// <summary>
    /// Providers are queried in the order added, so a provider added earlier wins every first-match
    /// lookup.
    /// </summary>
    public void AddVideoAdProvider(VideoAdProvider inProvider)
    {
        _VideoAdProviders.Add(inProvider);
    }

    public void AddStaticAdProvider(StaticAdProvider inProvider)
    {
        _StaticAdProviders.Add(inProvider);
    }

    public void AddMoreAppsProvider(MoreAppsProvider inProvider)
    {
        _MoreAppsProviders.Add(inProvider);
    }

    public void AddBannerAdProvider(BannerAdProvider inProvider)
    {
        _BannerAdProviders.Add(inProvider);
    }

    protected List<BannerAdProvider> _BannerAdProviders = new List<BannerAdProvider>();
    protected List<VideoAdProvider> _VideoAdProviders = new List<VideoAdProvider>();
    protected List<StaticAdProvider> _StaticAdProviders = new List<StaticAdProvider>();
    protected List<MoreAppsProvider> _MoreAppsProviders = new List<MoreAppsProvider>();

    #endregion Ad Provider Management
}

#region CheatVideoAdProvider

// Used to simulate an ad network in order to test video ads manually, rather than via server call.
public class CheatVideoAdProvider : VideoAdProvider
{
    /// <summary>
    /// Available unless the cheat marks video ads unavailable.
    /// </summary>
    public bool IsVideoAvailable()
    {
        return !CheatManager.Instance.IsVideoAdUnavailable;
    }

    public void CacheVideo() { }

    /// <summary>
    /// Mutes audio, then after the cheat delay restores it and reports the result. The delay is
    /// multiplied by Time.timeScale, so 2 seconds at a time scale of 0.5 becomes 1.
    /// </summary>
    public void WatchVideo()
    {
        PlatformServices.Instance.Ads.HandlePreAdWatch();
        DelayedFunctionCaller.CallAfterDelay(CheatManager.Instance.VideoResponseDelay * Time.timeScale, HandleAdWatched);
    }

    /// <summary>
    /// Restores audio before reporting the result. The video succeeds unless the cheat asks for
    /// failure, and no ad name is passed.
    /// </summary>
    private void HandleAdWatched()
    {
        PlatformServices.Instance.Ads.HandlePostAdWatch();
        PlatformServices.Instance.Ads.HandleVideoAdWatched(!CheatManager.Instance.ShouldVideoAdFail, string.Empty);
    }
}

#endregion
