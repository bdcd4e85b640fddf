using System;
using System.Text;
using SimpleJSON;

/// <summary>
/// Progress on one active mission: one value per objective, in the order of the mission's
/// ObjectiveList, and whether the mission is complete. Saved as
/// {"Id": "SlimeKill01", "Values": [3, 0], "DayOfActivation": 14, "IsComplete": false}.
/// </summary>
public class ActiveMissionData
{
    public ActiveMissionData(Mission inMission)
    {
        Mission = inMission;
        Id = inMission.ID;
        Values = new int[inMission.ObjectiveList.Count];
        // Day of the month, as the consecutive-days objectives compare it.
        DayOfActivation = DateTime.UtcNow.Day;
    }

    /// <summary>
    /// A mission that is no longer in the mission table leaves Mission null (MissionDataTracker
    /// replaces such a mission), and its saved values are kept as they are.
    /// </summary>
    public ActiveMissionData(JSONClass inJSON)
    {
        Id = inJSON["Id"].Value;
        Mission = MissionManager.Instance.GetMissionByID(Id);

        JSONArray savedValues;
        if (!inJSON.TryGetValue("Values", out savedValues))
        {
            savedValues = new JSONArray();
        }
        Values = new int[Mission != null ? Mission.ObjectiveList.Count : savedValues.Count];
        LoadOldStyleValues(savedValues);

        DayOfActivation = inJSON["DayOfActivation"].AsInt;

        bool isComplete;
        if (inJSON.TryGetValue("IsComplete", out isComplete))
        {
            IsCachedComplete = isComplete;
        }
    }

    public string Id { get; private set; }
    public Mission Mission { get; private set; }
    public int[] Values { get; private set; }
    public int DayOfActivation { get; private set; }

    /// <summary>
    /// The result of the last IsComplete check; once true it stays true.
    /// </summary>
    public bool IsCachedComplete { get; private set; }

    /// <summary>
    /// Complete when every objective's value meets its goal, or when the mission was forced
    /// complete. A mission with no objectives, or no longer in the table, only completes by force.
    /// </summary>
    public bool IsComplete()
    {
        if (!IsCachedComplete && Mission != null && Mission.ObjectiveList.Count > 0)
        {
            bool areAllObjectivesComplete = true;
            for (int i = 0; i < Mission.ObjectiveList.Count; ++i)
            {
                if (!Mission.ObjectiveList[i].IsComplete(Values[i]))
                {
                    areAllObjectivesComplete = false;
                    break;
                }
            }
            IsCachedComplete = areAllObjectivesComplete;
        }
        return IsCachedComplete;
    }

    /// <summary>
    /// Used for skipped missions and cheats; the values are left as they are.
    /// </summary>
    public void ForceComplete()
    {
        IsCachedComplete = true;
    }

    /// <summary>
    /// A mission that is not cumulative counts within one game, so its progress starts again at 0.
    /// </summary>
    public void HandleNewGameStarting()
    {
        if (!IsCachedComplete && Mission != null && !Mission.Cumulative)
        {
            Array.Clear(Values, 0, Values.Length);
        }
    }

    /// <summary>
    /// A mission that is not cumulative is judged on the game just played, so this is where a goal
    /// such as "less than 3 damage" is checked. The values stay until the next game starts, since a
    /// resurrection can continue the game.
    /// </summary>
    public void HandleGameEnded()
    {
        if (Mission != null && !Mission.Cumulative)
        {
            IsComplete();
        }
    }

    /// <summary>
    /// Progress text appended to the mission description, e.g. " (3/10)", or " (3/10, 1/2)" for two
    /// objectives.
    /// </summary>
    public string GetValueAsDescripton()
    {
        if (Mission == null || Mission.ObjectiveList.Count == 0)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder(" (");
        for (int i = 0; i < Mission.ObjectiveList.Count; ++i)
        {
            if (i > 0)
            {
                builder.Append(", ");
            }
            builder.Append(Values[i]);
            builder.Append('/');
            builder.Append(Mission.ObjectiveList[i].Goal);
        }
        builder.Append(')');
        return builder.ToString();
    }

    /// <summary>
    /// Copies saved values in objective order; values past the objective count are dropped, and
    /// missing ones stay as they are.
    /// </summary>
    public void LoadOldStyleValues(JSONArray inValues)
    {
        int index = 0;
        foreach (JSONNode valueNode in inValues)
        {
            if (index >= Values.Length)
            {
                break;
            }
            Values[index++] = valueNode.AsInt;
        }
    }

    public void LoadOldStyleActivationDay(int inDayOfActivation)
    {
        DayOfActivation = inDayOfActivation;
    }

    public JSONClass GetAsJSON()
    {
        JSONClass json = new JSONClass();
        json["Id"] = Id;
        JSONArray values = new JSONArray();
        foreach (int value in Values)
        {
            values.Add(new JSONData(value));
        }
        json["Values"] = values;
        json["DayOfActivation"] = new JSONData(DayOfActivation);
        json["IsComplete"] = IsCachedComplete ? "true" : "false";
        return json;
    }
}
