/*
 * Keeps the player's saved progress as a singleton that is created on first use. It holds stats,
 * item ownership and equipment, the currency bank, mission and event trackers, the tutorial stage
 * and hint timing. Construction resets everything to defaults, then reads the newer encrypted save
 * file or else the older signed one. LoadFromString rebuilds each part from a JSON object in which
 * every section is optional. Most mutators change the shared SerializedStats object, and some then
 * call Save, which builds the whole tree with GetAsJSON, passes its text to the cloud save manager
 * and queues an encrypted file write on the thread pool. Per-game results go into a GameStats
 * object that HandleNewGame replaces and that is never written out, while the IsTimeFor methods
 * pace prompts by comparing the games-played count with counters kept in the stats.
 */
#define ALLOW_LOGGING

using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

using PlatformSpecific;

/// <summary>
/// Apart from the two static file helpers, every member works on one instance. UseCloudData can
/// swap which instance the Instance property returns.
/// </summary>
public class PersistentPlayerData
{
	/// <summary>
	/// These are the keys of the top-level save object. GetAsJSON writes each of them and
	/// LoadFromString reads them back, so renaming one stops existing saves from matching that
	/// section.
	/// </summary>
	const string _VersionLabel = "Version";
	const string _ItemStatusesLabel = "ItemStatuses";
	const string _LastStartLabel = "LastStart";
	const string _LastWarmupLabel = "LastWarmup";
	const string _DeathRecordsLabel = "DeathRecords";
	const string _GiftedRezFBUsersLabel = "GiftedRezFBUsers";
	const string _StatsLabel = "Stats";
	/// <summary>
	/// This is the fixed length of _EquippedItems and the number of slot indices walked by the
	/// default and fix-up loops. Each ItemSlotType cast to int must be below it to be used as an
	/// index.
	/// </summary>
	const int _ItemSlotCount = 15;
	
    /// <summary>
    /// Load reads the old file only when the new one is absent. Save only ever writes the new file,
    /// so after one save the old file is no longer consulted.
    /// </summary>
    static string _OldFileName = "obj.lib";
    static string _NewFileName = "lol.cat";
    /// <summary>
    /// Every save is stamped with this value. LoadFromString only compares the loaded Version
    /// against 32.
    /// </summary>
    static int _LatestVersion = 4000;

    /// <summary>
    /// This flag guards against re-entry: if anything reads Instance while the constructor is still
    /// running, it gets null and an error log instead of a second, recursive construction.
    /// </summary>
    static bool _IsInitting = false;
    static PersistentPlayerData _Instance;

    public static PersistentPlayerData Instance
    {
        get
        {
            // The instance is created lazily on first access; the constructor runs Load, so the
            // first read of Instance also does the file I/O.
            if (_Instance == null)
            {
                if (_IsInitting)
                {
                    Debug.LogError("Crash and burn- can't load persistent player data while loading persistent player data... ");
                    return null;
                }
                else
                {
                    _IsInitting = true;
                    _Instance = new PersistentPlayerData();
                    // The flag is cleared only after construction returns. If the constructor
                    // throws, the flag stays set and every later access returns null.
                    _IsInitting = false;
                }
            }

            return _Instance;
        }
    }
#region start data
    /// <summary>
    /// Reset sets this to _LatestVersion and LoadFromString overwrites it from the file. It is read
    /// only to decide whether the stats, death records and item statuses sections are parsed.
    /// </summary>
    int _Version;
    public PlayerBank PlayerBank { get; private set; }
    /// <summary>
    /// "none" is the value Reset writes when no game has started. HandleGameStarted replaces it
    /// with the level name.
    /// </summary>
    public string LastStartLevel = "none";
    public string LastWarmupLevel = string.Empty;
    public bool NeedsToShowDailyLoginBonus = false;
    public MovementCompensationStyle MovementCompensationStyle;

    /// <summary>
    /// These are static, so every instance shares them. They are set by the private constructor and
    /// by the two static file helpers. An instance built from JSON depends on one of those having
    /// run before it saves.
    /// </summary>
    static string _OldFilePath, _NewFilePath;

    // the idea is that this won't be saved
    GameStats _LastGame = new GameStats();

    /// <summary>
    /// These read-only properties forward into _Stats. Reset and LoadStats replace or refill
    /// _Stats, so the properties always show the current load; for example, PlayerLevelIndex 0
    /// reports PlayerLevelNum 1.
    /// </summary>
    public int XPThisLevel { get { return _Stats.XPThisLevel; } }
    public int PlayerLevelIndex { get { return _Stats.PlayerLevelIndex; } }
    public int PlayerLevelNum { get { return _Stats.PlayerLevelIndex + 1; } }
    public bool HasVisitedRealMoneyStore { get { return _Stats.HasVisitedRealMoneyStore; } }
    public int MaxComboCount { get { return _Stats.MaxComboCount; } }
    public int GamesPlayedCount { get { return _Stats.GamesPlayedCount; } }
    public int TimesWatchedVideoToday { get { return _Stats.TimesWatchedVideoToday; } }
    public int DayOfLastVideoWatched { get { return _Stats.DayOfLastVideoWatched; } }
    public int LastDayPlayed { get { return _Stats.LastDayPlayed; } }
    public int ConsecutiveDaysPlayed { get { return _Stats.ConsecutiveDaysPlayed; } }
    public float SFXLevel { get { return _Stats.SFXLevel; } }
    public float MusicLevel { get { return _Stats.MusicLevel; } }
    public bool VideoRecordingEnabled { get { return _Stats.VideoRecordingEnabled; } }

    /// <summary>
    /// This list is indexed by (int)ItemSlotType and is kept at exactly _ItemSlotCount entries,
    /// with null marking an empty slot. Reset pads it and EquipItem only overwrites entries.
    /// </summary>
    List<ItemData> _EquippedItems = new List<ItemData>();
    /// <summary>
    /// This list holds items from multi-equip slots. Adding an item is skipped when the list
    /// already contains it, so an item appears at most once.
    /// </summary>
    List<ItemData> _PermanentBuffs = new List<ItemData>();
    /// <summary>
    /// Maps a killer name to how many times the player died to it. Only HandlePlayerDied and
    /// LoadDeathRecords change it.
    /// </summary>
    Dictionary<string, int> _DeathRecords = new Dictionary<string, int>();

    /// <summary>
    /// Maps an item id to its stored status. GetItemStatus layers the equipped lists and the
    /// unlock-all tuning flag on top of this, so read through that method rather than the
    /// dictionary.
    /// </summary>
    Dictionary<string, ItemStatus> _ItemStatuses = new Dictionary<string, ItemStatus>();
    /// <summary>
    /// Maps an item id to its upgrade level, where 0 means bought and not upgraded. Reset replaces
    /// it through AssignDefaultItemStatuses, and LoadItemLevels replaces it wholesale when the save
    /// has an ItemLevels section.
    /// </summary>
    Dictionary<string, int> _ItemLevels = null;
#endregion end data

#region constructing and loading
    /// <summary>
    /// This constructor is used only by the Instance getter. It fixes the file paths before Load,
    /// because Load needs them to find the save files.
    /// </summary>
    PersistentPlayerData()
    {
        _OldFilePath = Path.Combine(Utils.PersistentDataPath, _OldFileName);
        _NewFilePath = Path.Combine(Utils.PersistentDataPath, _NewFileName);
        // Only this constructor reads Application.genuine. Instances built from a JSON string keep
        // IsGenuine false.
        IsGenuine = Application.genuine;
        Load();
    }

    /// <summary>
    /// Builds a separate instance from JSON text, for example cloud data, without touching files or
    /// the singleton. Reset runs first so that any section missing from the text keeps its default.
    /// </summary>
    public PersistentPlayerData(string inJSON)
    {
        Reset();
        LoadFromString(inJSON);
    }
#endregion constructing and loading

#region properties

    /// <summary>
    /// Reset replaces each of these trackers with a fresh object, and LoadFromString replaces it
    /// again when its section is present in the save.
    /// </summary>
    public SentMessageTracker SentMessageTracker { get; private set; }
    public AccountData AccountData { get; private set; }
    public EventTileTracker EventTileTracker { get; private set; }
    public MissionDataTracker MissionDataTracker { get; private set; }
    public PermaRecord PermaRecord { get; private set; }
    public AchievementTracker AchievementTracker { get; private set; }
    public CloudSaveMetaData CloudSaveMetaData { get; private set; }
    public DailyLoginTracker DailyLoginTracker { get; private set; }

    public override string ToString()
    {
        StringBuilder b = new StringBuilder();
        b.Append("PlayerLevelNum: ");
        b.Append(PlayerLevelNum);
        b.Append(" XP: ");
        b.Append(XPThisLevel);
        b.AppendLine();
        b.Append(" Equipement: ");
        b.Append(ItemUtils.GetEquippedString(this));
        b.AppendLine();
        b.Append(" Bank: ");
        b.Append(PlayerBank.ToString());
        return b.ToString();
    }


    /// <summary>
    /// True once the "Mammoth" event is unlocked at the current level and the event tile tracker
    /// has never counted a use of it.
    /// </summary>
    public bool ShouldForceMammoth 
    {
        get
        {
            return PlayerLevelManager.Instance.IsEventUnlockedAtLevel("Mammoth", PlayerLevelIndex) 
                && EventTileTracker.GetUseCount("Mammoth") == 0;
        }
    }

    /// <summary>
    /// The tutorial stage is stored as an int in _Stats. Every set sends an analytics event and
    /// saves immediately, even when the value has not changed.
    /// </summary>
    public TutorialStage TutorialStage
    {
        get { return (TutorialStage)_Stats.TutorialStage; }
        set 
        {
            _Stats.TutorialStage = (int)value;
            Analytics.Instance.SendEvent("Reached Tutorial Stage", "Stage", value.ToString(), "Level", PersistentPlayerData.Instance.PlayerLevelNum);
            Save();
        }
    }

    /// <summary>
    /// The cheat flag that always shows ads takes priority. Otherwise ads are removed once the
    /// account has a good transaction or "GoldDoubler3" is owned or equipped.
    /// </summary>
    public bool ShouldRemoveAds
    {
        get 
        { 
            return !CheatManager.Instance.ShouldAlwaysShowAdWhenRequested 
                && (AccountData.HasGoodTransactions 
                || GetItemStatus("GoldDoubler3") >= ItemStatus.Owned);

        }
    }

    /// <summary>
    /// Slot numbers at or above the list length give null instead of throwing; an empty slot inside
    /// the range also gives null.
    /// </summary>
    public ItemData GetEquippedItem(ItemSlotType inSlotType)
    {
        return (int)inSlotType < _EquippedItems.Count ? _EquippedItems[(int)inSlotType] : null;
    }

    /// <summary>
    /// Builds a new list from the stored statuses, keeping every id whose status is at or above
    /// Owned. Equipped items are included because EquipItem also writes Equipped into the
    /// dictionary.
    /// </summary>
    public List<string> OwnedItemIds
    {
    	get
    	{
			List<string> lIdList = new List<string>();
			foreach(KeyValuePair<string, ItemStatus> pair in _ItemStatuses)
			{
            	if(pair.Value >= ItemStatus.Owned)
            	{
					lIdList.Add(pair.Key);
            	}
			}
			return lIdList;
    	}
    }
    
    /// <summary>
    /// Membership in the equipped slots or the permanent buffs wins over the stored value, so an
    /// item in either list reports Equipped whatever the dictionary says.
    /// </summary>
    public ItemStatus GetItemStatus(string inIDString)
    {
        for (int i = 0; i < _EquippedItems.Count; i++)
        {
            if (_EquippedItems[i] != null && _EquippedItems[i].IDString == inIDString)
            {
                return ItemStatus.Equipped;
            }
        }
        for (int i = 0; i < _PermanentBuffs.Count; i++)
        {
            if (_PermanentBuffs[i] != null && _PermanentBuffs[i].IDString == inIDString)
            {
                return ItemStatus.Equipped;
            }
        }

        ItemStatus result;
        // An unknown id reports Locked. A stored Locked reports ForSale when the tuning flag
        // unlocks all items, although the stored value itself is not changed.
        if (_ItemStatuses.TryGetValue(inIDString, out result))
        {
            if (result == ItemStatus.Locked && TuningVariables.Instance.AreAllItemsAlwaysUnlocked)
            {
                return ItemStatus.ForSale;
            }
            else
            {
                return result;
            }
        }
        else
        {
            return ItemStatus.Locked;
        }
    }

#endregion properties

#region interface


    /// <summary>
    /// Spends the tokens by adding a negative amount, and marks that the player has resurrected at
    /// least once. It does not save.
    /// </summary>
    public void PayForResurrection(int inTokens)
    {
        _Stats.HasResurrected = true;
        PlayerBank.AddCurrency(CurrencyType.Rez, -inTokens);
    }

    public void SetHasSeenIntroFacebookPopup()
    {
        _Stats.HasSeenIntroFacebookPopup = true;
        Save();
    }

    public void SetVideoRecordingEnabled(bool inVideoRecordingEnabled)
    {
        _Stats.VideoRecordingEnabled = inVideoRecordingEnabled;
        Save();
    }

    /// <summary>
    /// Changes the volume without saving. Any later Save from another path still writes this value,
    /// because it lives in _Stats.
    /// </summary>
    public void TempChangeMusicLevel(float inMusicLevel)
    {
        _Stats.MusicLevel = inMusicLevel;
    }

    public void ChangeMusicLevel(float inMusicLevel)
    {
        _Stats.MusicLevel = inMusicLevel;
        Save();
    }

    public void HandleSFXLevelChanged(float inSFXLevel)
    {
        _Stats.SFXLevel = inSFXLevel;
        Save();
    }

    /// <summary>
    /// Only sets the flag, without saving; it reaches disk with the next Save.
    /// </summary>
    public void HandleVisitedRealMoneyStore()
    {
        _Stats.HasVisitedRealMoneyStore = true;
    }

    /// <summary>
    /// Updates a daily streak through the two ref arguments, using the UTC day of the year. For
    /// example, last 100 and today 101 adds one, today 103 resets the streak to 1, and today 100
    /// leaves it unchanged. With last 0, a first call on day 50 sets the streak to 1.
    /// </summary>
    public void UpdateConsecutiveDays(ref int inLastDayPlayed, ref int inDaysPlayed)
    {
        System.DateTime dateTimeNow = System.DateTime.UtcNow;
        int day = dateTimeNow.DayOfYear;
        // Handles the year wrap: a last day of 365 or 366 followed by day 1 continues the streak.
        // A last day of 364 followed by day 1 matches no branch, so the count is kept.
        if (inLastDayPlayed >= 365 && day == 1)
        {
            inDaysPlayed++;
        }
        else if (inLastDayPlayed + 1 == day)
        {
            inDaysPlayed++;
        }
        else if (day - inLastDayPlayed >= 2)
        {
            inDaysPlayed = 1;
        }
        inLastDayPlayed = day;
    }


    /// <summary>
    /// Uses local time rather than UTC. It resets the legacy login fields that DailyLoginTracker is
    /// built from when a save has no tracker section.
    /// </summary>
    public void ForceResetLoginDays()
    {
        System.DateTime dateTimeNow = DateTime.Now;
        _Stats.LastLoginDay = dateTimeNow.DayOfYear;
        _Stats.ConsectutiveLoginDays = 1;
    }

    /// <summary>
    /// A null or empty killer is ignored entirely, so neither LastKiller nor the counts change. A
    /// first death to a killer creates its entry at 0 and then raises it to 1.
    /// </summary>
    public void HandlePlayerDied(string inKiller)
    {
        if (!string.IsNullOrEmpty(inKiller))
        {
            _Stats.LastKiller = inKiller;
            if (!_DeathRecords.ContainsKey(inKiller))
            {
                _DeathRecords.Add(inKiller, 0);
            }
            _DeathRecords[inKiller]++;
        }
    }

    /// <summary>
    /// Each game start runs the streak update on the played-days pair in _Stats. Several starts on
    /// the same day leave the streak unchanged.
    /// </summary>
    public void HandleGameStarted(string inLevelName)
    {
        LastStartLevel = inLevelName;
        UpdateConsecutiveDays(ref _Stats.LastDayPlayed, ref _Stats.ConsecutiveDaysPlayed);
    }

    /// <summary>
    /// Only a strictly greater count replaces the record, and that also flags the current game as
    /// having beaten it.
    /// </summary>
    public void RecordCombo(Combo inCombo)
    {
        if (inCombo.Count > _Stats.MaxComboCount)
        {
            _Stats.MaxComboCount = inCombo.Count;
            _LastGame.DidBeatMaxComboCount = true;
        }
    }

    /// <summary>
    /// Folds one finished run into the lifetime records and sets the matching flags on the current
    /// GameStats. It does not save.
    /// </summary>
    public void RecordLastGame(Player inPlayer)
    {
        RecordScore((long)inPlayer.Score);
        RecordDistance(inPlayer.DistanceTravelled);
        RecordPermaRecord(inPlayer.PermaRecord);
    }

    public void RecordFood(Food inFood)
    {
        if (inFood.FoodType == FoodType.Ham)
        {
            _Stats.HamCount++;
            _LastGame.HamCount++;
        }
    }

    public void RecordBoomShroom()
    {
        _Stats.BoomShroomCount++;
        _LastGame.BoomShroomCount++;
    }

    /// <summary>
    /// A lower rank number is better. For example, a previous rank of 10000 and a new rank of 50
    /// flags a move up, and 50 becomes the stored previous rank.
    /// </summary>
    public void RecordNewRankOnLeaderboard(int inRank)
    {
        _LastGame.DidMoveUpOnLeaderboard = inRank < PersistentPlayerData.Instance.PreviousRankOnLeaderboard;
        PersistentPlayerData.Instance.PreviousRankOnLeaderboard = inRank;
    }

    /// <summary>
    /// Returns true and sets the game's flag only when the score is strictly above the stored high
    /// score.
    /// </summary>
    bool RecordScore(long inScore)
    {
        if (inScore > _Stats.HighScore)
        {
            _Stats.HighScore = inScore;
            _LastGame.DidBeatHighScore = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raises the stored high score without touching the current game's flags.
    /// </summary>
    public void ReportHighScore(long inScore)
    {
        if (inScore > _Stats.HighScore)
        {
            _Stats.HighScore = inScore;
        }
    }

    void RecordDistance(float inDistance)
    {
        if (inDistance > _Stats.MaxDistance)
        {
            _Stats.MaxDistance = inDistance;
            _LastGame.DidBeatMaxDistance = true;
        }
    }

    /// <summary>
    /// The kill record compares only this run's total. The run's record is then merged into the
    /// cumulative PermaRecord whether or not it set a record.
    /// </summary>
    void RecordPermaRecord(PermaRecord inPermaRecord)
    {
        int lastGameKillCount = inPermaRecord.TotalKillCount;
        if (lastGameKillCount > _Stats.MaxKillCount)
        {
            _Stats.MaxKillCount = lastGameKillCount;
            _LastGame.DidBeatMaxKillCount = true;
        }
        PermaRecord.AddInPermaRecord(inPermaRecord);
    }

    /// <summary>
    /// Call this at the start of a run. Otherwise flags and counts from the previous run carry into
    /// the next results.
    /// </summary>
    public void HandleNewGame()
    {
        _LastGame = new GameStats();
    }

    /// <summary>
    /// XP only accumulates here. Levelling up is a separate call to IncrementLevel.
    /// </summary>
    public void AddXP(int inXP)
    {
        _Stats.XPThisLevel += inXP;
    }

    /// <summary>
    /// XP is reset to 0 rather than reduced, so any XP above the level threshold is dropped.
    /// </summary>
    public void IncrementLevel()
    {
        _Stats.XPThisLevel = 0;
        _Stats.PlayerLevelIndex++;

        Analytics.Instance.SendEvent("Raised Level",
            "Level", PersistentPlayerData.Instance.PlayerLevelNum,
            "GamesPlayedCount", Analytics.GetBinnedSmallValue(_Stats.GamesPlayedCount));
    }

    public void IncrementGamesPlayedCount()
    {
        _Stats.GamesPlayedCount++;
    }

    public void IncrementBushesDestroyed()
    {
        _Stats.BushesDestroyed++;
    }

    public void IncrementRocksDestroyed()
    {
        _Stats.RocksDestroyed++;
    }

    public int BushesDestroyed { get { return _Stats.BushesDestroyed; } }
    
    public int RocksDestroyed { get { return _Stats.RocksDestroyed; } }

    public long HighScore { get { return _Stats.HighScore; } }

    /// <summary>
    /// The ids are collected first because changing a dictionary value while enumerating it throws
    /// InvalidOperationException.
    /// </summary>
    public void UnlockAllItems()
    {
        List<string> lItemsToUnlockList = new List<string>();
        foreach(KeyValuePair<string, ItemStatus> pair in _ItemStatuses)
        {
            if(pair.Value == ItemStatus.Locked)
            {
                lItemsToUnlockList.Add(pair.Key);
            }
        }

        foreach(string lItemId in lItemsToUnlockList)
        {
            _ItemStatuses[lItemId] = ItemStatus.NewlyUnlocked;
        }
    }

    /// <summary>
    /// Buys an item at level 0: it charges the level-0 cost, records Owned and level 0, equips the
    /// item, raises the tutorial stage to at least 1, notes the games count and saves. The purchase
    /// is refused with an error log if the item is already owned or cannot be afforded.
    /// </summary>
    public void BuyItem(ItemData inItem, CurrencyOption inCurrencyOption)
    {
        int level = GetItemLevel(inItem);
        if (level == -1 && GetItemStatus(inItem.IDString) < ItemStatus.Owned)
        {
            CurrencyCollection cost = inItem.GetCostForLevel(0);
            if (PlayerBank.CanAfford(cost, inCurrencyOption))
    	    {
                PlayerBank.SubtractCurrency(cost, inCurrencyOption);
                
                // Owned is written before EquipItem runs. EquipItem then overwrites it with
                // Equipped and demotes any item already in the slot to Owned.
                _ItemStatuses[inItem.IDString] = ItemStatus.Owned;
                _ItemLevels[inItem.IDString] = 0;

                if (inCurrencyOption == CurrencyOption.Soft)
                {
                    Analytics.Instance.SendEvent("Bought Item",
                        "Level", PersistentPlayerData.Instance.PlayerLevelNum,
                        "Item", inItem.IDString);
                }
                else
                {
                    Analytics.Instance.SendEvent("Bought Item With Hard",
                        "Level", PersistentPlayerData.Instance.PlayerLevelNum,
                        "Item", inItem.IDString);
                }
                EquipItem(inItem);
                // This raises the stage straight through _Stats, so the TutorialStage setter's
                // analytics event and extra save are skipped.
                if(_Stats.TutorialStage < 1)
                {
                    _Stats.TutorialStage = 1;
                }
                _Stats.LastBoughtItemGamesPlayedCount = _Stats.GamesPlayedCount;
                Save();
            }
            else
            {
                Debug.LogError("PersistentPlayerData was told to BuyItem " + inItem.IDString + " with currency " + inCurrencyOption + " when player could not afford it.");
            }
        }
        else
        {
            Debug.LogError("Tried to buy " + inItem.IDString + " but you already own it at level " + level);
        }
    }

    /// <summary>
    /// Raises an owned item by one level after charging the cost of that next level. Unowned items,
    /// levels without a cost and unaffordable costs are refused with an error log.
    /// </summary>
    public void UpgradeItem(ItemData inItem, CurrencyOption inCurrencyOption)
    {
        int currentLevel = GetItemLevel(inItem);
        if (currentLevel >= 0)
        {
            int nextLevel = currentLevel + 1;
            CurrencyCollection cost = inItem.GetCostForLevel(nextLevel);
            // A null cost for the next level means the item is at its top level.
            if (cost != null)
            {
                if (PlayerBank.CanAfford(cost, inCurrencyOption))
                {
                    PlayerBank.SubtractCurrency(cost, inCurrencyOption);
                
                    _ItemLevels[inItem.IDString] = nextLevel;

                    Analytics.Instance.SendEvent(inCurrencyOption == CurrencyOption.Hard ? "Upgraded Item With Hard" : "Upgraded Item", 
                        "Level", PersistentPlayerData.Instance.PlayerLevelNum,
                        "Item", inItem.IDString,
                        "To Level", nextLevel);

                    Save();
                }
                else
                {
                    Debug.LogError("PersistentPlayerData was told to UpgradeItem " + inItem.IDString + " with currency " + inCurrencyOption + " when player could not afford it.");
                }
            }
            else
            {
                Debug.LogError("PersistentPlayerData was told to UpgradeItem " + inItem.IDString + " when it was at max level");
            }
        }
        else
        {
            Debug.LogError("Tried to upgrade " + inItem.IDString + " but you don't own it at all");
        }
    }

    public int GetItemLevel(ItemData inItem)
    {
        return GetItemLevel(inItem.IDString);
    }

    /// <summary>
    /// Returns -1 for anything not owned or equipped.
    /// </summary>
    public int GetItemLevel(string inItemId)
    {
        int itemLevel = -1;
        if (GetItemStatus(inItemId) >= ItemStatus.Owned)
        {
            itemLevel = 0;
            // For an owned item, TryGetValue writes 0 when no level is stored, so an item owned
            // from the defaults reports level 0 without an entry.
            _ItemLevels.TryGetValue(inItemId, out itemLevel);
        }
        return itemLevel;
    }

    /// <summary>
    /// Slot behaviour decides what equipping means: a single-equip slot swaps out its occupant,
    /// while the multi-equip behaviours add the item to the permanent buffs. Any other behaviour
    /// changes nothing.
    /// </summary>
    public void EquipItem(ItemData inItem)
    {
        ItemSlotInfo itemSlotInfo = ItemManager.Instance.GetItemSlotInfo(inItem.ItemSlotType);
        if (itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.SingleEquipped)
        {
            // The slot index must be below _ItemSlotCount, or the list indexer throws.
            int slotIndex = (int)inItem.ItemSlotType;
            ItemData itemInThatSlot = _EquippedItems[slotIndex];
            // The outgoing item falls back to Owned. If it is the same item being equipped, the
            // next line sets it back to Equipped.
            if (itemInThatSlot != null)
            {
                _ItemStatuses[itemInThatSlot.IDString] = ItemStatus.Owned;
            }

            _ItemStatuses[inItem.IDString] = ItemStatus.Equipped;
            _EquippedItems[slotIndex] = inItem;
        }
        else if (itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.MultiEquippedAlways || itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.MultiEquipped)
        {
            if(!_PermanentBuffs.Contains(inItem))
            {
                _PermanentBuffs.Add(inItem);
            }
            _ItemStatuses[inItem.IDString] = ItemStatus.Equipped;
        }
        
    }

    void SetAllItemsLessThanItemAsOwned(ItemData inItem)
    {
        List<ItemData> lItems = ItemManager.Instance.GetItemsForSlot(inItem.ItemSlotType);
        for(int i=0; i<lItems.Count; i++)
        {
            ItemData lCurrentItem = lItems[i];
            if(lCurrentItem == inItem)
            {
                return;
            }
            else if(_ItemStatuses[lCurrentItem.IDString] < ItemStatus.Owned)
            {
                _ItemStatuses[lCurrentItem.IDString] = ItemStatus.Owned;
            }
        }
    }

    /// <summary>
    /// The first view of a newly unlocked item moves it to ForSale. Any other status is left
    /// unchanged.
    /// </summary>
    public void HandleSeenItem(ItemData inItem)
    {
        if(GetItemStatus(inItem.IDString) == ItemStatus.NewlyUnlocked)
        {
            _ItemStatuses[inItem.IDString] = ItemStatus.ForSale;
        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an id with no stored status. Only
    /// Locked becomes NewlyUnlocked, but the item is added to the current game's unlock list in
    /// every case.
    /// </summary>
    public void UnlockItem(string inIDString)
    {
        if (_ItemStatuses[inIDString] == ItemStatus.Locked)
        {
            _ItemStatuses[inIDString] = ItemStatus.NewlyUnlocked;
        }
        LastGame.ItemsUnlocked.Add(ItemManager.Instance.GetItemByID(inIDString));
    }

    /// <summary>
    /// Stamps the games count used by the mission-skip hint spacing, counts the mission for this
    /// run and saves.
    /// </summary>
    public void HandleMissionCompleted(ActiveMissionData inAMD)
    {
        _Stats.LastMissionBeatenGamesPlayedCount = _Stats.GamesPlayedCount;
        _LastGame.MissionBeatenCount++;
        Save();
    }

    /// <summary>
    /// Replaces the singleton with the given instance and saves it. The save writes to the shared
    /// static path and also pushes the data back to the cloud.
    /// </summary>
    public void UseCloudData(PersistentPlayerData inData)
    {
        _Instance = inData;
        _Instance.Save();   
    }
#endregion interface
#region load/save
    /// <summary>
    /// The paths are recomputed here so this works before the singleton has ever been constructed.
    /// </summary>
    public static void DeleteNormalSaveFile()
    {
        _OldFilePath = Path.Combine(Utils.PersistentDataPath, _OldFileName);
        if (File.Exists(_OldFilePath))
        {
            Debug.Log("Deleting file: " + _OldFilePath);
            File.Delete(_OldFilePath);
        }
        _NewFilePath = Path.Combine(Utils.PersistentDataPath, _NewFileName);
        if (File.Exists(_NewFilePath))
        {
            Debug.Log("Deleting file: " + _NewFilePath);
            File.Delete(_NewFilePath);
        }
    }

    public static bool HasNormalSaveFile()
    {
        _OldFilePath = Path.Combine(Utils.PersistentDataPath, _OldFileName);
        if (File.Exists(_OldFilePath)) return true;
        _NewFilePath = Path.Combine(Utils.PersistentDataPath, _NewFileName);
        if (File.Exists(_NewFilePath)) return true;
        return false;
    }

    /// <summary>
    /// Reset runs first, so a missing, unreadable or rejected file leaves the defaults in place.
    /// When neither file exists, LoadFromString and its mission and tutorial post-steps do not run.
    /// </summary>
    void Load()
    {
        Reset();
        Debug.Log("Loading Persistent Player Data!!!!!!!!!!!!!!!!!!!!!!!");

        if (File.Exists(_NewFilePath))
        {
            byte[] lFileData = Utils.ReadAllBytes(_NewFilePath);
            // The new file is decrypted with the per-device save key and then parsed.
            string lString = DataSigner.Instance.DecryptBytesToString(lFileData, PersonalIdentifier.Instance.SaveKey);
            LoadFromString(lString);
        }
        else if (File.Exists(_OldFilePath))
        {
            // In the old file, the first line holds the signature and everything after it holds
            // the JSON text.
            StreamReader v_FileIn = new StreamReader(_OldFilePath);
            string hmac1 = v_FileIn.ReadLine();
            string jsonString = v_FileIn.ReadToEnd();
            v_FileIn.Close();

            string recomputedHMAC = DataSigner.Instance.GetHMAC1ForData(jsonString);
            // On a signature mismatch, the old data is discarded and the defaults from Reset
            // remain.
            if (hmac1 != recomputedHMAC)
            {
                Debug.Log("uhoh, signature doesn't match!");
                Analytics.Instance.SendEvent("Save file signature on old file didn't match!"); 
            }
            else
            {
                LoadFromString(jsonString);
            }
        }

        // The editor-only cheat sets the tutorial stage after loading, so it wins over the saved
        // value.
        if (Application.isEditor 
            && CheatManager.Instance.OverrideTutorialStage != TutorialStage.INVALID)
        {
            _Stats.TutorialStage = (int)CheatManager.Instance.OverrideTutorialStage;
        }
    }

    /// <summary>
    /// Each section is applied only when present, so sections missing from older saves keep the
    /// values set by Reset.
    /// </summary>
    void LoadFromString(string inStringData)
    {
        JSONClass mainjson = JSON.Parse(inStringData, "PersistentPlayerData") as JSONClass;
        // Input that does not parse to a JSON object skips all section loading, but the mission
        // and tutorial steps at the end still run.
        if (mainjson != null)
        {
            _Version = mainjson[_VersionLabel].AsInt;
            // Saves whose Version is below 32 skip the stats, death records and item statuses
            // sections.
            if (_Version >= 32)
            {
                LastStartLevel = (string)mainjson[_LastStartLabel];
                // Stats must load before item statuses, because LoadItemStatuses reads
                // PlayerLevelNum from _Stats to promote Locked items. They must also load before
                // the legacy bank and login-tracker fallbacks below, which read _Stats.
                LoadStats(mainjson[_StatsLabel].AsObject);
                LoadDeathRecords(mainjson[_DeathRecordsLabel].AsObject);
                LoadItemStatuses(mainjson[_ItemStatusesLabel].AsObject);
            }

            // When the key is absent the field becomes empty, not the "none" that Reset gives it.
            if (!mainjson.TryGetValue(_LastWarmupLabel, out LastWarmupLevel))
            {
                LastWarmupLevel = string.Empty;
            }

            JSONClass json;
            // The older mission sections feed the tracker created by Reset. A later
            // MissionDataTracker section replaces that whole tracker, which drops what these calls
            // loaded.
            if (mainjson.TryGetValue("Progress", out json))
            {
                LoadProgress(json);
            }
            if (mainjson.TryGetValue("CumulativeMissions", out json))
            {
                MissionDataTracker.LoadOldStyleCumulativeMissionData(json);
            }

            if (mainjson.TryGetValue("CumulativeMissionsActivationTimes", out json))
            {
                MissionDataTracker.LoadOldStyleCumulativeMissionActivationDayData(json);
            }

            if (mainjson.TryGetValue("MissionDataTracker", out json))
            {
                MissionDataTracker = new MissionDataTracker(json);
            }

            if (mainjson.TryGetValue("UserSagaData", out json))
            {
                _UserSagaData = new UserSagaData(json);
            }

            if (mainjson.TryGetValue("SentMessageTracker", out json))
            {
                SentMessageTracker = new SentMessageTracker(json);
            }

            if (mainjson.TryGetValue("AccountData", out json))
            {
                AccountData = new AccountData(json);
            }

            if (mainjson.TryGetValue("EventTileTracker", out json))
            {
                EventTileTracker = new EventTileTracker(json);
            }

            if (mainjson.TryGetValue("PlayerBank", out json))
            {
                PlayerBank = new PlayerBank(json);
            }
            else
            {
                // Saves without a PlayerBank section rebuild it from the legacy coin and token
                // counts in the stats.
                CreatePlayerBankFromLegacyData();
            }
            if (mainjson.TryGetValue("PermaRecord", out json))
            {
                PermaRecord = new PermaRecord(json);
            }
            if (mainjson.TryGetValue("AchievementTracker", out json))
            {
                AchievementTracker = new AchievementTracker(json);
            }
            if (mainjson.TryGetValue("ItemLevels", out json))
            {
                LoadItemLevels(json);
            }
            if (mainjson.TryGetValue("CloudSaveMetaData", out json))
            {
                CloudSaveMetaData = new CloudSaveMetaData(json);
            }
            if (mainjson.TryGetValue("DailyLoginTracker", out json))
            {
                DailyLoginTracker = new DailyLoginTracker(json);
            }
            else
            {
                // Saves without a tracker section seed it from the legacy login fields in the
                // stats.
                DailyLoginTracker = new DailyLoginTracker(_Stats.LastLoginDay, _Stats.ConsectutiveLoginDays);
            }
        }
        // Missions are filled once the player is at level 3 or above, and cheat adjustments run on
        // every load.
        if (PlayerLevelNum >= 3)
        {
            MissionDataTracker.FillUpMissions();
        }
        MissionDataTracker.AdjustForCheats();

        // Tutorial stage 4 or later always implies the player has resurrected.
        if (_Stats.TutorialStage >= 4)
        {
            _Stats.HasResurrected = true;
        }

    }

    /// <summary>
    /// Saves both ways: the JSON text goes to the cloud save manager straight away, and the
    /// encrypted local file is written later on a thread-pool thread. The cheat flag skips both.
    /// </summary>
    public void Save()
    {
        NORVEVOCrashlytics.Log("Saving at " + StackTraceUtility.ExtractStackTrace());
    	if(CheatManager.Instance.ShouldIgnoreSave) { return; }

        // The tree is built on the calling thread, so the worker only converts it to text,
        // encrypts it and writes it.
        JSONNode json = GetAsJSON();
        
        // The worker reads SaveKey, so the identifier is loaded here on the calling thread first.
        PersonalIdentifier.Instance.EnsureLoaded();
        
        PlatformServices.Instance.CloudSaveManager.SaveData(json.ToString());

        ThreadPool.QueueUserWorkItem(new WaitCallback(SaveJSONToPlayerFile), json);
    }

    public JSONNode GetAsJSON()
    {
        JSONNode mainjson = new JSONClass();

        // The version is always written as _LatestVersion. Item statuses and death counts are
        // written as strings.
        mainjson[_VersionLabel] = _LatestVersion.ToString();
        mainjson[_LastStartLabel] = LastStartLevel.ToString();
        mainjson[_ItemStatusesLabel] = MakeNodeOfItemStatuses();
        mainjson["ItemLevels"] = MakeNodeOfItemLevels();
        mainjson[_LastWarmupLabel] = LastWarmupLevel.ToString();
        
        mainjson[_StatsLabel] = MakeNodeOfStats();
        mainjson[_DeathRecordsLabel] = MakeNodeOfDeathRecords();
        mainjson["UserSagaData"] = _UserSagaData.GetAsJSON();
        mainjson["SentMessageTracker"] = SentMessageTracker.GetAsJSON();
        mainjson["MissionDataTracker"] = MissionDataTracker.GetAsJSON();
        mainjson["AccountData"] = AccountData.GetAsJSON();
        mainjson["EventTileTracker"] = EventTileTracker.GetAsJSON();
        mainjson["PlayerBank"] = PlayerBank.GetAsJSON();
        mainjson["PermaRecord"] = PermaRecord.GetAsJSON();
        mainjson["AchievementTracker"] = AchievementTracker.GetAsJSON();
        // A new CloudSaveMetaData is written here, not the instance held in the property.
        mainjson["CloudSaveMetaData"] = new CloudSaveMetaData().GetAsJSON();
        mainjson["DailyLoginTracker"] = DailyLoginTracker.GetAsJSON();

        return mainjson;
    }

    /// <summary>
    /// This is the thread-pool callback; its argument must be the JSONNode that Save queued.
    /// </summary>
    public void SaveJSONToPlayerFile(object inPlayerData)
    {
        // Locking the instance stops two queued saves of the same instance from writing the file
        // at the same time.
        lock (this)
        {
            JSONNode playerData = (JSONNode)inPlayerData;
            string json = playerData.ToString();
            byte[] encrypted = DataSigner.Instance.EncryptStringToBytes(json, PersonalIdentifier.Instance.SaveKey);

            Utils.WriteAllBytes(_NewFilePath, encrypted);
        }
    }
#endregion load/save

    /// <summary>
    /// Rebuilds every part to new-player defaults. It also resets the tile set name in
    /// StartLevelManager.
    /// </summary>
    public void Reset()
    {
        _Stats = new SerializedStats();
        _UserSagaData = new UserSagaData();
        _Version = _LatestVersion;
        _EquippedItems.Clear();
        _PermanentBuffs.Clear();
        // The list is padded to the full slot count so that AssignDefaultItemStatuses and
        // EquipItem can index any slot.
        while (_EquippedItems.Count < _ItemSlotCount)
        {
            _EquippedItems.Add(null);
        }
        // _ItemStatuses is not cleared. Each item listed for a slot gets its default status again,
        // while ids outside those lists keep whatever they held.
        AssignDefaultItemStatuses();
        LastStartLevel = "none";
        LastWarmupLevel = "none";

        SentMessageTracker = new SentMessageTracker();
        MissionDataTracker = new MissionDataTracker();
        AccountData = new AccountData();
        EventTileTracker = new EventTileTracker();
        StartLevelManager.Instance.ResetTileSetName();
        PlayerBank = new PlayerBank();
        // A new bank starts with the tuned number of Rez tokens. A later PlayerBank section or the
        // legacy fallback replaces this bank.
        PlayerBank.AddCurrency(CurrencyType.Rez, TuningVariables.Instance.NewGameRezTokenCount);
        PermaRecord = new PermaRecord();
        AchievementTracker = new AchievementTracker();
        // Set this here so it doesnt happen in a thread.
        CloudSaveMetaData = new CloudSaveMetaData();
        DailyLoginTracker = new DailyLoginTracker();
    }

    /// <summary>
    /// Unless the cheat allows unlimited videos, the daily count rolls over when the stored day
    /// differs from today's local day. For example, with a limit of 3 and 3 watched yesterday, the
    /// counters reset and this returns true.
    /// </summary>
    public bool CanWatchVideoForItem(ItemData inItem)
    {
        if (CheatManager.Instance.ShouldAllowUnlimitedVideoAds)
        {
            return true;
        }
        int day = System.DateTime.Now.DayOfYear;
        if (day != DayOfLastVideoWatched)
        {
            _Stats.DayOfLastVideoWatched = 0;
            _Stats.TimesWatchedVideoToday = 0;
        }
        return TimesWatchedVideoToday < TuningVariables.Instance.MaximumVideosPerDay;
    }

    /// <summary>
    /// Records one watch and the local day it happened on. CanWatchVideoForItem compares that day
    /// to decide when to reset the count.
    /// </summary>
    public void ReportWatchedVideoForItem(ItemData inItem)
    {
        int day = System.DateTime.Now.DayOfYear;
        _Stats.TimesWatchedVideoToday++;
        _Stats.DayOfLastVideoWatched = day;
    }

    /// <summary>
    /// Moves positive legacy balances into a new bank and zeroes them, so a later save does not
    /// carry them twice. Because SerializedStats starts ResurrectionTokenCount at 5, a legacy save
    /// that never stored it gains 5 Rez.
    /// </summary>
    void CreatePlayerBankFromLegacyData()
    {
        PlayerBank = new PlayerBank();
        if (_Stats.CoinCount > 0)
        {
            PlayerBank.AddCurrency(CurrencyType.Gold, _Stats.CoinCount);
            _Stats.CoinCount = 0;
        }
        if (_Stats.ResurrectionTokenCount > 0)
        {
            PlayerBank.AddCurrency(CurrencyType.Rez, _Stats.ResurrectionTokenCount);
            _Stats.ResurrectionTokenCount = 0;
        }
    }


    /// <summary>
    /// Older saves kept active and completed missions here. Each array is passed to the mission
    /// tracker only when it is present.
    /// </summary>
    void LoadProgress(JSONClass inNode)
    {
        JSONArray arr;
        if (inNode.TryGetValue("ActiveMissions", out arr))
        {
            MissionDataTracker.LoadOldStyleActiveMissions(arr);
        }
        if (inNode.TryGetValue("CompletedMissions", out arr))
        {
            MissionDataTracker.LoadOldStyleCompletedMissions(arr);
        }
    }

    /// <summary>
    /// Ids with no matching item data are dropped. Saved Equipped items go through EquipItem so
    /// that the slot list and buffs are rebuilt. Every other status is stored directly.
    /// </summary>
    void LoadItemStatuses(JSONClass inNode)
    {
        int playerLevelNum = PlayerLevelNum;
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> pair in inNode)
        {
            ItemStatus status = (ItemStatus)pair.Value.AsInt;
            string id = pair.Key;
            ItemData itemData = ItemManager.Instance.GetItemByID(id);
            // A Locked item whose required level has been reached becomes NewlyUnlocked. For
            // example, at level 5 an item that needs level 4 is promoted.
            if (status == ItemStatus.Locked && itemData != null && playerLevelNum >= itemData.RequiredPlayerLevel)
            {
                status = ItemStatus.NewlyUnlocked;
            }

            if (itemData != null)
            {
                if (status == ItemStatus.Equipped)
                {
                    EquipItem(itemData);
                }
                else
                {
                    _ItemStatuses[id] = status;
                }
            }
        }
        // Runs after all saved statuses are applied, so always-equipped slots end up fully
        // equipped even if the save lists an item there as Owned.
        FixUpAlwaysActiveSlotsFromDefaults();
    }

    /// <summary>
    /// For each slot whose behaviour is MultiEquippedAlways, this equips every item below Equipped.
    /// Slots whose info is null are skipped.
    /// </summary>
    void FixUpAlwaysActiveSlotsFromDefaults()
    {
        for (int i = 0; i < _ItemSlotCount; i++)
        {
            ItemSlotType itemSlotType = (ItemSlotType)i;
            ItemSlotInfo itemSlotInfo = ItemManager.Instance.GetItemSlotInfo(itemSlotType);
            if (itemSlotInfo != null && itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.MultiEquippedAlways)
            {
                List<ItemData> itemList = ItemManager.Instance.GetItemsForSlot(itemSlotType);
                foreach(ItemData item in itemList)
                {
                    if (GetItemStatus(item.IDString) < ItemStatus.Equipped)
                    {
                        EquipItem(item);
                    }
                }
            }
        }
    }


    JSONClass MakeNodeOfItemStatuses()
    {
        JSONClass node = new JSONClass();
        foreach (KeyValuePair<string, ItemStatus> pair in _ItemStatuses)
        {
            node[pair.Key] = ((int)pair.Value).ToString();
        }
        return node;
    }

    /// <summary>
    /// Replaces the level dictionary outright. Ids missing from the section then report level 0
    /// through GetItemLevel while they are owned.
    /// </summary>
    void LoadItemLevels(JSONClass inNode)
    {
        _ItemLevels = new Dictionary<string, int>();
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> pair in inNode)
        {
            _ItemLevels[pair.Key] = pair.Value.AsInt;
        }
    }

    JSONClass MakeNodeOfItemLevels()
    {
        JSONClass node = new JSONClass();
        foreach (KeyValuePair<string, int> pair in _ItemLevels)
        {
            node[pair.Key] = new JSONData(pair.Value);
        }
        return node;
    }

    /// <summary>
    /// The dictionary is cleared before it is refilled, so Add does not collide with counts from an
    /// earlier load.
    /// </summary>
    void LoadDeathRecords(JSONClass inNode)
    {
        _DeathRecords.Clear();
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> pair in inNode)
        {
            _DeathRecords.Add(pair.Key, pair.Value.AsInt);
        }
    }

    JSONClass MakeNodeOfDeathRecords()
    {
        JSONClass node = new JSONClass();
        foreach (KeyValuePair<string, int> pair in _DeathRecords)
        {
            node[pair.Key] = pair.Value.ToString();
        }
        return node;
    }

    /// <summary>
    /// Copies the stored values into the existing _Stats object. Cheat overrides apply only when
    /// they are positive; for example, a cheat level of 3 sets PlayerLevelIndex to 2.
    /// </summary>
    void LoadStats(JSONClass inNode)
    {
        JSONUtils.LoadFieldsAndPropertiesFromJSON<SerializedStats>(_Stats, inNode);
        if (CheatManager.Instance.PlayerLevelNum > 0)
        {
            _Stats.PlayerLevelIndex = CheatManager.Instance.PlayerLevelNum - 1;
        }
        if (CheatManager.Instance.XPThisLevel > 0)
        {
            _Stats.XPThisLevel = CheatManager.Instance.XPThisLevel;
        }
    }

    JSONNode MakeNodeOfStats()
    {
        JSONClass node = new JSONClass();
        JSONUtils.SetNodeFromFields(node, _Stats);
        return node;
    }

    /// <summary>
    /// Walks slots 0 to 14 and applies each item's default status. Default-equipped items go into
    /// their single slot or into the permanent buffs, and defaults of Locked become ForSale when
    /// the tuning flag unlocks all items.
    /// </summary>
    void AssignDefaultItemStatuses()
    {
        _ItemLevels = new Dictionary<string, int>();
        for (int i = 0; i < _ItemSlotCount; i++)
        {
            ItemSlotInfo itemSlotInfo = ItemManager.Instance.GetItemSlotInfo((ItemSlotType)i);
            List<ItemData> itemList = ItemManager.Instance.GetItemsForSlot((ItemSlotType)i);
            if (itemList != null)
            {
                foreach (ItemData item in itemList)
                {
                    ItemStatus defaultStatus = item.DefaultStatus;
                    if (defaultStatus == ItemStatus.Equipped)
                    {
                        if (itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.SingleEquipped)
                        {
                            _EquippedItems[i] = item;
                        }
                        else if (itemSlotInfo.ItemSlotBehavior == ItemSlotBehavior.MultiEquippedAlways)
                        {
                            _PermanentBuffs.Add(item);
                        }
                        _ItemStatuses[item.IDString] = defaultStatus;
                    }
                    else if (TuningVariables.Instance.AreAllItemsAlwaysUnlocked && item.DefaultStatus == ItemStatus.Locked)
                    {
                        _ItemStatuses[item.IDString] = ItemStatus.ForSale;
                    }
                    else
                    {
                        _ItemStatuses[item.IDString] = defaultStatus;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the profile fields and copies the id into AccountData. It does not save.
    /// </summary>
    public void SetFacebookData(string inID, string inName, string inFirstName, string inLastName, string inGender, string inEmail)
    {
        _Stats.FacebookId = inID;
        _Stats.FacebookName = inName;
        _Stats.FacebookFirstName = inFirstName;
        _Stats.FacebookLastName = inLastName;
        _Stats.FacebookGender = inGender;
        _Stats.FacebookEmail = inEmail;
        AccountData.FacebookId = inID;
        // The like status arrives later through the callback, which only sets the flag; it reaches
        // disk with the next Save.
        RaldaZoManager.Instance.DoesLike(RaldaZoManager.FanPageFacebookID, (bool inDoesLike) =>
        {
            _Stats.FacebookDoesCurrentlyLike = inDoesLike;
            Debug.Log("Does FB user currently like: " + inDoesLike);
        }, false);
    }

    /// <summary>
    /// variables that are regarded to be stats or that we may want to loop over for logging and displaying
    /// purposes.
    /// </summary>
    public class SerializedStats
    {
        /// <summary>
        /// JSONUtils copies these public fields to and from the Stats section of the save. The
        /// first-hint and hint-spacing checks compare the Last...GamesPlayedCount fields with
        /// GamesPlayedCount.
        /// </summary>
        public int MaxComboCount = 0;
        public int BushesDestroyed = 0;
        public int RocksDestroyed = 0;

        public int NextRandomHintIndex = 0;
    
        public float MaxDistance = 0;
        public int MaxKillCount;
        public long HighScore = 0;
        public int TutorialStage = 0;
        public int PlayerLevelIndex = 0;
        public int XPThisLevel = 0;
        
        public int GamesPlayedCount = 0;
        public int BoomShroomCount = 0;
        public int HamCount = 0;

        public int LastVideoAdHintGamesPlayedCount = 0;
        public int LastRateAppHintGamesPlayedCount = 0;
        public string LastVersionRated;
        public int LastSkipMissionHintGamesPlayedCount = 0;
        public int LastSignInFacebookHintGamesPlayedCount = 0;
        public int LastLikeOnFacebookHintGamesPlayedCount = 0;
        public int LastPostOnFacebookHintGamesPlayedCount = 0;
        public int LastInviteOnFacebookHintGamesPlayedCount = 0;
        public int LastFreeStuffHintGamesPlayedCount = 0;
        public int LastRandomPurchaseHintGamesPlayedCount = 0;
        public int LastTiredOfAdsGamesPlayedCount = 0;
        public int LastDeathHintGamesPlayedCount = 0;
        public int LastItemHintGamesPlayedCount = 0;
        public int LastMissionBeatenGamesPlayedCount = 0;
        public int LastBoughtItemGamesPlayedCount = 0;
        public int LastShoppeVisitGamesPlayedCount = 0;
        public int LastGoldDoublerHintGamesPlayedCount = 0;
        public int LastBlingHintGamesPlayedCount = 0;
        public int LastRezTokenHintGamesPlayedCount = 0;
        public int LastIntroOfferHintGamesPlayedCount = 0;

        /// <summary>
        /// These fields are read only when building a bank from old saves, and
        /// CreatePlayerBankFromLegacyData zeroes them afterwards.
        /// </summary>
        public int CoinCount = 0;
        public int ResurrectionTokenCount = 0;
        
        /// <summary>
        /// Days are stored as day of the year. The streak and video logic compare these values with
        /// today's day.
        /// </summary>
        public int LastDayPlayed = 0;
        public int ConsecutiveDaysPlayed = 0;
        public int LastLoginDay = 0;
        public int ConsectutiveLoginDays = 0;
        public int TimesWatchedVideoToday = 0;
        public int DayOfLastVideoWatched = 0;

        public float SFXLevel;
        public float MusicLevel;
        public string PlayerSkin;

        public string FacebookFirstName;
        public string FacebookLastName;
        public string FacebookName;
        public string FacebookEmail;
        public string FacebookId;
        public string FacebookGender;
        public bool FacebookDoesCurrentlyLike;
        
        public bool HasRewardForSigningInFacebook;
        public bool HasRewardForLikingOnFacebook;
        public bool HasRewardForDownloadingMoboGenie;
        public bool HasRewardForLikeNorsaNoFacebook;
        public bool HasRewardForFollowOnTwitter;
        public bool HasRewardForLikeRaldaZo;

        public int PreviousRankOnLeaderboard = 10000; //very low rank
        public string UpdatePassword;
        public string DebugPassword;
        public bool HasResurrected = false;
        
        public bool HasVisitedRealMoneyStore = false;
        public bool HasSeenIntroFacebookPopup = false;
        public bool HasPurchasedIntroComboPack = false;
        public int TimesSeenMainMenuWithoutComboOffer = 0;

        public string LastKiller = string.Empty;
        public int LastGiveRezOpportunitySeconds = 0;

        public bool HasSeenInventoryTutorial = false;
        public bool HasSeenMammothTutorial = false;
        public bool HasSeenMultiplayerTutorial = false;
        public bool HasSeenBlackheartTutorial = false;
        public string LastVersionPlayed;
        public bool ShowWelcomeBackShopTutorial;

        public bool VideoRecordingEnabled = true;
        /// <summary>
        /// Volumes start at full, and 5 tokens seed the legacy bank path.
        /// </summary>
        public SerializedStats()
        {
            SFXLevel = 1f;
            MusicLevel = 1f;
            ResurrectionTokenCount = 5;
        }
    }
#region IGameStats
    /// <summary>
    /// This is the read-only view of the current run that LastGame exposes to callers.
    /// </summary>
    public interface IGameStats
	{
        bool DidBeatHighScore { get; }
        bool DidBeatMaxComboCount { get;}
        bool DidBeatMaxKillCount { get; }
        bool DidBeatMaxDistance { get; }
        bool DidMoveUpOnLeaderboard { get; }
        int MissionBeatenCount { get; }
        int BoomShroomCount { get; }
        int HamCount { get; }
        List<ItemData> ItemsUnlocked { get; }
    }
    
	/// <summary>
	/// Holds one run's flags and counts. HandleNewGame replaces it, and GetAsJSON never writes it.
	/// </summary>
	public class GameStats : IGameStats
	{
        public bool DidBeatHighScore { get; set; }
        public bool DidBeatMaxComboCount { get; set; }
        public bool DidBeatMaxKillCount { get; set; }
        public bool DidBeatMaxDistance { get; set; }
        public bool DidMoveUpOnLeaderboard { get; set; }
        public int MissionBeatenCount { get; set; }
        public int BoomShroomCount { get; set; }
        public int HamCount { get; set; }
        public List<ItemData> ItemsUnlocked { get; set; }

        public GameStats()
        {
            ItemsUnlocked = new List<ItemData>();
        }
	}
#endregion IGameStats
    /// <summary>
    /// Reset always replaces this object, so any reference to it taken earlier goes stale after a
    /// reset.
    /// </summary>
    SerializedStats _Stats;
    UserSagaData _UserSagaData;
#region decision logic
    public bool IsGenuine { get; private set; }
    public string UpdatePassword { get { return _Stats.UpdatePassword; } set { _Stats.UpdatePassword = value; } }
    public string DebugPassword { get { return _Stats.DebugPassword; } set { _Stats.DebugPassword = value; } }
    public string PlayerSkin { get { return _Stats.PlayerSkin; } set { _Stats.PlayerSkin = value; } }
    /// <summary>
    /// Also true whenever the cheat tutorial stage is at or past LoseFirstGame.
    /// </summary>
    public bool HasResurrected { get { return _Stats.HasResurrected || CheatManager.Instance.OverrideTutorialStage >= TutorialStage.LoseFirstGame; } }
    public string FacebookFirstName { get { return _Stats.FacebookFirstName; } }
    public string FacebookLastName { get { return _Stats.FacebookLastName; } }
    public string FacebookName { get { return _Stats.FacebookName; } }
	public string FacebookGender { get { return _Stats.FacebookGender; } }
    public string FacebookEmail { get { return _Stats.FacebookEmail; } }
    public bool FacebookDoesCurrentlyLike { get { return _Stats.FacebookDoesCurrentlyLike; } }
    public string FacebookId { get { return _Stats.FacebookId; } }

    public bool HasRewardForLikingOnFacebook 
    { 
        get { return _Stats.HasRewardForLikingOnFacebook; } 
        set { _Stats.HasRewardForLikingOnFacebook = value; } 
    }

    public bool HasRewardForSigningInFacebook
    {
        get { return _Stats.HasRewardForSigningInFacebook; }
        set { _Stats.HasRewardForSigningInFacebook = value; }
    }

    public bool HasRewardForDownloadingMoboGenie
    {
        get { return _Stats.HasRewardForDownloadingMoboGenie; }
        set { _Stats.HasRewardForDownloadingMoboGenie = value; }
    }

    public bool HasRewardForLikeNorsaNoFacebook
    {
        get { return _Stats.HasRewardForLikeNorsaNoFacebook; }
        set { _Stats.HasRewardForLikeNorsaNoFacebook = value; }
    }

    public bool HasRewardForFollowOnTwitter
    {
        get { return _Stats.HasRewardForFollowOnTwitter; }
        set { _Stats.HasRewardForFollowOnTwitter = value; }
    }

    public bool HasRewardForLikeRaldaZo
    {
        get { return _Stats.HasRewardForLikeRaldaZo; }
        set { _Stats.HasRewardForLikeRaldaZo = value; }
    }

    public int PreviousRankOnLeaderboard 
    { 
        get { return _Stats.PreviousRankOnLeaderboard; } 
        set { _Stats.PreviousRankOnLeaderboard = value; } 
    }

    /// <summary>
    /// These unlock checks all read the tutorial stage and depend on the order of the TutorialStage
    /// enum.
    /// </summary>
    public bool HasUnlockedDiceGame { get { return TutorialStage >= TutorialStage.LaunchOffer; } }

    public bool HasUnlockedResurrection { get { return TutorialStage >= TutorialStage.LoseFirstGame; } }
    
    public bool HasSeenIntroFacebookPopup { get { return _Stats.HasSeenIntroFacebookPopup; } }

    public bool HasPassedInitialTutorial { get { return TutorialStage >= TutorialStage.FinishedInitialTutorial; } }

    public bool HasSeenInventoryTutorial
    {
        get { return _Stats.HasSeenInventoryTutorial; }
        set { _Stats.HasSeenInventoryTutorial = value; }
    }

    public bool HasSeenMammothTutorial 
    {
        // The cheat flag forces this to report unseen, so the Mammoth tutorial shows again.
        get { return _Stats.HasSeenMammothTutorial && !CheatManager.Instance.ShouldForceMammothTutorial; }
        set { _Stats.HasSeenMammothTutorial = value; }
    }
    
    /// <summary>
    /// This is constant false, so only the force cheat can make the multiplayer tutorial ready.
    /// </summary>
    public bool IsMultiplayerEnabled 
    {
    	get { return false; }
    }

    public bool HasSeenMultiplayerTutorial
    {
        get { return _Stats.HasSeenMultiplayerTutorial; }
        set { _Stats.HasSeenMultiplayerTutorial = value; }
    }

    public bool HasSeenBlackheartTutorial
    {
        get { return _Stats.HasSeenBlackheartTutorial; }
        set { _Stats.HasSeenBlackheartTutorial = value; }
    }

    public bool IsReadyForMultiplayerTutorial
    {
    	get 
    	{ 
			return 
				(!HasSeenMultiplayerTutorial 
				&& IsMultiplayerEnabled 
				&& Application.internetReachability != NetworkReachability.NotReachable) 
				|| CheatManager.Instance.ShouldForceMultiplayerTutorial; 
    		
    	}
    }

    /// <summary>
    /// Waits until the multiplayer tutorial is not pending and the tuned level is reached, unless
    /// the cheat forces it.
    /// </summary>
    public bool IsReadyForBlackheartTutorial
    {
    	get 
    	{
    		return (!HasSeenBlackheartTutorial 
    			&& !IsReadyForMultiplayerTutorial
    			&& PlayerLevelNum >= TuningVariables.Instance.BlackheartUnlockLevel)
    			|| CheatManager.Instance.ShouldForceBlackheartTutorial;
    	}
    }

    public string LastVersionPlayed 
    { 
        get { return _Stats.LastVersionPlayed; } 
        set { _Stats.LastVersionPlayed = value; } 
    }

    public bool ShowWelcomeBackShopTutorial 
    { 
        get { return _Stats.ShowWelcomeBackShopTutorial; }
        set { _Stats.ShowWelcomeBackShopTutorial = value; }
    }

    /// <summary>
    /// Compares against the current app version. Setting true stores that version and setting false
    /// stores an empty string.
    /// </summary>
    public bool HasRatedThisVersion
    {
        get { return _Stats.LastVersionRated == VersionInfo.Instance.Version; }
        set { _Stats.LastVersionRated = value ? VersionInfo.Instance.Version : string.Empty; }
    }

    public bool HasPurchasedIntroComboPack 
    { 
        get { return _Stats.HasPurchasedIntroComboPack; } 
        set { _Stats.HasPurchasedIntroComboPack = value; } 
    }

    public int TimesSeenMainMenuWithoutComboOffer { get { return _Stats.TimesSeenMainMenuWithoutComboOffer; } }

    public void EnsureLoaded() {}
    public MainMenuPurpose MainMenuPurpose { get; set; }
    public IGameStats LastGame { get { return _LastGame; } }

    /// <summary>
    /// Both properties return the live lists, so callers that change them change the instance's
    /// state directly.
    /// </summary>
    public List<ItemData> EquippedItems { get { return _EquippedItems; } }
    public List<ItemData> PermanentBuffs { get { return _PermanentBuffs; } }

    public UserSagaLevelData GetUserSagaLevelData(string inSagaLevelId)
    {
        return _UserSagaData.GetLevelData(inSagaLevelId);
    }

    /// <summary>
    /// Records the saga level through the saga data and saves.
    /// </summary>
    public UserSagaLevelData RecordSagaLevelData(string inSagaLevelId, UserSagaLevelData inSagaLevelData)
    {
        UserSagaLevelData lResult = _UserSagaData.RecordSagaLevelData(inSagaLevelId, inSagaLevelData);
        Save();
        return lResult;
    }

    /// <summary>
    /// Advances cyclically; for example, index 2 with 3 hints gives 0. A hint count of 0 throws
    /// DivideByZeroException.
    /// </summary>
    public int IncrementRandomHintIndex(int inHintCount)
    {
        _Stats.NextRandomHintIndex = (_Stats.NextRandomHintIndex + 1) % inHintCount;
        return _Stats.NextRandomHintIndex;
    }

    /// <summary>
    /// Requires more than the given gap of games since the last mission was beaten. For example,
    /// beaten at game 10 with a gap of 3, this only passes from game 14, after which the normal
    /// hint spacing applies.
    /// </summary>
    public bool IsTimeForMissionSkipHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints, int inGameCountBetweenBeatingMissionsHint)
    {
        return _Stats.GamesPlayedCount > (_Stats.LastMissionBeatenGamesPlayedCount + inGameCountBetweenBeatingMissionsHint)
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastSkipMissionHintGamesPlayedCount);
    }

    /// <summary>
    /// Offered only when rating is allowed, this version is unrated, the player is at level index 5
    /// or higher and the last run beat the high score.
    /// </summary>
    public bool IsTimeForRateAppHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return TuningVariables.Instance.IsRateAppAllowed
            && !HasRatedThisVersion
            && _Stats.PlayerLevelIndex >= 5
            && LastGame.DidBeatHighScore
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastRateAppHintGamesPlayedCount);
    }

    /// <summary>
    /// Targets players signed in to RaldaZo who have no stored Facebook id.
    /// </summary>
    public bool IsTimeForSignInFacebookHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return RaldaZoManager.Instance.IsSignedIn
            && (string.IsNullOrEmpty(_Stats.FacebookId))
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastSignInFacebookHintGamesPlayedCount);
    }

    public bool IsTimeForPostOnFacebookHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return RaldaZoManager.Instance.IsSignedIn
            && !RaldaZoManager.Instance.HasPostedSuccesfully
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastPostOnFacebookHintGamesPlayedCount);
    }

    /// <summary>
    /// Counts as available when a video can still be watched today or the like reward has not been
    /// claimed.
    /// </summary>
    public bool IsTimeForFreeStuffHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        ItemData itemWithVideoReward = ItemManager.Instance.GetItemBySpecialRequirement(SpecialRequirement.VideoAd);
        bool isAdAvailale = CanWatchVideoForItem(itemWithVideoReward)
            || !HasRewardForLikingOnFacebook 
            || !HasRewardForLikingOnFacebook;

        return isAdAvailale
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastFreeStuffHintGamesPlayedCount);
    }

    public bool IsTimeForLikeOnFacebookHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return RaldaZoManager.Instance.IsSignedIn
            && !string.IsNullOrEmpty(_Stats.FacebookId)
            && !HasRewardForLikingOnFacebook
            && !FacebookDoesCurrentlyLike
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastLikeOnFacebookHintGamesPlayedCount);
    }

    public bool IsTimeForInviteOnFacebookHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return RaldaZoManager.Instance.IsSignedIn
            && !string.IsNullOrEmpty(_Stats.FacebookId)
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastInviteOnFacebookHintGamesPlayedCount);
    }

    /// <summary>
    /// When ads are removed this returns false before any hint counter is touched.
    /// </summary>
    public bool IsTimeForVideoAdHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        if (!Instance.ShouldRemoveAds)
        {
            ItemData itemWithVideoReward = ItemManager.Instance.GetItemBySpecialRequirement(SpecialRequirement.VideoAd);
            bool lIsAdAvailable = CanWatchVideoForItem(itemWithVideoReward)
                && PlatformServices.Instance.Ads.IsVideoAvailableForItem(itemWithVideoReward);

            return lIsAdAvailable
                && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastVideoAdHintGamesPlayedCount);
        }
        return false;        
    }

    /// <summary>
    /// Requires ads to be active, the minimum ad level to be reached and static ads to be allowed
    /// before the spacing check runs.
    /// </summary>
    public bool IsTimeForRemoveAdsHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        bool lResult = !Instance.ShouldRemoveAds
            && Instance.PlayerLevelIndex >= TuningVariables.Instance.MinLevelIndexForAds
            && TuningVariables.Instance.IsStaticAdAllowed
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastTiredOfAdsGamesPlayedCount);

        return lResult;
    }

    public bool IsTimeForRandomPurchaseHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return IsTimeForHint (inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastRandomPurchaseHintGamesPlayedCount);
    }

    public bool IsTimeForGoldDoublerHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return TuningVariables.Instance.IsIAPAllowed
            && GetItemStatus("GoldDoubler3") < ItemStatus.Owned
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastGoldDoublerHintGamesPlayedCount);
    }

    public bool IsTimeForIntroOfferHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return TuningVariables.Instance.IsIAPAllowed
            && !Instance.HasPurchasedIntroComboPack
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastIntroOfferHintGamesPlayedCount);
    }

    public bool IsTimeForBlingHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return TuningVariables.Instance.IsIAPAllowed
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastBlingHintGamesPlayedCount);
    }

    public bool IsTimeForRezTokenHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        return TuningVariables.Instance.IsIAPAllowed
            && IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastRezTokenHintGamesPlayedCount);
    }

    /// <summary>
    /// Stamps the random purchase counter as though its hint had just been shown.
    /// </summary>
    public void HandleGivingItemHint()
    {
        _Stats.LastRandomPurchaseHintGamesPlayedCount = _Stats.GamesPlayedCount;
    }

    /// <summary>
    /// Passing also stamps the current count, so a call that returns true uses up the hint. Callers
    /// put this last in their &amp;&amp; chains so it runs only when every other condition holds.
    /// For example, with a first-hint wait of 3 and spacing of 5, game 4 passes, and the next pass
    /// comes at game 10.
    /// </summary>
    public bool IsTimeForHint(int inGameCountBeforeFirstHint, int inGameCountBetweenHints, ref int ioGameCountOfLastHint)
    {
        int currentGameCount = _Stats.GamesPlayedCount;
        // The first clause covers a counter that has never been stamped. The spacing clause can
        // also pass it early: with a wait of 10 and spacing of 2, game 3 already passes.
        if ((ioGameCountOfLastHint == 0 && currentGameCount > inGameCountBeforeFirstHint)
            || (currentGameCount > ioGameCountOfLastHint + inGameCountBetweenHints))
        {
            ioGameCountOfLastHint = currentGameCount;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The counter is stamped inside IsTimeForHint and restored if the killer is not the last one,
    /// so it advances only when the hint is actually given.
    /// </summary>
    public bool IsTimeForDeathHint(string inKillerName, int inGameCountBeforeFirstHint, int inGameCountBetweenHints)
    {
        int lastDeathHintGamesPlayedCount = _Stats.LastDeathHintGamesPlayedCount;
        bool timeForHint = IsTimeForHint(inGameCountBeforeFirstHint, inGameCountBetweenHints, ref _Stats.LastDeathHintGamesPlayedCount);
        if (inKillerName == _Stats.LastKiller && timeForHint)
        {
            return true;
        }
        else
        {
            _Stats.LastDeathHintGamesPlayedCount = lastDeathHintGamesPlayedCount;
            return false;
        }
    }

    /// <summary>
    /// Requires sign-in, at least one friend and the minimum ad level. When enough UTC seconds have
    /// passed since the last opportunity, it stamps the time and saves.
    /// </summary>
    public bool IsTimeToShowRezGive()
    {
        if (RaldaZoManager.Instance.IsSignedIn
            && RaldaZoManager.Instance.FriendCount > 0
            && (PersistentPlayerData.Instance.PlayerLevelIndex >= TuningVariables.Instance.MinLevelIndexForAds))
        {
            int utcSecondsSince1970 = Utils.GetUTCSecondsSince1970();
            if (utcSecondsSince1970 - _Stats.LastGiveRezOpportunitySeconds > TuningVariables.Instance.SecondsBetweenGiveRezOpportunities)
            {
                _Stats.LastGiveRezOpportunitySeconds = utcSecondsSince1970;
                Save();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each qualifying main-menu visit raises a counter. The offer shows when the counter reaches
    /// 1, and the counter goes back to 0 on reaching the tuned count. With a count of 3, visits go
    /// true, false, false, then true again. The counter is not saved here.
    /// </summary>
    public bool IsTimeToShowComboOfferOnMainMenu()
    {
        if (CheatManager.Instance.ShouldForceComboOffer)
        {
            return true;
        }

        ItemData lItem = ItemManager.Instance.GetItemByID("IntroOffer");
        if (Application.internetReachability != NetworkReachability.NotReachable
            && TuningVariables.Instance.IsIAPAllowed
            && !string.IsNullOrEmpty(lItem.FormattedRealMoneyPrice)
            && TutorialStage >= TutorialStage.FinishedInitialTutorial
            && !HasPurchasedIntroComboPack)
        {
            _Stats.TimesSeenMainMenuWithoutComboOffer++;
            if (_Stats.TimesSeenMainMenuWithoutComboOffer == 1)
            {
                return true;
            }
            else if (_Stats.TimesSeenMainMenuWithoutComboOffer >= TuningVariables.Instance.MainMenuBetweenComboOfferCount)
            {
                _Stats.TimesSeenMainMenuWithoutComboOffer = 0;
            }
        }

        return false;
    }
#endregion decision logic
}
