/// <summary>
/// Stages run in declaration order, from NeverPlayed 0 through GotDailyMission 10.
/// </summary>
public enum TutorialStage
{
	NeverPlayed,
	BoughtHelm,
	GotRezToken,
	GotSlimeAxe,
	GotScoreDoubler,
	GotDiceToken,
	GotLootstravaganza,
	GotGoldBush,
	GotBoom,
	GotInvulerability,
	GotDailyMission
}
