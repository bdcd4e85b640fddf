/*
 * Holds game-wide tuning values loaded once from the TuningVariables backend data. The lazily
 * created singleton sets three defaults, then copies values from the Default block and afterwards
 * from the block named after the current platform app store. Platform values therefore override
 * Default ones, and both override the constructor's. Each value is a property with a private
 * setter, read through Instance.
 */
#define ALLOW_LOGGING

using UnityEngine;

public class TuningVariables
{
    private static TuningVariables _Instance;

    /// <summary>
    /// Defaults are set before LoadFromJSON so that loaded values replace them rather than the
    /// other way round.
    /// </summary>
    private TuningVariables()
    {
        var tuningVariablesJSON = CachedBackendDataManager.Instance.GetJSONData("TuningVariables");

        // first initialize defaults
        AchievementIncrementThreshold = 0.02f;
        AuthenticTimeUpdateThreshold = 4 * 3600; // four hours
        DailyLoginBonusTimeDeltaFromRealTimeThreshold = 72 * 3600; // three days
        
        LoadFromJSON(tuningVariablesJSON);
    }

    /// <summary>
    /// Properties given no default in the constructor start at false, zero or null unless the JSON
    /// supplies them.
    /// </summary>
    public bool AreAllItemsAlwaysUnlocked
    {
        get;
        private set;
    }

    public float ChanceOfAdOnMainMenu
    {
        get;
        private set;
    }

    public float ChanceOfAdOnWrapUp
    {
        get;
        private set;
    }

    public float ChanceOfAdAtSessionStart
    {
        get;
        private set;
    }

    public float DelayTillAdOnMainMenu
    {
        get;
        private set;
    }

    public int MinLevelIndexForAds
    {
        get;
        private set;
    }

    public int SecondsBetweenFBMessages
    {
        get;
        private set;
    }

    public int AxeCombat101LevelCutoff
    {
        get;
        private set;
    }

    public bool AreItemsLinearlyPurchased
    {
        get;
        private set;
    }

    public bool ShowPlayButtonInStore
    {
        get;
        private set;
    }

    public int FriendCeilingForLeaderboardInjection
    {
        get;
        private set;
    }

    public float MinSecondsBetweenGhostSpawns
    {
        get;
        private set;
    }

    public int SecondsBetweenGiveRezOpportunities
    {
        get;
        private set;
    }

    public int CollectableMinTileCountBetweenOffers
    {
        get;
        private set;
    }

    public int CollectableMinTileCountBetweenAcquires
    {
        get;
        private set;
    }

    public float CollectableDropRateIncreasePerTile
    {
        get;
        private set;
    }

    public int GoldPerHard
    {
        get;
        private set;
    }

    public int HardPerCollectable
    {
        get;
        private set;
    }

    public int NewGameRezTokenCount
    {
        get;
        private set;
    }

    public float ThemeChangeChanceIncreaseAmountPerSwitch
    {
        get;
        private set;
    }

    public float ThemeChangeChanceBase
    {
        get;
        private set;
    }

    public int MaximumVideosPerDay
    {
        get;
        private set;
    }

    public int MultiplayerUnlockLevel
    {
        get;
        private set;
    }

    public int BlackheartUnlockLevel
    {
        get;
        private set;
    }

    public int VideoAdResultTimeout
    {
        get;
        private set;
    }

    public int CloudConflictHardCurrencyThreshold
    {
        get;
        private set;
    }

    public bool IsVideoAdAllowed
    {
        get;
        private set;
    }

    public bool IsStaticAdAllowed
    {
        get;
        private set;
    }

    public bool IsRateAppAllowed
    {
        get;
        private set;
    }

    public bool IsIAPAllowed
    {
        get;
        private set;
    }

    public bool ShouldShowVideoAdInStore
    {
        get;
        private set;
    }

    public bool ShouldShowVideoForRez
    {
        get;
        private set;
    }
    
    public bool ShouldShowMoreApps
    {
        get;
        private set;
    }

    public bool ShouldUseAdColonyVideo
    {
        get;
        private set;
    }

    public bool ShouldUseFlurryVideo
    {
        get;
        private set;
    }

    public bool ShouldUseVungleVideo
    {
        get;
        private set;
    }

    public bool ShouldUseChartboost
    {
        get;
        private set;
    }

    public int MainMenuBetweenComboOfferCount
    {
        get;
        private set;
    }

    public string SuggestedVersion
    {
        get;
        private set;
    }
    

    public float AchievementIncrementThreshold 
    {
        get;
        private set;
    }

    public bool ShouldUseMultiplayer 
    {
        get;
        private set;
    }

    public bool ShouldShowFreeStuffMenu
    {
        get;
        private set;
    }

    public int AuthenticTimeUpdateThreshold
    {
        get;
        private set;
    }

    public int DailyLoginBonusTimeDeltaFromRealTimeThreshold
    {
        get;
        private set;
    }
    
    /// <summary>
    /// The constructor reads the cached backend data immediately, so loading happens on the first
    /// access.
    /// </summary>
    public static TuningVariables Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new TuningVariables();
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Either block may be absent and is then skipped. When both set the same value, the platform
    /// block wins; for example, 0.5 in Default and 0.2 for the platform leave 0.2.
    /// </summary>
    void LoadFromJSON(SimpleJSON.JSONClass inJSON)
    {
        SimpleJSON.JSONClass unversionedObject;
        if (inJSON.TryGetValue("Default", out unversionedObject))
        {
            JSONUtils.LoadFieldsAndPropertiesFromJSON(this, unversionedObject);
        }

        SimpleJSON.JSONClass platformObject;
        if (inJSON.TryGetValue(VersionInfo.Instance.PlatformAppStore.ToString(), out platformObject))
        {
            JSONUtils.LoadFieldsAndPropertiesFromJSON(this, platformObject);
        }
    }
}
