/*
 * Achievement service contract: unlock, report progress ratios, identify itself, and show its own
 * view.
 */
using UnityEngine;

public interface IAchievementProvider
{
	void UnlockAchievement (string inId);
	void SubmitAchievmentRatio (string inId, float inRatio, int inPercentDelta);
	string AchievementProviderName { get; }
	string AchievementIdKey { get; }
	bool ShowAchievements ();
}
