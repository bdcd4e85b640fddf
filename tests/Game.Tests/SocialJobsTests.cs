/*
 * Drives the game end to end through its social features. Each test resets with TestGame.Fresh and
 * boots to the main menu. It then queues canned results with the SDK test hooks
 * (FB.TestQueueResult, TestQueueScores, TestStoreSavedGame) before the call that consumes them.
 * Next it presses UI handlers by name, runs engine frames so menus and callbacks settle, and
 * asserts on PersistentPlayerData.Instance and the platform managers. The two helpers at the end
 * plant a signed cloud save and read achievement progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Inbox, Facebook, leaderboards, achievements, cloud save.</summary>
public class SocialJobsTests
{
	[Fact]
	public void J18_InboxListsAppRequestsAcceptingAGiftAddsRezAndTheReplyIsRateLimited()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// Signing in to Facebook comes after the boot, so the explicit RefreshMessages call below
		// is what fetches the queued requests.
		FB.TestSignIn("me-1", "token");
		// The "data" field gives each request's type: friend-1 sends a rez, and friend-2 asks for
		// one.
		string requests = "{\"data\":[{\"id\":\"req-1\",\"from\":{\"id\":\"friend-1\",\"name\":\"Sven\"},\"data\":\"SendRez\"}," +
			"{\"id\":\"req-2\",\"from\":{\"id\":\"friend-2\",\"name\":\"Helga\"},\"data\":\"RequestRez\"}]}";
		FB.TestQueueResult(requests);
		SocialMessageManager.Instance.RefreshMessages(null);
		// The balance is taken before the inbox is used, so the final check sees only what
		// accepting added.
		int rez = PersistentPlayerData.Instance.PlayerBank[CurrencyType.Rez];

		Program.Press("DoInboxButton");
		// Thirty frames give the inbox menu time to open and build one row per request.
		EngineHost.RunFrames(30);
		InboxMenu inbox = Assert.IsType<InboxMenu>(MenuManager.Instance.TopMenu);
		Assert.Equal(2, inbox.GetComponentsInChildren<InboxMessageElement>().Length);
		// Refreshing in the menu lists the messages again in place of the rows shown.
		FB.TestQueueResult(requests);
		Program.Press("RefreshMessages");
		EngineHost.RunFrames(30);
		Assert.Equal(2, inbox.GetComponentsInChildren<InboxMessageElement>().Length);
		// One press handles both rows, as the checks below show. The gift adds exactly one rez,
		// and no new messages are left.
		Program.Press("DoAccept");

		Assert.Equal(rez + 1, PersistentPlayerData.Instance.PlayerBank[CurrencyType.Rez]);
		Assert.Equal(0, SocialMessageManager.Instance.NewMessageCount);
		// Accepting replied with a rez to Helga, who asked; another one to her waits a day.
		Assert.False(SocialMessageManager.Instance.CanSendAnotherMessageToUser("friend-2", SocialMessage.MessageType.SendRez));
		// Friend-1 only sent a gift and got no reply, so sending to them is still allowed.
		Assert.True(SocialMessageManager.Instance.CanSendAnotherMessageToUser("friend-1", SocialMessage.MessageType.SendRez));
	}

	[Fact]
	public void J19_FacebookLoginStoresTheProfileAndEachInvitedFriendEarnsARez()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// The boot has to have picked the Facebook-backed manager, because the profile checks
		// below read its UserName.
		Assert.IsType<RaldaZoManagerFacebook>(RaldaZoManager.Instance);
		FB.TestSignIn("fb-7", "token");
		// The profile is queued before the prompt, so the request made after connecting receives
		// it.
		FB.TestQueueResult("{\"id\":\"fb-7\",\"name\":\"Freya Olsen\",\"first_name\":\"Freya\",\"last_name\":\"Olsen\",\"gender\":\"female\",\"email\":\"freya@example.com\"}");

		Program.Press("PromptToConnectToFacebook");
		// Option 0 of the popup is the one that connects.
		UnityEngine.Object.FindObjectOfType<NGUIPopupMenu>().HandleOption0();
		EngineHost.RunFrames(30);
		Assert.Equal("fb-7", PersistentPlayerData.Instance.FacebookId);
		// The id and last name are stored in the saved player data, while the first name becomes
		// the manager's UserName.
		Assert.Equal("Olsen", PersistentPlayerData.Instance.FacebookLastName);
		Assert.Equal("Freya", RaldaZoManager.Instance.UserName);

		int rez = PersistentPlayerData.Instance.PlayerBank[CurrencyType.Rez];
		// The invite result names three recipients in "to", and one rez is paid per recipient: 3
		// friends give rez + 3.
		FB.TestQueueResult("{\"request\":\"42\",\"to\":[\"f1\",\"f2\",\"f3\"]}");
		SharedUI.Instance.NGUIPromptToInviteFriends();
		// No frames run here, so the reward is applied within the option handler itself.
		UnityEngine.Object.FindObjectOfType<NGUIPopupMenu>().HandleOption0();
		Assert.Equal(rez + 3, PersistentPlayerData.Instance.PlayerBank[CurrencyType.Rez]);
	}

	[Fact]
	public void J20_TheMergedLeaderboardRanksThePlayerAmongRivalsAndFriendsAndScoresAreReported()
	{
		TestGame.Fresh();
		// Play Games is signed in before the boot and Facebook after it, so both sources are
		// available when the leaderboard updates.
		PlayGameServices.TestSignIn("g-1", "Gina");
		TestGame.BootToMainMenu();
		FB.TestSignIn("fb-1", "token");
		FB.TestQueueResult("{\"data\":[{\"score\":5000,\"user\":{\"id\":\"fb-3\",\"name\":\"Astrid\"}}]}");
		// The player's own entry uses the signed-in id g-1, at 3000 and rank 2 on Play Games.
		PlayGameServices.TestQueueScores(new List<GPGScore> {
			new GPGScore { playerId = "g-2", displayName = "Olaf", value = 7000, formattedScore = "7,000", rank = 1 },
			new GPGScore { playerId = "g-1", displayName = "Gina", value = 3000, formattedScore = "3,000", rank = 2 } });
		PlatformServices.Instance.LeaderboardManager.UpdateLeaderboard(MaxAxeGame.ScoreLeaderboardName);

		UnityEngine.Object.Instantiate(Resources.Load<NGUILeaderboard>("NGUILeaderboard"));   // as the wrap-up shows it
		EngineHost.RunFrames(5);
		Leaderboard board = PlatformServices.Instance.LeaderboardManager.GetLeaderboard(MaxAxeGame.ScoreLeaderboardName);
		// The first three entries are in score order across both sources: 7000, 5000, 3000. The
		// last three names come from neither queued source.
		Assert.Equal(new[] { "Olaf", "Astrid", "Gina", "Sven", "Helga", "Bjorn" }, board.Entries.Select(e => e.Name));
		Assert.Equal(3000L, PersistentPlayerData.Instance.HighScore);
		// The rank stored is 3, the player's place in the merged list, not the rank of 2 that Play
		// Games gave.
		Assert.Equal(3, PersistentPlayerData.Instance.PreviousRankOnLeaderboard);
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<UITexture>().Length);   // the default pictures, from StreamingAssets

		long submitted = 0;
		// The handler keeps the "score" value from the data of the success event.
		GPGManager.submitScoreSucceededEvent += (id, data) => submitted = (long)data["score"];
		// The submitted value is checked without running any frames, so the report completes
		// during this call.
		PlatformServices.Instance.LeaderboardManager.ReportScore(9000, MaxAxeGame.ScoreLeaderboardName);
		Assert.Equal(9000L, submitted);
		Assert.True(RaldaZoManager.Instance.HasPostedSuccesfully);
	}

	[Fact]
	public void J20_TheAmazonBuildSignsInToGameCircleAndMergesItsScores()
	{
		TestGame.Fresh();
		// The store is set by reflection before the boot, so the boot goes down the GameCircle
		// path.
		typeof(VersionInfo).GetProperty("PlatformAppStore").SetValue(VersionInfo.Instance, PlatformAppStore.AmazonAppStore);
		AGSClient.TestSignIn("a-1", "Ragna");
		TestGame.BootToMainMenu();
		Assert.True(NORVEVOGameCircleManager.Instance.IsSignedIn);

		AGSLeaderboardsClient.TestQueueScores(new List<AGSScore> {
			new AGSScore { player = new AGSPlayer { alias = "Ulf", playerId = "a-2", avatarUrl = "file://" + TestGame.SaveFolder + "/ulf.png" }, rank = 1, scoreValue = 8000, scoreString = "8,000" } });
		PlatformServices.Instance.LeaderboardManager.UpdateLeaderboard(MaxAxeGame.ScoreLeaderboardName);
		Leaderboard board = PlatformServices.Instance.LeaderboardManager.GetLeaderboard(MaxAxeGame.ScoreLeaderboardName);
		// The only queued score comes first on the board.
		Assert.Equal("Ulf", board.Entries.First().Name);
	}

	[Fact]
	public void J21_PermaRecordProgressIsSentToPlayGamesAsAchievementSteps()
	{
		TestGame.Fresh();
		PlayGameServices.TestSignIn("g-1", "Gina");
		TestGame.BootToMainMenu();
		PermaRecord record = PersistentPlayerData.Instance.PermaRecord;

		// Progress is keyed by the hashed monster type.
		record.IncrementValue(TypeHasher.GetHash(MonsterType.Slime), 50);   // SlimeSlayer: 50 of 100
		PlatformServices.Instance.AchievementManager.UpdateAchievements();
		// Progress is reported as a percentage, so 50 of 100 gives 50.0.
		Assert.Equal(50.0, Progress("CgkI_slime_slayer"));

		record.IncrementValue(TypeHasher.GetHash(MonsterType.Slime), 50);   // the target reached
		PlatformServices.Instance.AchievementManager.UpdateAchievements();
		// A second update with nothing new must leave the progress at 100 and must not add a
		// second metadata entry, as Assert.Single checks.
		PlatformServices.Instance.AchievementManager.UpdateAchievements();  // nothing new to send
		Assert.Equal(100.0, Progress("CgkI_slime_slayer"));
		// The ratio submitted on the "GPGS" channel reaches 1, which marks the target as fully
		// sent.
		Assert.Equal(1f, PersistentPlayerData.Instance.AchievementTracker.GetAchievementProgress("SlimeSlayer").GetSubmittedRatio("GPGS"));
		Assert.Single(PlayGameServices.getAllAchievementMetadata());
	}

	[Fact]
	public void J27_SignedCloudDataThatIsObviouslyBetterReplacesTheLocalProfile()
	{
		TestGame.Fresh();
		PlayGameServices.TestSignIn("g-1", "Gina");
		TestGame.BootToMainMenu();
		string uploaded = null;
		// This captures the payload that the game writes back to Play Games after adopting the
		// cloud data.
		GPGManager.SaveSavedGameSucceededEvent += (name, data) => uploaded = data;
		// The cloud copy is parsed from the local JSON, so it differs only by the changes made
		// below.
		PersistentPlayerData cloud = new PersistentPlayerData(PersistentPlayerData.Instance.GetAsJSON().ToString());
		cloud.IncrementLevel();
		cloud.PlayerBank.AddCurrency(CurrencyType.Gold, 5000);
		int gold = cloud.PlayerBank[CurrencyType.Gold];

		ArriveFromAnotherDevice(cloud, true);
		Assert.Equal(2, PersistentPlayerData.Instance.PlayerLevelNum);
		Assert.Equal(gold, PersistentPlayerData.Instance.PlayerBank[CurrencyType.Gold]);
		// The main menu stays on top, so the better copy replaced the local one without asking the
		// player.
		Assert.IsType<NGUIMainMenu>(MenuManager.Instance.TopMenu);
		// The cloud copy is this device's again: "deviceId\nHMAC-SHA256\njson".
		string[] parts = uploaded.Split('\n', 3);
		Assert.Equal(PlatformServices.Instance.CloudSaveManager.DeviceId, parts[0]);
		Assert.Equal(DataSigner.Instance.GetHMAC256ForData(parts[2]), parts[1]);
		Assert.Equal(2, new PersistentPlayerData(parts[2]).PlayerLevelNum);
	}

	[Fact]
	public void J27_CloudDataWithABadSignatureIsIgnoredAndACloseOneAsksThePlayer()
	{
		TestGame.Fresh();
		PlayGameServices.TestSignIn("g-1", "Gina");
		TestGame.BootToMainMenu();
		PersistentPlayerData local = PersistentPlayerData.Instance;
		PersistentPlayerData cloud = new PersistentPlayerData(local.GetAsJSON().ToString());
		cloud.IncrementLevel();

		ArriveFromAnotherDevice(cloud, false);
		Assert.Same(local, PersistentPlayerData.Instance);
		// Rejected data is not kept as received cloud data.
		Assert.Null(PlatformServices.Instance.CloudSaveManager.ReceivedCloudSaveData);
		Assert.IsType<NGUIMainMenu>(MenuManager.Instance.TopMenu);

		// With this gold added, the cloud copy leads in level but trails in wealth, so it no
		// longer wins on its own and a choice dialog opens.
		local.PlayerBank.AddCurrency(CurrencyType.Gold, 5000);   // the cloud copy is higher but poorer
		ArriveFromAnotherDevice(cloud, true);
		Assert.IsType<DataChoiceDialog>(MenuManager.Instance.TopMenu);
		Assert.Same(local, PersistentPlayerData.Instance);

		// The player picks the cloud copy (the second summary) and confirms it: it is loaded.
		Assert.True(Program.Press("DataChoiceElement[1].HandleButtonPressed"));
		EngineHost.RunFrames(10);
		Assert.True(Program.Press("HandleConfirmButton"));
		// Up to 300 frames are allowed for the load to finish and the main menu to return.
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 300));
		Assert.Equal(2, PersistentPlayerData.Instance.PlayerLevelNum);
	}

	[Fact]
	public void J27_CloudDataWinsByItselfOnlyWhenNotBehindInLevelXpPurchasesOrWealth()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		PersistentPlayerData local = PersistentPlayerData.Instance;
		local.AddXP(50);
		local.AccountData.RecordTransaction(new AccountData.Transaction("GPA.1", "token", "receipt"));
		// The snapshot is taken before the 1000 gold below, so every cloud copy starts exactly
		// 1000 gold behind the local one.
		string saved = local.GetAsJSON().ToString();
		local.PlayerBank.AddCurrency(CurrencyType.Gold, 1000);   // the threshold: 10 hard = 1000 gold
		Func<Action<PersistentPlayerData>, bool> cloudWins = change =>
		{
			PersistentPlayerData cloud = new PersistentPlayerData(saved);
			change(cloud);
			return MaxAxeCloudSaveUtils.IsSaveDataObviouslyBetterThanOtherData(cloud, local);
		};

		// The unchanged copy wins even though it is 1000 behind, so a gap of up to the threshold
		// is allowed. One gold more behind loses on the next line.
		Assert.True(cloudWins(cloud => { }));
		Assert.False(cloudWins(cloud => cloud.PlayerBank.ForceCurrency(CurrencyType.Gold, cloud.PlayerBank[CurrencyType.Gold] - 1)));
		// One XP fewer on the same level is enough to lose.
		Assert.False(cloudWins(cloud => cloud.AddXP(-1)));
		Assert.True(cloudWins(cloud => cloud.IncrementLevel()));   // XP counts only on the same level
		ItemData glove = ItemManager.Instance.GetItemByID("SpikedGlove");
		Assert.True(cloudWins(cloud =>
		{
			// Gold spent on an item stays in the wealth.
			cloud.PlayerBank.AddCurrency(CurrencyType.Gold, 500);
			cloud.UnlockItem("SpikedGlove");
			cloud.BuyItem(glove, CurrencyOption.Soft);
			// The closing 1-gold cut matches the losing case above. Here the copy still wins
			// because the glove's value counts toward its wealth.
			cloud.PlayerBank.ForceCurrency(CurrencyType.Gold, cloud.PlayerBank[CurrencyType.Gold] - 1);
		}));
		// The local side now has two purchases against the cloud's one, and being behind in
		// purchases loses even with a higher level.
		local.AccountData.RecordTransaction(new AccountData.Transaction("GPA.2", "token", "receipt"));
		Assert.False(cloudWins(cloud => cloud.IncrementLevel()));
	}

	// Another device saved inData to Play Games; the game loads it as the Loader does at start-up.
	static void ArriveFromAnotherDevice(PersistentPlayerData inData, bool inIsSignedRight)
	{
		string json = inData.GetAsJSON().ToString();
		// The signature is computed over the exact JSON that gets stored. The bad one has the
		// length of a hex HMAC-SHA256, so only its content is wrong.
		string signature = inIsSignedRight ? DataSigner.Instance.GetHMAC256ForData(json) : new string('0', 64);
		// The payload is "deviceId\nsignature\njson" under the save's name, with a device id that
		// differs from this device's.
		GPSavedGames.TestStoreSavedGame("DefaultMaxAxeSave", "other-device\n" + signature + "\n" + json);
		PlatformServices.Instance.CloudSaveManager.StartLoadingData();
		// Loading runs over frames, so 30 frames let it finish before the callers check the
		// results.
		EngineHost.RunFrames(30);
	}

	static double Progress(string inId)
	{
		// This reads the progress of the achievement with this id from the metadata that Play
		// Games holds.
		return PlayGameServices.getAllAchievementMetadata().Find(a => a.achievementId == inId).progress;
	}
}
