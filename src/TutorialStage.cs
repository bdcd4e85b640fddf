/// <summary>
/// Stages run in declaration order, from NeverPlayed 0 through GotDailyMission 10. The milestone
/// names after them are the stage numbers that the checks compare against: a fresh save is None,
/// buying the helmet (stage 1) finishes the initial tutorial, and stage 2 unlocks resurrection.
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
	GotDailyMission,

	INVALID = -1,
	None = NeverPlayed,
	FinishedInitialTutorial = BoughtHelm,
	MainMenu = BoughtHelm,
	Blackheart = BoughtHelm,
	LoseFirstGame = GotRezToken,
	LaunchOffer = GotDiceToken
}
