using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Every mission of the backend table "Missions", read once on first access. The table holds one
/// array per difficulty, keyed by the MissionDifficulty name:
/// {"Easy": [{mission}, ...], "Medium": [...], "Hard": [...]}. The array order is the order in which
/// the missions of a difficulty are offered.
/// </summary>
public class MissionManager
{
    private static MissionManager _Instance = null;
    public static MissionManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new MissionManager();
            }
            return _Instance;
        }
    }

    private List<Mission>[] _MissionsByDifficulty = new List<Mission>[(int)MissionDifficulty.Count];
    private Dictionary<string, Mission> _MissionsById = new Dictionary<string, Mission>();

    /// <summary>
    /// A difficulty missing from the table has no missions. If two missions share an id, lookups by
    /// id find the later one.
    /// </summary>
    private MissionManager()
    {
        JSONClass missionsJSON = CachedBackendDataManager.Instance.GetJSONData("Missions");

        for (MissionDifficulty difficulty = MissionDifficulty.Easy; difficulty < MissionDifficulty.Count; difficulty++)
        {
            List<Mission> missions = new List<Mission>();
            _MissionsByDifficulty[(int)difficulty] = missions;

            JSONArray missionArray;
            if (missionsJSON.TryGetValue(difficulty.ToString(), out missionArray))
            {
                foreach (JSONNode missionNode in missionArray)
                {
                    Mission mission = new Mission(missionNode.AsObject, difficulty, missions.Count);
                    missions.Add(mission);
                    _MissionsById[mission.ID] = mission;
                }
            }
        }
    }

    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public Mission GetMissionByID(string inMissionId)
    {
        Mission mission = null;
        if (inMissionId != null)
        {
            _MissionsById.TryGetValue(inMissionId, out mission);
        }
        return mission;
    }

    /// <summary>
    /// The manager's own list, in table order; callers must not change it.
    /// </summary>
    public List<Mission> GetMissionListByDifficulty(MissionDifficulty inDifficulty)
    {
        return _MissionsByDifficulty[(int)inDifficulty];
    }

    /// <summary>
    /// Null when the difficulty has no missions.
    /// </summary>
    public Mission GetFirstMissionOfDifficulty(MissionDifficulty inDifficulty)
    {
        List<Mission> missions = GetMissionListByDifficulty(inDifficulty);
        return missions.Count > 0 ? missions[0] : null;
    }
}
