/*
 * Streams an endless run of level tiles in front of the player. TileUniverse parses the
 * tile-universe JSON once into named TileSets. Each TileSet holds a difficulty-sorted TileList of
 * base tiles plus its regular, theme-switch and path-split events. ProceduralStreamingManager is a
 * scene singleton whose ProceduralStreamingContext picks each next tile; when the player nears the
 * next pose, it loads that tile's scene, places it, advances the pose and keeps up to three level
 * bases alive. Event contexts are pushed on a stack and popped back, and variation spawners
 * registered in a static list are prepared, buffed and spawned by a coroutine.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TileList
{
    /// <summary>
    /// Kept sorted ascending by MinDifficulty after SortAndIndex; the index table built there
    /// depends on that order.
    /// </summary>
    List<Tile> _Tiles = new List<Tile>();

    // TileIndexes <-> total difficulty
    List<int> _FirstIndexOfTileGreaterThanDifficulty = new List<int>();

    /// <summary>
    /// Builds one Tile per array element in array order, then sorts and indexes them; an empty
    /// array leaves Count, MinDifficulty and MaxDifficulty at zero.
    /// </summary>
    public TileList(SimpleJSON.JSONArray inJSONTileArray)
    {
        foreach (var node in inJSONTileArray)
        {
            SimpleJSON.JSONClass tileObject = node.AsObject;
            var currentTile = new Tile(tileObject);
            _Tiles.Add(currentTile);
        }
        SortAndIndex();
    }

    public int Count
    {
        get { return _Tiles.Count; }
    }

    public float MinDifficulty
    {
        get;
        private set;
    }

    public float MaxDifficulty
    {
        get;
        private set;
    }

    public Tile this[int inIndex]
    {
        get { return _Tiles[inIndex]; }
    }

    /// <summary>
    /// Sorts by MinDifficulty, then fills the lookup table so that entry k holds the index of the
    /// first tile whose MinDifficulty exceeds k. Example: difficulties 0, 2, 2, 5 give the table
    /// [1, 1, 3, 3, 3]; the tile at index 1 adds entries 0 and 1, and the tile at index 3 adds
    /// entries 2 to 4.
    /// </summary>
    public void SortAndIndex()
    {
        _Tiles.Sort(TileSorter.Instance);

        for (int i=0, iMax=_Tiles.Count; i < iMax; ++i)
        {
            Tile tile = _Tiles[i];
            float difficultyFloat = tile.MinDifficulty;

            // Appends only while the table is shorter than this tile's difficulty, so a tile that
            // does not exceed the current length adds nothing, like the second difficulty-2 tile
            // in the example.
            while (_FirstIndexOfTileGreaterThanDifficulty.Count < difficultyFloat)
            {
                _FirstIndexOfTileGreaterThanDifficulty.Add(i);
            }
        }

        if (_Tiles.Count > 0)
        {
            // Taken from the first and last tile after sorting, so these are the lowest and
            // highest MinDifficulty present.
            MinDifficulty = _Tiles[0].MinDifficulty;
            MaxDifficulty = _Tiles[_Tiles.Count-1].MinDifficulty;
        }
        else
        {
            MinDifficulty = MaxDifficulty = 0;
        }
    }

    /// <summary>
    /// Returns how many leading tiles have MinDifficulty at or below inDifficulty. At or above
    /// MaxDifficulty every tile qualifies and Count is returned, which also keeps the lookup within
    /// the table's length. With the example table and MaxDifficulty 5, difficulty 4 gives 3 and
    /// difficulty 5 gives 4.
    /// </summary>
    public int GetFirstIndexOfTileGreaterThanDifficulty(int inDifficulty)
    {
        return (inDifficulty < MaxDifficulty) ? _FirstIndexOfTileGreaterThanDifficulty[inDifficulty] : _Tiles.Count;
    }
}

public class TileSorter : Comparer<Tile>
{
    /// <summary>
    /// One shared instance serves every sort, since the comparer holds no state.
    /// </summary>
    public static TileSorter Instance = new TileSorter();
        
    /// <summary>
    /// Orders tiles ascending by MinDifficulty; equal values compare as 0, and List.Sort is not
    /// stable, so tiles with equal difficulty end up in no guaranteed order.
    /// </summary>
    public override int Compare(Tile inA, Tile inB)
    {
        float valA = inA.MinDifficulty;
        float valB = inB.MinDifficulty;
        if (valA < valB) { return -1; }
        if (valA > valB) { return 1; }
        else { return 0; }
    }

}

[System.Serializable]
public class TileSet
{
    string _Name;

    /// <summary>
    /// Holds the event named PathSplit; if several are listed, the last one read wins.
    /// </summary>
    ProceduralEvent _PathSplitEvent;
    /// <summary>
    /// Regular events keyed by name; a repeated name replaces the earlier entry, as it does in the
    /// theme-switch map below.
    /// </summary>
    Dictionary<string, ProceduralEvent> _Events = new Dictionary<string, ProceduralEvent>();
    Dictionary<string, ProceduralEvent> _ThemeSwitchEvents = new Dictionary<string, ProceduralEvent>();

    /// <summary>
    /// Reads BaseTiles into TileList and routes each entry of Events to exactly one of the
    /// path-split slot, the theme-switch map or the regular map. When BaseTiles is absent, TileList
    /// stays null.
    /// </summary>
    public TileSet(string inName, SimpleJSON.JSONClass inSceneObject)
    {
        _Name = inName;

        SimpleJSON.JSONArray baseTileArray;
        if (inSceneObject.TryGetValue("BaseTiles", out baseTileArray))
        {
            TileList = new TileList(baseTileArray);
        }

        SimpleJSON.JSONArray eventArray;
        if (inSceneObject.TryGetValue("Events", out eventArray))
        {
            foreach (var node in eventArray)
            {
                var procEvent = new ProceduralEvent(node);
                bool isThemeEvent = procEvent.IsThemeEvent;
                bool isPathSplit = procEvent.Name == "PathSplit";
                bool isSpecialEvent = isThemeEvent || isPathSplit;

                // Events with a texture register a ProceduralEventData with the shared manager,
                // except that theme and path-split events skip this on platforms flagged slow;
                // they are still stored below either way.
                if (procEvent.Texture != null)
                {
                    if (!isSpecialEvent || !PlatformInfoManager.Instance.IsPlatformSlow)
                    {
                        var procEventData = new ProceduralEventData(procEvent.Name, procEvent.Texture);
                        ProceduralEventDataManager.Instance.Add(procEventData);
                    }
                }

                // PathSplit is tested first, so an event that is both a theme event and named
                // PathSplit lands only in the path-split slot.
                if (isPathSplit)
                {
                    _PathSplitEvent = procEvent;
                }
                else if (isThemeEvent)
                {
                    _ThemeSwitchEvents[procEvent.Name] = procEvent;
                }
                else
                {
                    _Events[procEvent.Name] = procEvent;
                }
            }
        }

    }

    public string Name
    {
        get { return _Name; }

    }

    public TileList TileList
    {
        get;
        private set;
    }

    /// <summary>
    /// Looks in the regular events, then the theme events, and returns null when neither has the
    /// name; a regular event shadows a theme event of the same name, and the path-split event
    /// cannot be found this way.
    /// </summary>
    public ProceduralEvent GetEvent(string inEventName)
    {
        ProceduralEvent outEvent = null;
        if (_Events.TryGetValue(inEventName, out outEvent))
        {
            return outEvent;
        }

        if (_ThemeSwitchEvents.TryGetValue(inEventName, out outEvent))
        {
            return outEvent;
        }

        return null;
    }

    public ProceduralEvent PathSplitEvent
    {
        get { return _PathSplitEvent; }
    }

    /// <summary>
    /// Gathers every event name favored by any active mission, skipping null entries and missions
    /// without a list. It then returns the regular events that are unlocked at the player's current
    /// level or favored. Theme and path-split events never appear, and the list is rebuilt on each
    /// call in dictionary enumeration order.
    /// </summary>
    public List<ProceduralEvent> GetUnlockedEvents()
    {
        HashSet<string> eventsFavoredByMissions = new HashSet<string>();
        foreach (ActiveMissionData active in PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData)
        {
            if (active != null)
            {
                if (active.Mission.EventsToFavor != null)
                {
                    foreach (string eventFavored in active.Mission.EventsToFavor)
                    {
                        eventsFavoredByMissions.Add(eventFavored);
                    }
                }
            }
        }


        List<ProceduralEvent> validEvents = new List<ProceduralEvent>();
        PlayerLevelManager playerLevelManager = PlayerLevelManager.Instance;

        int playerLevelIndex = PersistentPlayerData.Instance.PlayerLevelIndex;
        
        foreach (var entry in _Events)
        {
            ProceduralEvent procEvent = entry.Value;
            if (playerLevelManager.IsEventUnlockedAtLevel(procEvent.Name, playerLevelIndex)
             || eventsFavoredByMissions.Contains(procEvent.Name))
            {
                validEvents.Add(procEvent);
            }
        }
        return validEvents;
    }

    /// <summary>
    /// Unlike GetUnlockedEvents, mission favoring plays no part here; only the level unlock
    /// decides.
    /// </summary>
    public List<ProceduralEvent> GetThemeEvents()
    {
        List<ProceduralEvent> validEvents = new List<ProceduralEvent>();

        PlayerLevelManager playerLevelManager = PlayerLevelManager.Instance;
        int playerLevelIndex = PersistentPlayerData.Instance.PlayerLevelIndex;

        foreach (var entry in _ThemeSwitchEvents)
        {
            if (playerLevelManager.IsEventUnlockedAtLevel(entry.Value.Name, playerLevelIndex))
            {
                validEvents.Add(entry.Value);
            }
        }
        return validEvents;
    }

    public override string ToString()
    {
        return _Name + " BaseTileCount: " + TileList.Count;
    }

    public int TileCount
    {
        get {  return TileList.Count; }
    }
}

[System.Serializable]
public class Tile
{
    public Tile(string inSceneName, float inMinDifficulty, bool inShouldBuffMonstersToMatch, float inCustomSpeed)
    {
        SceneName = inSceneName;
        MinDifficulty = inMinDifficulty;
        ShouldBuffMonstersToMatchDifficulty = inShouldBuffMonstersToMatch;
        CustomSpeed = inCustomSpeed;
    }
    
    /// <summary>
    /// SceneName is read unconditionally; ShouldBuffMonstersToMatchDifficulty defaults to true, and
    /// CustomSpeed keeps the field default 0 when its key is missing.
    /// </summary>
    public Tile(SimpleJSON.JSONClass inObject)
    {
        SceneName = inObject["SceneName"].Value;
        inObject.TryGetValue("MinDifficulty", out MinDifficulty);

        ShouldBuffMonstersToMatchDifficulty = true;
        SimpleJSON.JSONNode buffMonstersToMatch;
        if (inObject.TryGetValue("ShouldBuffMonstersToMatchDifficulty", out buffMonstersToMatch))
        {
            ShouldBuffMonstersToMatchDifficulty = buffMonstersToMatch.AsBool;
        }
        
        SimpleJSON.JSONNode speedOverride;
        if (inObject.TryGetValue("CustomSpeed", out speedOverride))
        {
            CustomSpeed = speedOverride.AsFloat;
        }
    }

    public string SceneName;
    public float MinDifficulty;
    public bool ShouldBuffMonstersToMatchDifficulty;
    public float CustomSpeed;

    public override string ToString()
    {
        return SceneName + " Diff: " + MinDifficulty;
    }

}

[System.Serializable]
public class TileUniverse
{
    static TileUniverse _Instance;

    /// <summary>
    /// Turns each top-level key of the ProceduralTileUniverse data into a TileSet of that name; a
    /// repeated key replaces the earlier set. _TileSets is usable here although declared lower
    /// down, because field initializers run before the constructor body.
    /// </summary>
    private TileUniverse()
    {
        var tileUniverseJSON = CachedBackendDataManager.Instance.GetJSONData("ProceduralTileUniverse");

        foreach (var pair in tileUniverseJSON)
        {
            string tileSetName = pair.Key;
            var tileSetObject = pair.Value.AsObject;
            var newTileSet = new TileSet(tileSetName, tileSetObject);
            _TileSets[tileSetName] = newTileSet;
        }
    }

    /// <summary>
    /// Built lazily on first access, which is when the JSON is parsed and TileSet registers its
    /// event textures.
    /// </summary>
    public static TileUniverse Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new TileUniverse();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Calling this through Instance forces that first construction at a chosen moment instead of
    /// at the first tile-set lookup.
    /// </summary>
    public void EnsureLoaded()
    {
        //does nothing; checks for our existance.
    }

    private Dictionary<string, TileSet> _TileSets = new Dictionary<string, TileSet>();

    /// <summary>
    /// Uses the dictionary indexer, so an unknown name throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public TileSet GetTileSet(string inTileSetName)
    {
        return _TileSets[inTileSetName];
    }
}

public class ProceduralStreamingManager : MonoBehaviour
{
    /// <summary>
    /// Prevents a second SpawnPendingVariations coroutine from starting while one runs; the
    /// coroutine resets it when finished.
    /// </summary>
    private bool _IsSpawningVariations = false;
    bool _IsProcedural;
    /// <summary>
    /// Non-null only while an additive scene load is in flight; Update polls it, and no new tile is
    /// picked until it is cleared.
    /// </summary>
    AsyncOperation _CurrentLevelStreamOperation;
    /// <summary>
    /// Scene name of the tile being loaded; HandleCurrentLevelStreamDone renames the new level base
    /// with it and then clears it.
    /// </summary>
    string _CurrentLevelStreamName;

    /// <summary>
    /// Three slots, oldest first; when a level arrives with all three filled, the oldest is
    /// destroyed.
    /// </summary>
    List<LevelBase> _LevelBases = new List<LevelBase>() { null, null, null };
    /// <summary>
    /// Slot that the next finished level goes into; it climbs from 1 to 2 and then stays at 2.
    /// </summary>
    int _NextLevelBaseIndex;

    /// <summary>
    /// Pose where the next streamed level will be placed, accumulated from each placed level's exit
    /// offset and yaw.
    /// </summary>
    Vector3 _NextLevelPosition = Vector3.zero;
    Vector3 _NextLevelEuler = Vector3.zero;
    Quaternion _NextLevelRotation = Quaternion.identity;

    /// <summary>
    /// Pose before the last advance, kept so that a path choice can recompute the next pose from
    /// it.
    /// </summary>
    Vector3 _PrevLevelPosition = Vector3.zero;
    Vector3 _PrevLevelEuler = Vector3.zero;

    //procedural tuning variables
    [SerializeField]
    int _TileNotToRepeatCount = 5;

    [SerializeField]
    int _EventNotToRepeatCount = 2;

    [SerializeField]
    int _TileCountBetweenEventsMin = 3;

    [SerializeField]
    int _TileCountBetweenEventsMax = 6;

    [SerializeField]
    int _EventCountBetweenPathSplitsMin = 1;

    [SerializeField]
    int _EventCountBetweenPathSplitsMax = 3;

    [SerializeField]
    float _PlayerLevelToInitialDifficultyMultiplier = 0.33f;

    [SerializeField]
    WalkSpeedCurve _InfiniteWalkSpeedCurve;

    Queue<StreamedInLevelInfo> _StreamedInLevelInfos = new Queue<StreamedInLevelInfo>();
    StreamedInLevelInfo _LatestStreamedInLevelInfo;

    public ProceduralStreamingContext ProcStreamCtx;

    public StreamedInLevelInfo CurrentStreamedInLevelInfo
    {
        get;
        private set;
    }

    [SerializeField] bool ShouldStream = true;
    [SerializeField] float MonsterBuffPerDifficultyAdjustment = 2;
    [SerializeField] float ForcedMonsterBuffPerDifficulty = 0.3f;

    /// <summary>
    /// Starts at 32 and is replaced by each placed level's own threshold; a value of zero or less
    /// stops new tiles from being picked.
    /// </summary>
    float _DistanceThresholdToStreamNextLevel = 32;

    /// <summary>
    /// Contexts suspended by PushNewContextFromEvent and restored by PopContextFromStack.
    /// </summary>
    Stack<ProceduralStreamingContext> _ProcStreamCtxStack = new Stack<ProceduralStreamingContext>();

    public Vector3 NextLevelPosition { get { return _NextLevelPosition; } }

    /// <summary>
    /// Static, so spawners can register through the static method without a reference to the
    /// manager; SpawnPendingVariations drains it.
    /// </summary>
    static List<VariationSpawner> _PendingVariationSpawners = new List<VariationSpawner>();


    static ProceduralStreamingManager _Instance = null;
    public static ProceduralStreamingManager Instance
    {
        get { return _Instance; }
    }

    /// <summary>
    /// The first instance becomes the singleton and builds the streaming context in Awake, so the
    /// context exists before any Start runs; later instances destroy their GameObject. Every scene
    /// except Start streams procedurally. A current saga level supplies the settings; otherwise
    /// defaults are used and a cheat event may be forced.
    /// </summary>
    private void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
            _IsProcedural = Application.loadedLevelName != "Start";

            if (SagaManager.Instance.CurrentSagaLevel != null)
            {
                InitProceduralStreamingContextFromSagaLevel();
            }
            else
            {
                InitProceduralStreamingContextFromDefaults();
                PushCheatContextIfNecessary();
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        if (_IsProcedural)
        {
            InitProceduralStreaming();
        }
    }

    void Update()
    {
        if (_IsProcedural && ShouldStream)
        {
            UpdateProceduralStreaming();
        }
    }

    /// <summary>
    /// Saves the next pose as the previous one, then moves it by the level's NextTileOffset rotated
    /// into the current heading and turns it by NextTileYaw. Example: at heading yaw 90, an offset
    /// of (0, 0, 40) moves 40 units along world +X, and a NextTileYaw of 90 makes the heading 180.
    /// The stream threshold is taken from this level, and the newest queued info receives the new
    /// position.
    /// </summary>
    void UpdateNextLevelPose(LevelBase inFromLevelBase)
    {
        _PrevLevelPosition = _NextLevelPosition;
        _PrevLevelEuler = _NextLevelEuler;

        _NextLevelPosition += _NextLevelRotation * inFromLevelBase.NextTileOffset;
        _NextLevelEuler.y += inFromLevelBase.NextTileYaw;
        _NextLevelRotation = Quaternion.Euler(_NextLevelEuler);

        _DistanceThresholdToStreamNextLevel = inFromLevelBase.DistanceThresholdToStreamNextLevel;
        _LatestStreamedInLevelInfo.UpdateWhenLevelStreamingComplete(_NextLevelPosition);
    }

    /// <summary>
    /// Rebuilds the next pose from the saved previous pose instead of adding to the current one, so
    /// a chosen path replaces the offset applied when the level was placed rather than stacking on
    /// it. Example: a previous pose at the origin with yaw 0 and an option offset of (10, 0, 30)
    /// with yaw -90 give position (10, 0, 30) and yaw -90.
    /// </summary>
    public void UpdateNextLevelPose(PathSwitcher.PathOption inPathOption)
    {
        _NextLevelPosition = _PrevLevelPosition + Quaternion.Euler(_PrevLevelEuler) * inPathOption.NextTileOffset;
        _NextLevelEuler.y = _PrevLevelEuler.y + inPathOption.NextTileYaw;
        _NextLevelRotation = Quaternion.Euler(_NextLevelEuler);
        _LatestStreamedInLevelInfo.UpdateWhenLevelStreamingComplete(_NextLevelPosition);
    }

    /// <summary>
    /// Adopts the level base already in the scene as slot 0, places it at the current next position
    /// (the origin at startup), advances the pose past it and births its objects; the first
    /// streamed level goes into slot 1.
    /// </summary>
    void InitProceduralStreaming()
    {
        LevelBase firstLevelBase = LevelBase.StaticNewestLevelBase;
        _LevelBases[0] = firstLevelBase;
        firstLevelBase.transform.position = _NextLevelPosition;
        UpdateNextLevelPose(firstLevelBase);
        firstLevelBase.BirthAllObjects();
        _NextLevelBaseIndex = 1;
    }

    /// <summary>
    /// Initial difficulty scales the player level index; for example, level 10 with multiplier 0.33
    /// gives 3.3, rounded to 3. A cheat tile-set name replaces the start level's choice, and then a
    /// warmup tile is used only when a second test level is also named.
    /// </summary>
    void InitProceduralStreamingContextFromDefaults()
    {
        int difficulty = Mathf.RoundToInt(PersistentPlayerData.Instance.PlayerLevelIndex * _PlayerLevelToInitialDifficultyMultiplier);

        bool shouldUseWarmupTile = true;
        string tileSetName = StartLevelManager.Instance.NextTileSetName;
        if (!string.IsNullOrEmpty(CheatManager.Instance.OverrideInitialTileSetName))
        {
            tileSetName = CheatManager.Instance.OverrideInitialTileSetName;
            shouldUseWarmupTile = !string.IsNullOrEmpty(CheatManager.Instance.SecondLevelToTest);
        }

        ProcStreamCtx = new WalkingStreamingContext(_TileNotToRepeatCount,
                                                         _EventNotToRepeatCount,
                                                         _TileCountBetweenEventsMin,
                                                         _TileCountBetweenEventsMax,
                                                         3,
                                                         difficulty,
                                                         -1,
                                                         shouldUseWarmupTile,
                                                         TileUniverse.Instance.GetTileSet(tileSetName),
                                                         _InfiniteWalkSpeedCurve,
                                                         1.0f,
                                                         _EventCountBetweenPathSplitsMin,
                                                         _EventCountBetweenPathSplitsMax);

        ProcStreamCtx.TileUniverse = TileUniverse.Instance;

        float walkSpeed = _InfiniteWalkSpeedCurve.WalkSpeedInitial;
        // The cheat speed applies only above 1.0, so a value of 0 or 1 keeps the curve's initial
        // speed.
        if (CheatManager.Instance.WalkSpeedOverride > 1.0f)
        {
            walkSpeed = CheatManager.Instance.WalkSpeedOverride;
        }

        // Queues the info for the scene already loaded; the first LoadTile dequeues it as the
        // current info.
        PushStreamedInLevelInfo(Application.loadedLevelName, walkSpeed, false);
    }

    /// <summary>
    /// When a cheat names an event, this forces it as the next event and raises difficulty by one;
    /// an unknown name only logs an error.
    /// </summary>
    void PushCheatContextIfNecessary()
    {
        string potentialEventContextName = CheatManager.Instance.AdditionalContextFromEventName;
        if (!string.IsNullOrEmpty(potentialEventContextName))
        {
            Debug.Log("potentialEventContextName: " + potentialEventContextName + " and tile set is " + ProcStreamCtx.TileSet);
            var proceduralEvent = ProcStreamCtx.TileSet.GetEvent(potentialEventContextName);
            // The cast to WalkingStreamingContext holds because this runs only right after
            // InitProceduralStreamingContextFromDefaults created one.
            if (proceduralEvent != null)
            {
                Debug.Log("Forcing event: " + proceduralEvent.Name);
                ((WalkingStreamingContext)ProcStreamCtx).ForceNextEvent(proceduralEvent, false);
                ProcStreamCtx.IncDifficulty(1);
            }
            else
            {
                Debug.LogError("Couldn't find cheat event for new context: " + potentialEventContextName);
            }
        }
    }

    void InitProceduralStreamingContextFromSagaLevel()
    {
        SagaLevel sagaLevel = SagaManager.Instance.CurrentSagaLevel;

        // Caps the no-repeat window at one less than the set's tile count; for example, a set of 4
        // tiles gives min(5, 3) = 3.
        int tileNotToRepeatCount = Mathf.Min(_TileNotToRepeatCount, sagaLevel.TileSet.TileCount - 1);

        ProcStreamCtx = new WalkingStreamingContext(tileNotToRepeatCount,
                                                         _EventNotToRepeatCount,
                                                         _TileCountBetweenEventsMin,
                                                         _TileCountBetweenEventsMax,
                                                         sagaLevel.FirstEventTileIndex,
                                                         sagaLevel.InitialDifficulty,
                                                         sagaLevel.TotalTileCount,
                                                         sagaLevel.ShouldUseWarmupTile,
                                                         sagaLevel.TileSet,
                                                         sagaLevel.WalkSpeedCurve,
                                                         sagaLevel.DifficultyIncreasePerTile,
                                                         2,
                                                         3);


        PushStreamedInLevelInfo(Application.loadedLevelName, sagaLevel.WalkSpeedCurve.WalkSpeedInitial, false);
    }

    /// <summary>
    /// Each frame, this starts the variation coroutine if spawners wait and none is running,
    /// completes a finished scene load, or else picks and loads a tile once the player is within
    /// the threshold of the next pose.
    /// </summary>
    void UpdateProceduralStreaming()
    {
        if (_PendingVariationSpawners.Count > 0 && !_IsSpawningVariations)
        {
            _IsSpawningVariations = true;
            StartCoroutine(SpawnPendingVariations());
        }

        if (_CurrentLevelStreamOperation != null)
        {
            if (_CurrentLevelStreamOperation.isDone)
            {
                // An additive load returns no handle to its level, so the level base reported as
                // newest is taken as the one just loaded.
                HandleCurrentLevelStreamDone(LevelBase.StaticNewestLevelBase);
            }
        }
        else if (_DistanceThresholdToStreamNextLevel > 0)
        {
            // Compares squared distances to avoid a square root; the default threshold of 32
            // compares against 1024.
            if ((_NextLevelPosition - MaxAxeGame.Instance.Player.transform.position).sqrMagnitude < (_DistanceThresholdToStreamNextLevel * _DistanceThresholdToStreamNextLevel))
            {
                Tile tile = ProcStreamCtx.PickNextTile();
                LoadTile(tile);
            }
        }
    }

    /// <summary>
    /// Drops the oldest level only when the target slot is occupied, which happens once all three
    /// are full. Trace: slot 0 holds the start level, and the first two loads fill slots 1 and 2.
    /// The third load shifts down, destroying the old slot 0, and then writes slot 2.
    /// </summary>
    void HandleCurrentLevelStreamDone(LevelBase inNewLevelBase)
    {
        if (_LevelBases[_NextLevelBaseIndex] != null)
        {
            ShiftDownStreamedLevels();
        }

        _LevelBases[_NextLevelBaseIndex] = inNewLevelBase;
        _NextLevelBaseIndex = Mathf.Min(_NextLevelBaseIndex + 1, 2);

        inNewLevelBase.transform.position = _NextLevelPosition;
        inNewLevelBase.transform.rotation = _NextLevelRotation;

        // Cleared before the pose advances so that the next Update can test distance and pick the
        // following tile.
        _CurrentLevelStreamOperation = null;
        UpdateNextLevelPose(inNewLevelBase);

        // This name check must come before the rename on the next line; an EndLevelBase stops all
        // further streaming.
        if (inNewLevelBase.name == "EndLevelBase") { ShouldStream = false; }
        inNewLevelBase.name = "LevelBase " + _CurrentLevelStreamName;
        _CurrentLevelStreamName = null;
    }

    /// <summary>
    /// Snapshots the context's tile count, next difficulty and tile-set name together with the
    /// speed; the entry is also kept as the latest so pose updates can attach its position.
    /// </summary>
    void PushStreamedInLevelInfo(string inName, float inWalkSpeed, bool inIsOverrideSpeed)
    {
        _LatestStreamedInLevelInfo = new StreamedInLevelInfo(inName, 
            ProcStreamCtx.TileCountUsed, 
            ProcStreamCtx.NextDifficultyToLoad, 
            inWalkSpeed,
            inIsOverrideSpeed,
            ProcStreamCtx.TileSet.Name);

        _StreamedInLevelInfos.Enqueue(_LatestStreamedInLevelInfo);
    }

    /// <summary>
    /// Makes the oldest queued info current. The start level's info is queued at setup, and
    /// LoadTile pushes one entry before each dequeue, so the queue stays one entry ahead: loading
    /// tile N makes the info of tile N-1 current.
    /// </summary>
    void UpdateStreamedInLevelInfo()
    {
        CurrentStreamedInLevelInfo = _StreamedInLevelInfos.Dequeue();

        if (Application.isEditor || Debug.isDebugBuild)
        {
            NGUIGameHUD.Instance.UpdateDisplayedTileInfo();
        }

        Player player = MaxAxeGame.Instance.Player;

        // A walk speed of zero or less leaves the player's speed unchanged.
        if (CurrentStreamedInLevelInfo.WalkSpeed > 0)
        {
            if(CurrentStreamedInLevelInfo.IsCustomOverride)
            {
                player.ApplyCustomWalkSpeedRatio(CurrentStreamedInLevelInfo.WalkSpeed);
            }
            else
            {
                player.ApplyWalkSpeedRatio(CurrentStreamedInLevelInfo.WalkSpeed);
            }
        }
        
        // Difficulty is raised to at least 1 before the power is applied, so for a non-negative
        // power the multiplier is at least 1; for example, difficulty 4 with power 0.5 gives 2.
        player.DifficultyScoreMultiplier = Mathf.Pow(Mathf.Max(CurrentStreamedInLevelInfo.Difficulty, 1), MaxAxeGame.Instance.ScoreDifficultyMultiplierPower);
        player.HandleCrossedIntoNewTile();
    }

    public void IncreaseDifficulty(int inDifficultyIncrease)
    {
        ProcStreamCtx.IncDifficulty(inDifficultyIncrease);
    }

    public ProceduralEvent GetChoosableEvent(bool inShouldPreferUnused, bool inShouldAllowThemeSwitch)
    {
        return ProcStreamCtx.GetChoosableEvent(inShouldPreferUnused, inShouldAllowThemeSwitch);
    }

    /// <summary>
    /// The context records the tile first, so the snapshot pushed next reads its updated counters.
    /// Then the queued info advances, monster difficulty is adjusted for this tile, and its scene
    /// is requested. All of this is skipped under the die-after-tutorial cheat.
    /// </summary>
    public void LoadTile(Tile inTile)
    {
        if (!CheatManager.Instance.ShouldDieAfterFirstTutorial) //we know we're about to die so lets stop streaming
        {
            ProcStreamCtx.HandleUsedTile(inTile);

            float walkSpeed;
            bool isOverrideSpeed;
            ProcStreamCtx.GetSpeedForTile(inTile, out walkSpeed, out isOverrideSpeed);

            PushStreamedInLevelInfo(inTile.SceneName, walkSpeed, isOverrideSpeed);
            UpdateStreamedInLevelInfo();

            ProcStreamCtx.AdjustMonsterDifficulty(inTile.ShouldBuffMonstersToMatchDifficulty, inTile.MinDifficulty);

            AddLevel(inTile.SceneName);
        }
    }

    /// <summary>
    /// Uses an already loaded unborn level when one is available and handles it at once; otherwise
    /// this starts an additive async load that Update completes. The name is stored first because
    /// HandleCurrentLevelStreamDone renames the level with it, immediately in the synchronous case.
    /// </summary>
    void AddLevel(string inLevelName)
    {
        if (_CurrentLevelStreamOperation != null)
        {
            Debug.LogError("can't start streaming- streaming in progress!");
        }

        _CurrentLevelStreamName = inLevelName;

        LevelBase unbornLevel = UnbornLevelManager.Instance.TryToLoadLevel(inLevelName);
        if (unbornLevel == null)
        {
            _CurrentLevelStreamOperation = Application.LoadLevelAdditiveAsync(inLevelName);
        }
        else
        {
            HandleCurrentLevelStreamDone(unbornLevel);
        }
    }

    /// <summary>
    /// Destroys the oldest level and moves the other two down; slot 2 still refers to the same
    /// level as slot 1 until the caller overwrites it.
    /// </summary>
    void ShiftDownStreamedLevels()
    {
        Destroy(_LevelBases[0].gameObject);
        _LevelBases[0] = _LevelBases[1];
        _LevelBases[1] = _LevelBases[2];
    }

    public static void AddPendingVariationSpawner(VariationSpawner inVariationSpawner)
    {
        _PendingVariationSpawners.Add(inVariationSpawner);
    }

    /// <summary>
    /// Suspends the current context on the stack and switches to one for the event's target tile
    /// set: a Mammoth context for the event named Mammoth, otherwise a fresh walking context
    /// starting at difficulty 1. Each push needs a matching PopContextFromStack.
    /// </summary>
    public void PushNewContextFromEvent(ProceduralEvent inEvent, bool inShouldUseWarmupTile)
    {
        _ProcStreamCtxStack.Push(ProcStreamCtx);

        TileSet nextTileSet = TileUniverse.Instance.GetTileSet(inEvent.SwitchToTileSet);

        switch (inEvent.Name)
        {
            case "Mammoth":
                ProcStreamCtx = new MammothStreamingContext(_TileNotToRepeatCount,
                                                        nextTileSet,
                                                        CheatManager.Instance.MammothTilesCleared);
                break;

            default:

                ProcStreamCtx = new WalkingStreamingContext(_TileNotToRepeatCount,
                                                         _EventNotToRepeatCount,
                                                         _TileCountBetweenEventsMin,
                                                         _TileCountBetweenEventsMax,
                                                         3,
                                                         1,
                                                         -1,
                                                         inShouldUseWarmupTile,
                                                         nextTileSet,
                                                         _InfiniteWalkSpeedCurve,
                                                         1.0f,
                                                         _EventCountBetweenPathSplitsMin,
                                                         _EventCountBetweenPathSplitsMax);
                break;
        }
    }

    /// <summary>
    /// Stack.Pop throws InvalidOperationException if nothing was pushed.
    /// </summary>
    public void PopContextFromStack()
    {
        ProcStreamCtx = _ProcStreamCtxStack.Pop();
    }

    /// <summary>
    /// Makes three passes over the static spawner list. It yields a frame after each step only once
    /// tiles have been used, so the first batch finishes within one frame. Every pass re-reads
    /// Count, so spawners added while the coroutine is suspended are still reached.
    /// </summary>
    IEnumerator SpawnPendingVariations()
    {
        bool shouldYield = ProcStreamCtx.TileCountUsed > 0;

        for (int i = 0; i < _PendingVariationSpawners.Count; ++i)
        {
            VariationSpawner spawner = _PendingVariationSpawners[i];
            // First pass: every waiting spawner is prepared for the difficulty about to load.
            spawner.PrepareForGameDifficulty(ProcStreamCtx.NextDifficultyToLoad);
            if (shouldYield)
            {
                yield return null;
            }
        }

        // A negative adjustment skips the buff pass entirely.
        if (ProcStreamCtx.MonsterDifficultyAdjustmentToMake >= 0)
        {
            // The budget is the adjustment times the buff, plus the next difficulty times the
            // forced buff. Example: adjustment 2, buff 2, difficulty 10 and forced buff 0.3 give 4
            // + 3 = 7. With 4 spawners the average is 1.75, so each increment is drawn between 1
            // (the floor) and 3.5.
            float monsterDifficultyAdjustmentToMake = (ProcStreamCtx.MonsterDifficultyAdjustmentToMake * MonsterBuffPerDifficultyAdjustment) + (ProcStreamCtx.NextDifficultyToLoad * ForcedMonsterBuffPerDifficulty);

            float avgDifficultyPerSpawner = monsterDifficultyAdjustmentToMake / _PendingVariationSpawners.Count;
            float minDifficultyIncrement = Mathf.Max(1.0f, avgDifficultyPerSpawner * 0.5f);
            float maxDifficultyIncrement = Mathf.Max(minDifficultyIncrement, avgDifficultyPerSpawner * 2);

            float totalDifficultyAdjustmentToMake = monsterDifficultyAdjustmentToMake;

            while (totalDifficultyAdjustmentToMake > 0)
            {
                int spawnerIndex = Random.Range(0, _PendingVariationSpawners.Count);
                VariationSpawner spawner = _PendingVariationSpawners[spawnerIndex];

                float spawnerDifficultyIncrement = Random.Range(minDifficultyIncrement, maxDifficultyIncrement);
                // The increment is passed by ref and may come back changed; the returned amount is
                // what is taken off the budget below.
                bool isAtMaxDifficulty = spawner.IncrementPendingDifficulty(ref spawnerDifficultyIncrement);

                // A spawner that reaches its maximum spawns at once and leaves the list; when the
                // list empties, the loop stops even if budget remains.
                if (isAtMaxDifficulty)
                {
                    spawner.SpawnVariation();
                    _PendingVariationSpawners.RemoveAt(spawnerIndex);

                    if (_PendingVariationSpawners.Count == 0) { break; }
                }

                totalDifficultyAdjustmentToMake -= spawnerDifficultyIncrement;

                if (shouldYield)
                {
                    yield return null;
                }
            }
        }

        // Third pass: spawns every spawner that was not already spawned while buffing.
        for (int i = 0; i < _PendingVariationSpawners.Count; ++i)
        {
            VariationSpawner spawner = _PendingVariationSpawners[i];
            spawner.SpawnVariation();

            if (shouldYield)
            {
                yield return null;
            }
        }

        _PendingVariationSpawners.Clear(); // spawn and clear
        // Reset only after the list is cleared, so Update can start a new run for spawners
        // registered later.
        _IsSpawningVariations = false;
    }
}
