using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Keeps at most one active mission per difficulty, indexed by (int)difficulty. It also keeps the
/// IDs of completed missions and, per difficulty, a cached list of uncompleted missions derived
/// from them.
/// </summary>
public class MissionDataTracker
{
	public ActiveMissionData[] ActiveMissionData { get; private set; }
	public HashSet<string> CompletedMissions { get; private set; }
	public List<Mission>[] UncompletedMissions { get; private set; }

	public MissionDataTracker()
	{
		// One slot per difficulty; slots with no active mission stay null.
		ActiveMissionData = new ActiveMissionData[(int)MissionDifficulty.Count];

		// At least one easy mission must exist.
		List<Mission> missionList = MissionManager.Instance.GetMissionListByDifficulty(MissionDifficulty.Easy);
		ActivateMissionHelper(missionList[0]); // only activate the first easy mission.  the next easy one will get activated when this one completes
		CompletedMissions = new HashSet<string>();
		// Must follow the creation of CompletedMissions, which it reads.
		CacheUncompletedMissions();
	}

	public MissionDataTracker(JSONClass inJSON)
	{
		ActiveMissionData = new ActiveMissionData[(int)MissionDifficulty.Count];
		CompletedMissions = new HashSet<string>();

		// Array position is the difficulty, so the array must hold no more entries than there are
		// difficulties.
		JSONArray activeArray = inJSON["AMD"] as JSONArray;
		int index = 0;
		foreach (JSONNode activeMissionNode in activeArray)
		{
			JSONClass activeMissionJSON = activeMissionNode as JSONClass;
			// Non-object nodes, such as the saved JSONNull placeholders, become empty slots.
			ActiveMissionData[index++] = (activeMissionJSON != null) ? new ActiveMissionData(activeMissionJSON) : null;
		}

		// verify that we have the correct number of active missions if we are doing the old-style save
		JSONArray completedMissions;
		// Example: with easy missions A, B and C and B active, A is recorded as completed. A
		// difficulty with no active mission adds nothing.
		if (!inJSON.TryGetValue("CompletedMissions", out completedMissions))
		{
			// ok, we didn't find CompletedMissions, so we need to work it out
			
			// begin by assuming we did not complete any of the active missions
			for (MissionDifficulty difficulty = MissionDifficulty.Easy; difficulty <= MissionDifficulty.Hard; difficulty++)
			{
				ActiveMissionData amd = ActiveMissionData[(int)difficulty];
				if (amd != null)
				{
					string activeMissionId = amd.Id;

					// iterate over all the missions of a given difficulty until we find a matching mission ID. The preceding missions must all be completed
					List<Mission> missionsOfThisDifficulty = MissionManager.Instance.GetMissionListByDifficulty(difficulty);
					foreach (Mission mission in missionsOfThisDifficulty)
					{
						string missionId = mission.ID;
						if (missionId == activeMissionId)
						{
							break;
						}
						// mark all the missions up until we find the one still in progress as completed
						CompletedMissions.Add(missionId);
					}
				}
			} 
		}
		else
		{
			foreach (JSONNode c in completedMissions)
			{
				CompletedMissions.Add(c.Value);
			}
		}

		ApplyCheats();
		CacheUncompletedMissions();
	}

	/// <summary>
	/// Flag index i matches difficulty slot i; each set flag needs an active mission in that slot.
	/// </summary>
	private void ApplyCheats()
	{
		// let's do some cheating to test completing missions
		for (int i = 0; i < CheatManager.Instance.ShouldForceMissionComplete.Length; ++i)
		{
			if (CheatManager.Instance.ShouldForceMissionComplete[i])
			{
				ActiveMissionData[i].ForceComplete();
			}
		}
	}

	public JSONClass GetAsJSON()
	{
		JSONClass missionDataNode = new JSONClass();
		JSONArray activeMissionArray = new JSONArray();
		// the array always holds a placeholder for each mission difficulty so we know what is active and what is not
		for (int i = 0; i < ActiveMissionData.Length; i++)
		{
			ActiveMissionData amd = ActiveMissionData[i];
			if (amd != null)
			{
				activeMissionArray.Add(amd.GetAsJSON());
			}
			else
			{
				// We will always tokenize the mission entries in the array so we might save a null node
				activeMissionArray.Add(new JSONNull());
			}
		}

		missionDataNode["AMD"] = activeMissionArray;

		JSONArray completedMissionArray = new JSONArray();
		// HashSet order is unspecified, so the saved order may vary between saves.
		foreach (string missionId in CompletedMissions)
		{
			completedMissionArray.Add(missionId);
		}
		missionDataNode["CompletedMissions"] = completedMissionArray;

		return missionDataNode;
	}


	// Loading the old-style and build up the array
	public void LoadOldStyleActiveMissions(JSONArray inActiveMissionArray)
	{
		// Each ID fills the slot of its mission's difficulty, so a later ID of the same difficulty
		// replaces an earlier one.
		foreach (JSONNode activeMissionIdNode in inActiveMissionArray)
		{
			string missionId = activeMissionIdNode.Value;
			if (missionId != null && missionId != string.Empty)
			{
				Mission mission = MissionManager.Instance.GetMissionByID(missionId);
				if (mission != null)
				{
					ActivateMissionHelper(mission);
				}
			}
		}
	}

	public void LoadOldStyleCompletedMissions(JSONArray inCompletedMissionArray)
	{
		foreach (JSONNode completedMissionIdNode in inCompletedMissionArray)
		{
			string missionId = completedMissionIdNode.Value;
			if (missionId != null && missionId != string.Empty)
			{
				CompletedMissions.Add(missionId);
			}
		}
		// The cache depends only on CompletedMissions, so it is rebuilt here and not after loading
		// active missions.
		CacheUncompletedMissions();
	}

	public void LoadOldStyleCumulativeMissionData(JSONClass inCumulativeMissionData)
	{
		// Keys are mission IDs; entries for missions that are not active are ignored.
		foreach (KeyValuePair<string, JSONNode> keyValuePair in inCumulativeMissionData)
		{
			ActiveMissionData amd = GetActiveMissionDataForMission(keyValuePair.Key);
			if (amd != null)
			{
				amd.LoadOldStyleValues(keyValuePair.Value.AsArray);
			}
		}
	}

	public void LoadOldStyleCumulativeMissionActivationDayData(JSONClass inNode)
	{
		foreach (KeyValuePair<string, JSONNode> keyValuePair in inNode)
		{
			ActiveMissionData amd = GetActiveMissionDataForMission(keyValuePair.Key);
			if (amd != null)
			{
				amd.LoadOldStyleActivationDay(keyValuePair.Value.AsInt);
			}
		}
	}

	/// <summary>
	/// Let the mission tracker know we are starting a new game. It will climb over the missions and reset the ones which need resetting.
	/// This would be non-cumulative missions like Kills Per Game and Reach Min Time Per Walk.
	/// </summary>
	public void HandleNewGameStarting()
	{
		// simple iteration over missions because calling this per mission type would have been unclear.
		for (int index = 0, count = ActiveMissionData.Length; index < count; index++)
		{
			ActiveMissionData amd = ActiveMissionData[index];
			if (amd != null)
			{
				amd.HandleNewGameStarting();
			}
		}
	}

	// Conclude the game and clean up and ActiveMissionDatas which are point in time.
	// e.g. Reach Min Time For Walk
	public void HandleGameEnded()
	{
		for (int index = 0, count = ActiveMissionData.Length; index < count; index++)
		{
			ActiveMissionData amd = ActiveMissionData[index];
			if (amd != null)
			{
				amd.HandleGameEnded();
			}
		}
	}

	public int MissionCount
	{
		// Counts slots, including empty ones.
		get { return ActiveMissionData.Length; }
	}

	public int ActiveMissionCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < ActiveMissionData.Length; ++i)
			{
				if (ActiveMissionData[i] != null)
				{
					count++;
				}
			}
			return count;
		}
	}

	public int CompletedActiveMissionCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < ActiveMissionData.Length; ++i)
			{
				ActiveMissionData activeMission = ActiveMissionData[i];
				// Only non-empty slots whose mission reports complete are counted.
				if (activeMission != null && activeMission.IsComplete())
				{
					count++;
				}
			}
			return count;
		}
	}

	public void ActivateNewMission(Mission inMission)
	{
		ActivateMissionHelper(inMission);
	}

	public void ClearMissionOfDifficulty(MissionDifficulty inDifficulty)
	{
		// Clearing a slot does not mark its mission completed; FillUpMissions can refill the slot
		// from UncompletedMissions.
		ActiveMissionData[(int)inDifficulty] = null;
	}

	public string GetMissionProgressAsString(Mission inMission)
	{
		ActiveMissionData amd = GetActiveMissionDataForMission(inMission.ID);
		if (amd != null)
		{
			return amd.GetValueAsDescripton();
		}
		return string.Empty;
	}

	public ActiveMissionData GetActiveMissionDataForMission(string inMissionId)
	{
		for (int index = 0, count = ActiveMissionData.Length; index < count; ++index)
		{
			ActiveMissionData activeMission = ActiveMissionData[index];
			if (activeMission != null && activeMission.Mission.ID == inMissionId)
			{
				return activeMission;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first uncompleted mission of the same difficulty as the given mission, or null if none is left.
	/// </summary>
	public Mission GetNextMissionOfSameDifficulty(Mission inMission)
	{
		// first, see if we should update our list of uncompleted missions in debug cases
		UpdateCompletedMissionsFromActiveMissions();

		MissionDifficulty difficulty = inMission.Difficulty;
		List<Mission> missionsOfSameDifficultyUncompleted = UncompletedMissions[(int)difficulty];
		if (missionsOfSameDifficultyUncompleted.Count > 0)
		{
			// The first entry follows MissionManager's list order. It is not removed from the
			// cache here.
			return missionsOfSameDifficultyUncompleted[0];
		}
		return null;
	}

	public void AdjustForCheats()
	{
		if (!string.IsNullOrEmpty(CheatManager.Instance.MissionToTest))
		{
			Mission mission = MissionManager.Instance.GetMissionByID(CheatManager.Instance.MissionToTest);
			if (mission != null)
			{
				// Replaces whatever mission is active at that difficulty.
				ActivateMissionHelper(mission);
			}
		}
	}

	// Will activate new missions if we have incidentally killed it off
	public void FillUpMissions()
	{
		for (int i = 0, c = (int)MissionDifficulty.Count; i < c; i++)
		{
			ActiveMissionData amd = ActiveMissionData[i];

			// If the active mission is dead
			if (amd == null || amd.Mission == null)
			{
				// Find our next best candidate in unacquired missions
				List<Mission> thisMissionList = UncompletedMissions[i];
				if (thisMissionList.Count > 0)
				{
					// Pull the first of our missions and activate it
					ActivateNewMission(thisMissionList[0]);

					// Pull it from the uncompleted list so we don't get a repeat
					thisMissionList.RemoveAt(0);
				}
			}
		}
	}

	/// <summary>
	/// Builds, for each difficulty, the list of missions that are not yet completed.
	/// </summary>
	protected void CacheUncompletedMissions()
	{
		// Rebuilt from scratch, which drops removals made by FillUpMissions and keeps
		// MissionManager's order.
		UncompletedMissions = new List<Mission>[(int)MissionDifficulty.Count];
		for (MissionDifficulty difficulty = MissionDifficulty.Easy; difficulty <= MissionDifficulty.Hard; difficulty++)
		{
			List<Mission> uncompletedMissions = new List<Mission>();
			UncompletedMissions[(int)difficulty] = uncompletedMissions;
			List<Mission> missionList = MissionManager.Instance.GetMissionListByDifficulty(difficulty);
			foreach (Mission mission in missionList)
			{
				if (!CompletedMissions.Contains(mission.ID))
				{
					uncompletedMissions.Add(mission);
				}
			}
		}
	}

	/// <summary>
	/// Registers active missions that are already complete (e.g. through a debug cheat) as completed
	/// and removes them from the cached uncompleted missions.
	/// </summary>
	protected void UpdateCompletedMissionsFromActiveMissions()
	{
		// inspect the missions in each of the active missions from easiest to hardest
		for (MissionDifficulty difficulty = MissionDifficulty.Easy; difficulty < MissionDifficulty.Count; difficulty++)
		{
			ActiveMissionData amd = ActiveMissionData[(int)difficulty];

			// see if the active mission is complete, but this wasn't registered in our completed missions list
			if (amd != null && amd.IsCachedComplete && !CompletedMissions.Contains(amd.Id))
			{
				CompletedMissions.Add(amd.Id);

				// remove this mission from the uncompleted list
				List<Mission> thisUncompletedMissionList = UncompletedMissions[(int)difficulty];
				// Keeps the cache in step with the completed set without rebuilding it.
				thisUncompletedMissionList.Remove(amd.Mission);
			}
		}
	}

	protected void ActivateMissionHelper(Mission inMission)
	{
		// Replaces any mission already active at this difficulty without recording it as
		// completed.
		ActiveMissionData[(int)inMission.Difficulty] = new ActiveMissionData(inMission);
	}
}
