using System.Collections.Generic;

public class PlayerLevelManager
{
    private const string kPlayerLevels = "PlayerLevels";
    private const string kInitialEvents = "InitialEvents";
    private const string kPathSplit = "PathSplit";

    /// <summary>
    /// Maps each event id to the number of the level whose completion unlocks it, counted from 1,
    /// or to -1 for events available from the start.
    /// </summary>
    private List<PlayerLevel> _Levels = new List<PlayerLevel>();
    private Dictionary<string, int> _EventUnlockLevel = new Dictionary<string, int>();

    private PlayerLevelManager()
    {
        Load();
    }

    private static PlayerLevelManager _Instance = null;
    public List<PlayerLevel> Levels
    {
        get
        {
            return _Levels;
        }
    }
    /// <summary>
    /// Created lazily, so the first access runs Load and reads the backend data.
    /// </summary>
    public static PlayerLevelManager Instance
    {
        get
        {
            if(_Instance == null)
            {
                _Instance = new PlayerLevelManager();
            }
            return _Instance;
        }
    }

    public int PathSplitLevel
    {
        get;
        private set;
    }

    /// <summary>
    /// The body is empty; calling it through Instance only forces the one-time load to happen now.
    /// </summary>
    public void EnsureExists()
    {
    }
    private void Load()
    {
        SimpleJSON.JSONClass rootClass = CachedBackendDataManager.Instance.GetJSONData(kPlayerLevels);
        SimpleJSON.JSONArray levelArray = rootClass["Levels"].AsArray;
        int unlockLevel = 1;
        foreach(SimpleJSON.JSONNode node in levelArray)
        {
            PlayerLevel level = new PlayerLevel(node.AsObject, unlockLevel);
            foreach(string key in level.EventsUnlockedOnCompletion)
            {
                // If several levels list the same event, the later level overwrites the earlier
                // one.
                _EventUnlockLevel[key] = unlockLevel;
            }
            _Levels.Add(level);
            ++unlockLevel;
        }
        SimpleJSON.JSONArray initialEvents;
        if(rootClass.TryGetValue(kInitialEvents, out initialEvents))
        {
            foreach(SimpleJSON.JSONNode node in initialEvents)
            {
                // Starting events get -1, replacing any level number, so every level index from -1
                // up counts as unlocked.
                _EventUnlockLevel[node.Value] = -1;
            }
        }
        // The data must list a PathSplit event, or the dictionary indexer throws
        // KeyNotFoundException.
        PathSplitLevel = _EventUnlockLevel[kPathSplit];
    }

    public bool IsEventUnlockedAtLevel(string inEventID, int inLevelIndex)
    {
        int unlockLevel;
        if(_EventUnlockLevel.TryGetValue(inEventID, out unlockLevel))
        {
            // For example, an event unlocked by level 3 gives false for index 2 and true for 3.
            return inLevelIndex >= unlockLevel;
        }
        UnityEngine.Debug.Log("Uhoh, don't have unlock level for " + inEventID);
        return false;
    }

    public int GetEventUnlockLevel(string inEventID)
    {
        int unlockLevel;
        // An unknown id returns 0, because TryGetValue sets the out value to default.
        _EventUnlockLevel.TryGetValue(inEventID, out unlockLevel);
        return unlockLevel;
    }
}
