/*
 * Chooses each next tile for a walking procedural level. PickNextTile takes, in order of priority,
 * a pending forced theme switch, the saga end tile, a warm-up tile for the first tile, an event
 * tile once the tile count reaches the next event index, or else a plain tile from the current
 * set. Event and theme lists are rebuilt and shuffled whenever the tile set changes and are walked
 * round-robin. Alongside them are lists of events the persistent tracker has never counted, which
 * GetChoosableEvent can prefer. Walk speed comes from the curve unless the tile sets its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class WalkingStreamingContext : ProceduralStreamingContext {
  public int TotalTileCount { get; private set; }
  /// <summary>
  /// Value of TileCountUsed at or after which the next event tile is due.
  /// </summary>
  public int NextEventTileIndex;
  
  private int _TileCountBetweenEventsMin = 3;
  private int _TileCountBetweenEventsMax = 6;

  public int EventCountUsed { get; private set; }
  public int NextPathSplitEventIndex; // The index of the next event where a path split spawns
  private int _EventCountBetweenPathSplitsMin = 1;
  private int _EventCountBetweenPathSplitsMax = 3;

  public bool ShouldUseWarmupTile { get; private set; }

  private List<ProceduralEvent> _UnlockedEvents;
  private List<ProceduralEvent> _UnusedUnlockedEvents;
  private List<ProceduralEvent> _ThemeEvents;
  private List<ProceduralEvent> _UnusedThemeEvents;
  /// <summary>
  /// Added to the base theme-change chance; it grows each time GetChoosableEvent picks a non-theme
  /// event and returns to zero when a theme event is picked.
  /// </summary>
  private float _EventChanceBoost = 0f;

  private int _NextEventIndex = 0;
  private int _NextThemeEventIndex = 0;

  public WalkSpeedCurve WalkSpeedCurve { get; private set; }

  // Don't use these; use the SetThemesToSwitchFromImmediately method below
  private bool _ShouldSwitchThemeImmediately = false;
  private HashSet<string> _ThemesToSwitchFrom = new HashSet<string>();

  public WalkingStreamingContext(int inTileNotToRepeatCount, int inEventNotToRepeatCount, int inTileCountBetweenEventsMin,
      int inTileCountBetweenEventsMax, int inNextEventTileIndex, int inInitialDifficulty, int inTotalTileCount,
      bool inShouldUseWarmupTile, TileSet inTileSet, WalkSpeedCurve inWalkSpeedCurve, float inDifficultyIncreasePerTile,
      int inEventCountBetweenPathSplitsMin, int inEventCountBetweenPathSplitsMax) :
      base(inTileNotToRepeatCount, inTileSet, inInitialDifficulty, inDifficultyIncreasePerTile) {
    TileCountUsed = 0;

    _EventCountBetweenPathSplitsMin = inEventCountBetweenPathSplitsMin;
    _EventCountBetweenPathSplitsMax = inEventCountBetweenPathSplitsMax;

    _TileCountBetweenEventsMin = inTileCountBetweenEventsMin;
    _TileCountBetweenEventsMax = inTileCountBetweenEventsMax;

    NextEventTileIndex = inNextEventTileIndex;

    TotalTileCount = inTotalTileCount;

    WalkSpeedCurve = inWalkSpeedCurve;

    ShouldUseWarmupTile = inShouldUseWarmupTile;

    // Random.Range on ints excludes the maximum, so with a spacing of 3 to 6 the first event lands
    // at tile 4, 5 or 6.
    PickNewNextEventTileIndex();
  }

  /// <summary>
  /// Returns the head without removing it; an event leaves the unused lists only through UseEvent.
  /// </summary>
  public ProceduralEvent GetUnusedTheme() {
    return _UnusedThemeEvents.Count > 0 ? _UnusedThemeEvents[0] : null;
  }

  public ProceduralEvent GetUnusedEvent() {
    return _UnusedUnlockedEvents.Count > 0 ? _UnusedUnlockedEvents[0] : null;
  }

  public void ForceNextEvent(ProceduralEvent inEvent, bool inShouldLoadTileForEvent) {
    UseEvent(inEvent);

    if(inEvent.ShouldPushNewContext) {
      ProceduralStreamingManager.Instance.PushNewContextFromEvent(inEvent, !string.IsNullOrEmpty(CheatManager.Instance.SecondLevelToTest) && !inShouldLoadTileForEvent);
    }

    if(inShouldLoadTileForEvent) {
      Tile theEventTile = GetTileFromList(inEvent.TileList);
      ProceduralStreamingManager.Instance.LoadTile(theEventTile);
    }
  }

  public void ForceImmediateThemeSwitch(string inThemeName) {
    SetTileSetByName(inThemeName);
  }

  /// <summary>
  /// The curve is indexed by how many tiles this context has used, not by the tile passed in; the
  /// tile only matters when it has a positive custom speed.
  /// </summary>
  public override void GetSpeedForTile(Tile inTile, out float outSpeed, out bool outIsUsingCustomSpeed) {
    if(inTile.CustomSpeed > 0f) {
      outSpeed = inTile.CustomSpeed;
      outIsUsingCustomSpeed = true;
    } else {
      outSpeed = this.WalkSpeedCurve.GetWalkSpeedForTileCount(TileCountUsed);
      outIsUsingCustomSpeed = false;
    }
  }

  /// <summary>
  /// Returns the current entry and advances with wraparound, so the shuffled list repeats in the
  /// same order until the tile set changes; an empty list yields null.
  /// </summary>
  public ProceduralEvent GetNextEvent() {
    int theEventIndex = _NextEventIndex;

    _NextEventIndex++;
    if(_NextEventIndex >= _UnlockedEvents.Count) {
      _NextEventIndex = 0;
    }

    return theEventIndex < _UnlockedEvents.Count ? _UnlockedEvents[theEventIndex] : null;
  }

  public ProceduralEvent GetNextThemeEvent() {
    int theEventIndex = _NextThemeEventIndex;

    _NextThemeEventIndex++;
    if(_NextThemeEventIndex >= _ThemeEvents.Count) {
      _NextThemeEventIndex = 0;
    }

    return theEventIndex < _ThemeEvents.Count ? _ThemeEvents[theEventIndex] : null;
  }

  public void UseEvent(ProceduralEvent inEvent) {
    string theTileSetToSwitchTo = inEvent.SwitchToTileSet;
    // Events that push a new context do not switch this context's tile set.
    if(TileUniverse != null && !string.IsNullOrEmpty(theTileSetToSwitchTo) && !inEvent.ShouldPushNewContext) {
      SetTileSetByName(theTileSetToSwitchTo);
    }

    EventCountUsed++;

    // Removal happens only when the tracker returns 1 for this registration; events already
    // counted when the lists were built were never added to them.
    if(PersistentPlayerData.Instance.EventTileTracker.RegisterUse(inEvent.Name) == 1) {
      _UnusedUnlockedEvents.Remove(inEvent);
      _UnusedThemeEvents.Remove(inEvent);
    }
  }

  /// <summary>
  /// A true result re-rolls the next event index, so call this once per tile pick.
  /// </summary>
  public bool ShouldGetEventTile() {
    if(TileCountUsed >= NextEventTileIndex) {
      PickNewNextEventTileIndex();

      return true;
    }

    return false;
  }

  public bool ShouldGivePathSplitEvent() {
    if(PersistentPlayerData.Instance.PlayerLevelIndex >= PlayerLevelManager.Instance.PathSplitLevel &&
      !PlatformInfoManager.Instance.IsPlatformSlow && TileSet.PathSplitEvent != null &&
      EventCountUsed >= NextPathSplitEventIndex) {
      PickNewPathSplitEventIndex();

      return true;
    }

    return false;
  }

  public void PickNewNextEventTileIndex() {
    NextEventTileIndex = TileCountUsed + Random.Range(_TileCountBetweenEventsMin, _TileCountBetweenEventsMax) + 1;
  }

  public void PickNewPathSplitEventIndex() {
    // Random.Range excludes the maximum, so a spacing of 1 to 3 puts the next split 1 or 2 events
    // later.
    NextPathSplitEventIndex = EventCountUsed + Random.Range(_EventCountBetweenPathSplitsMin, _EventCountBetweenPathSplitsMax);
  }

  public override ProceduralEvent GetChoosableEvent(bool inShouldPreferUnused, bool inShouldAllowThemeSwitch) {
    ProceduralEvent theEventToUse;

    // A cheat-forced event is returned before any preference or chance logic, without touching the
    // boost or the round-robin indices.
    if(!string.IsNullOrEmpty(CheatManager.Instance.ChoosableEventToForce)) {
      ProceduralEvent theEvent = TileSet.GetEvent(CheatManager.Instance.ChoosableEventToForce);

      if(theEvent == null) {
        theEvent = TileSet.GetEvent(CheatManager.Instance.BackupChoosableEventToForce);
      }

      return theEvent;
    }

    if(inShouldPreferUnused) {
      theEventToUse = GetUnusedTheme();
      if(theEventToUse != null) { return theEventToUse; }

      theEventToUse = GetUnusedEvent();
      if(theEventToUse != null) { return theEventToUse; }
    }

    // The chance rises by half the per-switch increase on each miss; with base 0.1 and increase
    // 0.2, three misses make it 0.4.
    if(inShouldAllowThemeSwitch && Random.value < TuningVariables.Instance.ThemeChangeChanceBase + _EventChanceBoost) {
      theEventToUse = GetNextThemeEvent();
      _EventChanceBoost = 0f;
      // Falls back to a regular event when the tile set has no theme events.
      if(theEventToUse == null) { theEventToUse = GetNextEvent(); }
    } else {
      _EventChanceBoost += TuningVariables.Instance.ThemeChangeChanceIncreaseAmountPerSwitch / 2f;
      theEventToUse = GetNextEvent();
    }

    if(theEventToUse == null) {
      Debug.LogError("Somehow, chosen event is still null...");
    }

    return theEventToUse;
  }

  public override Tile PickNextTile() {
    Tile theTile = null;

    if(_ShouldSwitchThemeImmediately) {
      ProceduralEvent theNextEvent = null;
      // Walks the shuffled theme list until it reaches a theme whose name is not in the exclusion
      // set.
      do {
        theNextEvent = GetNextThemeEvent();
      }
      while(_ThemesToSwitchFrom.Contains(theNextEvent.Name));

      UseEvent(theNextEvent);

      if(theNextEvent.ShouldPushNewContext) {
        ProceduralStreamingManager.Instance.PushNewContextFromEvent(theNextEvent, false);
      }

      theTile = GetTileFromList(theNextEvent.TileList);

      _ShouldSwitchThemeImmediately = false;
    } else if(ShouldEndSagaLevel) {
      theTile = new Tile("SagaLevelEnd", 1f, false, 0f);
    } else if(TileCountUsed == 0 && ShouldUseWarmupTile) {
      string theWarmUpName = StartLevelManager.Instance.GetWarmUpLevelName();
      theTile = new Tile(theWarmUpName, 1f, false, 0f);
      PersistentPlayerData.Instance.LastWarmupLevel = theWarmUpName;
    } else if(ShouldGetEventTile()) {
      if(ShouldGivePathSplitEvent()) {
        // Path-split events bypass UseEvent, so they neither raise EventCountUsed nor switch the
        // tile set, and they are removed only from the unused unlocked list.
        ProceduralEvent theNextEvent = TileSet.PathSplitEvent;

        theTile = GetTileFromList(theNextEvent.TileList);

        if(PersistentPlayerData.Instance.EventTileTracker.RegisterUse(theNextEvent.Name) == 1) {
          _UnusedUnlockedEvents.Remove(theNextEvent);
        }
      } else {
        ProceduralEvent theNextEvent = GetNextEvent();

        if(theNextEvent != null) {
          UseEvent(theNextEvent);

          if(theNextEvent.ShouldPushNewContext) {
            ProceduralStreamingManager.Instance.PushNewContextFromEvent(theNextEvent, false);
          }

          theTile = GetTileFromList(theNextEvent.TileList);
        } else {
          theTile = GetTileFromList(TileSet.TileList);
        }
      }
    } else {
      theTile = GetTileFromList(TileSet.TileList);
    }

    return theTile;
  }

  public void SetThemesToSwitchFromImmediately(params string[] inThemes) {
    _ShouldSwitchThemeImmediately = true;
    // Earlier exclusions are cleared, so only the themes given here are skipped on the next pick.
    _ThemesToSwitchFrom.Clear();

    foreach(string theTheme in inThemes) {
      _ThemesToSwitchFrom.Add(theTheme);
    }
  }

  /// <summary>
  /// Both lists are reshuffled and their cursors reset, so round-robin order restarts for the new
  /// tile set.
  /// </summary>
  protected override void HandleTileSetChanged() {
    _UnlockedEvents = TileSet.GetUnlockedEvents();
    Utils.Shuffle<ProceduralEvent>(_UnlockedEvents);

    _NextEventIndex = 0;

    _ThemeEvents = TileSet.GetThemeEvents();
    Utils.Shuffle<ProceduralEvent>(_ThemeEvents);

    _NextThemeEventIndex = 0;

    BuildUnusedUnlockedEventsList();
  }

  /// <summary>
  /// The unused lists keep the shuffled order and hold only events the tracker has never counted.
  /// </summary>
  private void BuildUnusedUnlockedEventsList() {
    _UnusedUnlockedEvents = new List<ProceduralEvent>();
    _UnusedThemeEvents = new List<ProceduralEvent>();

    for(int i = 0, icount = _UnlockedEvents.Count; i < icount; i++) {
      ProceduralEvent e = _UnlockedEvents[i];
      if(PersistentPlayerData.Instance.EventTileTracker.GetUseCount(e.Name) == 0) {
        _UnusedUnlockedEvents.Add(e);
      }
    }

    for(int i = 0, icount = _ThemeEvents.Count; i < icount; i++) {
      ProceduralEvent e = _ThemeEvents[i];
      if(PersistentPlayerData.Instance.EventTileTracker.GetUseCount(e.Name) == 0) {
        _UnusedThemeEvents.Add(e);
      }
    }
  }

  protected bool ShouldEndSagaLevel {
    // A TotalTileCount of zero or less means the level never ends this way.
    get { return TotalTileCount > 0 && TileCountUsed >= TotalTileCount; }
  }

  protected void SetTileSetByName(string inName) {
    TileSet = TileUniverse.GetTileSet(inName);
    StartLevelManager.Instance.NextTileSetName = inName;
  }
}
