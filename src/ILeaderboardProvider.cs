/*
 * Leaderboard service contract: UpdateLeaderboard refreshes a board and then calls back,
 * GetLeaderboard reads one by name, and ReportScore posts a long score.
 */
using UnityEngine;

public interface ILeaderboardProvider
{
	void UpdateLeaderboard (string inLeaderboardId, System.Action inOnUpdated);
	
	Leaderboard GetLeaderboard (string inLeaderboardName);
	
	void ReportScore (long inScore, string inLeaderboardId);
	
	bool ShowGlobalLeaderboard (string inLeaderboardId);
	
	ISocialServicesProvider SocialServicesProvider { get; }
	int LeaderboardPriority { get; }
	bool ShouldShrinkName { get; }
}
