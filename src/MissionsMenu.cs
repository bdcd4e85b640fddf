/*
 * Stacks one shared MissionDisplay row per active-mission slot, starting at _BackgroundRect's
 * position and moving each row down by GetVerticalOffsetOfMission.
 */
#define ALLOW_LOGGING

using System;
using UnityEngine;
[Serializable]
public class MissionsMenu
{
    [SerializeField]
    private Rect _BackgroundRect = new Rect(0, 0, 32, 32);

    public void DoGUI(Action<Mission> inOnSkipMission)
    {
        ActiveMissionData[] activeMissionData = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData;
        Vector2 offset;
        offset.x = _BackgroundRect.x;
        for (int missionIndex = 0; missionIndex < activeMissionData.Length; missionIndex++)
        {
            ActiveMissionData amd = activeMissionData[missionIndex];

            offset.y = _BackgroundRect.y + SharedUI.Instance.MissionDisplay.GetVerticalOffsetOfMission(missionIndex);

            // Passes 0 so every bone shows and false so no row is highlighted; null slots draw as
            // no mission.
            SharedUI.Instance.MissionDisplay.DoGUI(offset, missionIndex, amd, 0, false, inOnSkipMission);
        }
    }
}
