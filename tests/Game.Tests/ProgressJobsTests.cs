using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs J10-J13 and J22-J24: game over, missions and levels, wrap-up, saga, book, tutorial; each from the main menu.</summary>
public class ProgressJobsTests
{
	[Fact]
	public void J10_GameOverRecordsTheRunBanksItsGoldAndSaves()
	{
		Player player = StartFirstRun();
		EngineHost.RunFrames(60);
		KillSlime(player);
		Coin coin = Spawn<Coin>("Coin", player);
		Assert.True(EngineHost.RunUntil(() => !coin.IsAlive, 100));   // the player walks into it
		player.TakeDamage(1000, null);
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMissionUpdateMenu, 300));

		PersistentPlayerData data = PersistentPlayerData.Instance;
		Assert.True(player.Score > 0 && player.DistanceTravelled > 0);
		Assert.Equal((long)player.Score, data.HighScore);
		Assert.True(data.LastGame.DidBeatHighScore && data.LastGame.DidBeatMaxDistance && data.LastGame.DidBeatMaxKillCount);
		Assert.Equal(3, data.PermaRecord.TotalKillCount);   // the tutorial's two slimes and this one
		Assert.Equal(1, data.PlayerBank.GetCurrentValue(CurrencyType.Gold));
		Assert.True(data.MissionDataTracker.ActiveMissionData[0].IsComplete());   // HandleDeath ends the first game's mission

		TestGame.Restart();   // the save on disk holds the same
		Assert.Equal((long)player.Score, PersistentPlayerData.Instance.HighScore);
		Assert.Equal(1, PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold));
		Assert.Equal(1, PersistentPlayerData.Instance.GamesPlayedCount);
	}

	[Fact]
	public void J11_MissionXPLevelsThePlayerUpUnlocksItsItemsAndNewMissionsActivate()
	{
		StartFirstRun().TakeDamage(1000, null);
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMissionUpdateMenu, 300));
		PersistentPlayerData data = PersistentPlayerData.Instance;
		MissionDataTracker missions = data.MissionDataTracker;
		Assert.Equal(0, data.XPThisLevel);

		Assert.True(EngineHost.RunUntil(() => data.XPThisLevel == 1, 300));       // the mission's bone slides over
		Assert.True(EngineHost.RunUntil(() => data.PlayerLevelIndex == 1, 300));  // and fills the first level
		Assert.True(TapNextUntil(() => missions.ActiveMissionCount == 3 && missions.CompletedActiveMissionCount == 0));
		Assert.Equal(ItemStatus.NewlyUnlocked, data.GetItemStatus("RustyBucket"));
		Assert.Equal(ItemStatus.NewlyUnlocked, data.GetItemStatus("SmallMagnet"));
		Assert.Equal(200, data.PlayerBank.GetCurrentValue(CurrencyType.Gold));
		Assert.Equal(new[] { "EasyThrowAxes", "MediumKillMonsters", "HardCombo" }, missions.ActiveMissionData.Select(a => a.Id));

		Assert.True(TapNextUntil(() => MenuManager.Instance.TopMenu is ShopMenuNGUI));   // the first time, Next leads to the shop
		TestGame.Restart();
		Assert.Equal(1, PersistentPlayerData.Instance.PlayerLevelIndex);
		Assert.Equal("MediumKillMonsters", PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData[1].Id);
	}

	[Fact]
	public void J12_WrapUpTalliesEachStatThenNextGoesOn()
	{
		ReturningPlayer();
		Player player = PlayFromTheShop();
		KillSlime(player);
		player.TakeDamage(1000, null);
		Assert.True(TapNextUntil(() => MenuManager.Instance.TopMenu is NGUIWrapUpMenu));
		EngineHost.Step();

		UILabel stat = Object.FindObjectOfType<NGUIWrapUpStatDisplay>().GetComponentsInChildren<UILabel>(true)[0];
		List<string> shown = new List<string>();   // each state's label, as it slides in
		Assert.True(EngineHost.RunUntil(() =>
		{
			if (shown.Count == 0 || shown.Last().Split(':')[0] != stat.text.Split(':')[0]) shown.Add(stat.text);
			return shown.Count == 9;
		}, 1500));
		Assert.Equal(new[] { "Gold", "", "Distance", "Slayed", "Axes", "Metal Slug", "Flaming Snowball", "Anu-bust", "Gold" },
		             shown.Select(s => s.Split(':')[0].Trim()));
		Assert.EndsWith("1", shown[3]);

		Program.Press("GoToNext");   // the daily bonus is due, but with no server time the error menu comes first
		EngineHost.RunFrames(10);
		Assert.True(((LoginBonusErrorMenu)MenuManager.Instance.TopMenu).ShouldGoToShopWhenDone);
	}

	[Fact]
	public void J13_GameEventsCompleteAMissionAndSkippingOneCostsItsPrice()
	{
		Player player = StartFirstRun();
		PersistentPlayerData data = PersistentPlayerData.Instance;
		MissionDataTracker missions = data.MissionDataTracker;
		for (int i = 0; i < 2; i++) KillSlime(player);   // after the tutorial's two
		Assert.False(missions.ActiveMissionData[0].IsComplete());   // SlimeKill01: kill 5 slimes
		KillSlime(player);
		Assert.True(missions.ActiveMissionData[0].IsComplete());
		Assert.Equal(1, data.LastGame.MissionBeatenCount);

		player.TakeDamage(1000, null);
		NGUIMissionDisplay card = null;
		Assert.True(TapNextUntil(() => MenuManager.Instance.TopMenu is NGUIMissionUpdateMenu menu
			&& (card = menu.GetComponentsInChildren<NGUIMissionDisplay>().FirstOrDefault(c => Child(c, "SkipButton").activeSelf)) != null));
		card.OpenSkipDialog();
		NGUIMissionSkipPopup popup = Object.FindObjectOfType<NGUIMissionSkipPopup>();
		popup.TrySkipMission();   // no Blingonite: nothing is skipped
		Assert.Equal(0, missions.CompletedActiveMissionCount);

		data.PlayerBank.AddCurrency(CurrencyType.Hard, 5);
		popup.TrySkipMission();
		ActiveMissionData skipped = missions.ActiveMissionData.Single(a => a.IsComplete());
		Assert.Equal(5 - skipped.Mission.Cost, data.PlayerBank.GetCurrentValue(CurrencyType.Hard));
	}

	[Fact]
	public void KillsCountForMatchingObjectivesAndOnlyCumulativeMissionsKeepProgressAcrossGames()
	{
		TestGame.Fresh();
		MissionDataTracker missions = PersistentPlayerData.Instance.MissionDataTracker;
		Mission slimes = MissionManager.Instance.GetMissionByID("SlimeKill01");              // 5 slimes in a game
		Mission monsters = MissionManager.Instance.GetMissionByID("MediumKillMonsters");     // 25 of any monster, cumulative
		missions.ActivateNewMission(monsters);
		MissionEventHandler.Instance.HandleNewGameStarting();
		Monster slime = ((GameObject)Object.Instantiate(Resources.Load("Slime"))).GetComponent<Monster>();
		MissionEventHandler.Instance.HandleMonsterKill(slime, MiniGameType.MaxWalk);
		MissionEventHandler.Instance.HandleMonsterKill(slime, MiniGameType.MaxWalk);
		MissionEventHandler.Instance.HandleMonsterKill(slime, MiniGameType.RunningMount);   // another mini-game's kill
		Assert.Equal(" (2/5)", missions.GetMissionProgressAsString(slimes));
		Assert.Equal(" (2/25)", missions.GetMissionProgressAsString(monsters));

		MissionEventHandler.Instance.HandleNewGameStarting();
		missions = new MissionDataTracker((JSONClass)missions.GetAsJSON());   // as the save holds it
		Assert.Equal(" (0/5)", missions.GetMissionProgressAsString(slimes));
		Assert.Equal(" (2/25)", missions.GetMissionProgressAsString(monsters));
	}

	[Fact]
	public void J22_ASelectedSagaLevelPlaysToItsEndAndRecordsStarsAndScore()
	{
		ReturningPlayer();
		Program.Press("DoPlaySaga");
		EngineHost.RunFrames(5);
		Object.FindObjectsOfType<SagaLevelSelectButton>().First(b => b.gameObject.activeInHierarchy).SendMessage("OnClick");
		EngineHost.RunFrames(5);
		Program.Press("DoPlay");   // SagaLevelInfoMenu: on through the shop
		Player player = PlayFromTheShop();
		Assert.Equal("Saga2", SagaManager.Instance.CurrentSagaLevel.ID);

		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is SagaLevelCompleteMenu, 6000));

		UserSagaLevelData record = PersistentPlayerData.Instance.GetUserSagaLevelData("Saga2");
		Assert.Equal(1, record.StarCount);   // score 300 met; 5 kills and combos not
		Assert.Equal(player.Score, record.HighScore);
	}

	[Fact]
	public void J23_TheBookListsItsChaptersAndTheEntriesOfOne()
	{
		TestGame.Fresh();
		PSDKMgr.TestBannerReady = true;
		TestGame.BootToMainMenu();
		Program.Press("GotoGuide");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is BookMenu, 300));
		EngineHost.Step();
		IPsdkBanners banner = PSDKMgr.Instance.GetBannersService();
		Assert.True(banner.IsActive());   // the book's banner ad

		ChapterEntry[] chapters = Active<ChapterEntry>();
		Assert.Equal(new[] { "Areas", "Pickups", "Threats" }, chapters.Select(c => c.GetComponentInChildren<UILabel>().text));
		Assert.Equal(4, Active<ChapterTab>().Length);
		chapters[2].HandlePressed();
		EngineHost.Step();
		Assert.Equal(new[] { "LilDragon", "Slime" }, Active<BookEntry>().Select(e => e.name));
		Active<ChapterTab>().First(t => t.Chapter == BookChapter.Areas).HandlePressed();
		EngineHost.Step();
		Assert.Equal(BookManager.Instance.AreaEntries.Count, Active<BookEntry>().Length);

		Program.Press("GoBack");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 300));
		Assert.False(banner.IsActive());
	}

	[Fact]
	public void J24_TheFirstRunFollowsTheTutorialStagesAndTheHelmetAdvancesTheStage()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		Program.Press("DoPlay");
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<NGUIPopupMenu>() != null, 300));
		Assert.Equal("Start_Tutorial", Application.loadedLevelName);
		Tutorial tutorial = Object.FindObjectOfType<Tutorial>();
		Assert.True(GameClock.Instance.IsPaused);   // stage 0 waits for the Okay of its popup
		Object.FindObjectOfType<NGUIPopupMenu>().HandleOption0();
		Assert.False(GameClock.Instance.IsPaused);
		Monster[] slimes = SwipeThroughTheTutorialSlimes();   // stage 1 needs both killed by one throw
		Assert.True(EngineHost.RunUntil(() => tutorial == null, 300));   // then stage 2 goes on by itself and ends the tutorial
		Assert.All(slimes, slime => Assert.False(slime.IsAlive));
		Assert.Equal(TutorialStage.NeverPlayed, PersistentPlayerData.Instance.TutorialStage);

		MaxAxeGame.Instance.Player.TakeDamage(1000, null);
		Assert.True(TapNextUntil(() => MenuManager.Instance.TopMenu is ShopMenuNGUI));
		EngineHost.RunFrames(30);
		Assert.Equal(ShopTutorialType.Helmet, ((ShopMenuNGUI)MenuManager.Instance.TopMenu).ShopTutorialType);
		Active<ShopMenuCategory>().First(c => c.Name == "Helm").HandleButtonPress();
		EngineHost.RunFrames(30);
		ShopMenuItem bucket = Active<ShopMenuItem>().First(i => i.ItemData.IDString == "RustyBucket");
		bucket.SendMessage("OnPress", true);
		bucket.SendMessage("OnPress", false);
		EngineHost.RunFrames(30);
		Program.Press("HandleBuyItemForSoftButtonPress");
		Assert.Equal(TutorialStage.BoughtHelm, PersistentPlayerData.Instance.TutorialStage);
		Assert.Equal(string.Empty, StartLevelManager.Instance.GetNextTutorialLevelName());
	}

	/// <summary>A fresh game: Play on the main menu, and Okay on the first tutorial popup.</summary>
	static Player StartFirstRun()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		Program.Press("DoPlay");
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<NGUIPopupMenu>() != null, 300));
		Object.FindObjectOfType<NGUIPopupMenu>().HandleOption0();
		SwipeThroughTheTutorialSlimes();
		EngineHost.RunFrames(30);
		return MaxAxeGame.Instance.Player;
	}

	/// <summary>Once the tutorial's throw stage has put its slimes ahead, a finger drawn from the player up through them.</summary>
	static Monster[] SwipeThroughTheTutorialSlimes()
	{
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<Monster>().Length == 2 && !MaxAxeGame.Instance.Player.IsCockBlocked, 60));
		Monster[] slimes = Object.FindObjectsOfType<Monster>();
		for (int i = 0; i <= 5; i++)
		{
			Input.SetTouches(new Touch { position = new Vector2(320f, 480f + 84f * i) });
			EngineHost.Step();
		}
		Input.SetTouches();
		return slimes;
	}

	/// <summary>A fresh game at the main menu of a player who bought the helmet and the axe before.</summary>
	static void ReturningPlayer()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		PersistentPlayerData data = PersistentPlayerData.Instance;
		data.PlayerBank.AddCurrency(CurrencyType.Gold, 1750);
		data.BuyItem(ItemManager.Instance.GetItemByID("RustyBucket"), CurrencyOption.Soft);
		data.BuyItem(ItemManager.Instance.GetItemByID("HDSpecial"), CurrencyOption.Soft);
	}

	/// <summary>From the main menu's Play (or a saga level's) to the shop, then its Play into a run.</summary>
	static Player PlayFromTheShop()
	{
		if (!(MenuManager.Instance.TopMenu is ShopMenuNGUI)) Program.Press("DoPlay");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is ShopMenuNGUI, 300));
		EngineHost.RunFrames(30);
		Program.Press("HandlePlayButtonPress");
		Assert.True(EngineHost.RunUntil(() => MaxAxeGame.Instance != null && MenuManager.Instance.TopMenu is NGUIGameHUD, 300));
		return MaxAxeGame.Instance.Player;
	}

	/// <summary>Taps the mission update menu's Next whenever it shows, until the condition holds.</summary>
	static bool TapNextUntil(Func<bool> inDone)
	{
		return EngineHost.RunUntil(() =>
		{
			if (inDone()) return true;
			NGUIMissionUpdateMenu menu = MenuManager.Instance.TopMenu as NGUIMissionUpdateMenu;
			if (menu != null && Child(menu, "NextButton").activeSelf) menu.HandleNextPushed();
			return false;
		}, 1500);
	}

	/// <summary>A slime ahead of the player, and the axe hit that kills it (what Axe.OnTriggerEnter passes on).</summary>
	static void KillSlime(Player inPlayer)
	{
		Monster slime = Spawn<Monster>("Slime", inPlayer);
		slime.TakeDamage(slime.Health, inPlayer, null);
	}

	static T Spawn<T>(string inPrefab, Player inNear) where T : Component
	{
		GameObject go = (GameObject)Object.Instantiate(Resources.Load(inPrefab), inNear.transform.position + new Vector3(0, 0, -4), Quaternion.identity);
		EngineHost.Step();
		return go.GetComponent<T>();
	}

	static GameObject Child(Component inParent, string inName)
	{
		return inParent.GetComponentsInChildren<Transform>(true).First(t => t.name == inName).gameObject;
	}

	static T[] Active<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
	}
}
