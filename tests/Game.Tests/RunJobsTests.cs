using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs J4-J9 of a run: start, play, mammoth, pause, rez, dice; each from the main menu's Play.</summary>
public class RunJobsTests
{
	/// <summary>A player past the tutorials (the tutorial axe bought) presses Play, then the shop's Play.</summary>
	static Player StartRun(string inLastStartLevel = "none")
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		PersistentPlayerData data = PersistentPlayerData.Instance;
		data.TutorialStage = TutorialStage.GotDailyMission;
		data.PlayerBank.AddCurrency(CurrencyType.Hard, 100);
		data.BuyItem(ItemManager.Instance.GetItemByID("HDSpecial"), CurrencyOption.Hard);
		data.LastStartLevel = inLastStartLevel;
		Program.Press("DoPlay");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is ShopMenuNGUI, 100));
		EngineHost.RunFrames(10);
		Program.Press("HandlePlayButtonPress");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIGameHUD, 100));
		EngineHost.RunFrames(30);
		return MaxAxeGame.Instance.Player;
	}

	static T Place<T>(string inPrefab, Vector3 inPosition) where T : Component
	{
		return ((GameObject)Object.Instantiate(Resources.Load(inPrefab), inPosition, Quaternion.identity)).GetComponent<T>();
	}

	/// <summary>
	/// A finger goes down just ahead of the player, drags to past the last target and lifts; the flying axe's
	/// trigger meets each target it passes. Returns once the axe is back in the pool.
	/// </summary>
	static void Throw(Player inPlayer, params PlayerOrAxeTarget[] inTargets)
	{
		Camera camera = Camera.main;
		Vector3 start = inPlayer.transform.position + new Vector3(0f, 1f, -1.5f);
		Vector3 end = inTargets[inTargets.Length - 1].transform.position + new Vector3(0f, 1f, -2f);
		for (int i = 0; i <= 5; i++)
		{
			Input.SetTouches(new Touch { position = camera.WorldToScreenPoint(Vector3.Lerp(start, end, i / 5f)) });
			EngineHost.Step();
		}
		Axe axe = inPlayer.CockedAxe;
		Assert.NotNull(axe);
		Input.SetTouches();
		Assert.True(EngineHost.RunUntil(() => !axe.gameObject.activeSelf, 100));
	}

	/// <summary>Monsters run into the player until it dies, then the fall-over runs out.</summary>
	static void Die(Player inPlayer)
	{
		for (int i = 0; i < 20 && !inPlayer.IsDead; i++)
		{
			Place<Monster>("Slime", inPlayer.transform.position);
			EngineHost.Step();
		}
		Assert.True(inPlayer.IsDead);
		EngineHost.RunFrames((int)(MaxAxeGame.Instance.DurationBeforeGameOverUI / EngineHost.FrameStep) + 2);
	}

	/// <summary>Waits until a menu of that type is on top and has finished coming in, so its buttons answer.</summary>
	static T WaitForMenu<T>() where T : BaseMenu
	{
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is T && !MenuManager.Instance.TopMenu.IsTransitioning, 300));
		return (T)MenuManager.Instance.TopMenu;
	}

	[Fact]
	public void J4_PlayPicksTheTutorialLevelThenAStartLevelOtherThanTheLastOne()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		Program.Press("DoPlay");
		Assert.True(EngineHost.RunUntil(() => MaxAxeGame.Instance != null, 100));
		Assert.Equal("Start_Tutorial", Application.loadedLevelName);
		Assert.Equal("Start_Tutorial", PersistentPlayerData.Instance.LastStartLevel);

		// Past the tutorial, Play goes through the shop, and the level is never the last one played.
		StartRun("Start_Meadow");
		Assert.Equal("Start_Bridge", Application.loadedLevelName);
		Assert.Equal("Start_Bridge", PersistentPlayerData.Instance.LastStartLevel);
	}

	[Fact]
	public void J5_ThrownAxesDamageAndKillAlongTheirPathAndCombosAndDistanceScore()
	{
		Player player = StartRun();
		float scorePerMeter = MaxAxeGame.Instance.ScorePerMeter;
		Assert.True(player.DistanceTravelled > 1f);
		Assert.Equal(scorePerMeter * player.DistanceTravelled, player.Score, 2);

		Vector3 at = player.transform.position;
		Monster slime = Place<Monster>("Slime", at + new Vector3(0f, 0f, -6f));
		Coin coin = Place<Coin>("Coin", at + new Vector3(0f, 0f, -12f));
		EngineHost.Step();
		Throw(player, slime);
		Assert.True(slime.IsAlive);
		Assert.Equal(1, slime.Health);

		// The second throw kills it and takes the coin: a two-hit combo pays the slime's 10 twice (ComboTable x2).
		float distance = player.DistanceTravelled, score = player.Score;
		Throw(player, slime, coin);
		Assert.False(slime.IsAlive);
		Assert.Equal(1, player.PermaRecord.GetValue(TypeHasher.GetHash(MonsterType.Slime, MiniGameType.MaxWalk)));
		Assert.Equal(1, player.CurrencyBank.GetCurrentValue(CurrencyType.Gold));
		Assert.Equal(2, player.AxeThrowCount);
		Assert.Equal(score + scorePerMeter * (player.DistanceTravelled - distance) + 20f, player.Score, 2);

		// Tiles stream in ahead of the player as it walks.
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<LevelBase>().Length == 3, 1500));
		Assert.True(Object.FindObjectsOfType<LevelBase>().Min(l => l.transform.position.z) < player.transform.position.z - 30f);

		// A slime that runs into the player dies of it and pays its 10 once.
		distance = player.DistanceTravelled;
		score = player.Score;
		slime = Place<Monster>("Slime", player.transform.position);
		EngineHost.Step();
		Assert.False(slime.IsAlive);
		Assert.Equal(score + scorePerMeter * (player.DistanceTravelled - distance) + 10f, player.Score, 2);
	}

	[Fact]
	public void J6_TheTestMammothLevelBringsAMountToRideTiltToSteerTapToJumpThenDismountWithItsDistance()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// Start_Mammoth holds the start trigger, and its streaming begins in the procedural Mammoth event's context.
		Program.Press("DoTestMammoth");
		Assert.True(EngineHost.RunUntil(() => MaxAxeGame.Instance != null && MaxAxeGame.Instance.Player.Mount != null, 300));
		Player player = MaxAxeGame.Instance.Player;
		RunningMount mount = player.Mount;
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<NGUIPopupMenu>() != null, 30));
		Object.FindObjectOfType<NGUIPopupMenu>().HandleOption0(); // the first ride's instructions
		Assert.False(GameClock.Instance.IsPaused);

		// Tilting the device right by 30 degrees steers the whole dodge offset sideways.
		Input.acceleration = new Vector3(0.5f, 0f, -0.866f);
		EngineHost.RunFrames(30);
		Assert.Equal(4f, Mathf.Abs(mount.transform.position.x - mount.PathBase.x), 2);

		// A tap jumps.
		Input.mousePosition = new Vector3(320f, 400f, 0f);
		Input.SetMouseButton(0, true);
		EngineHost.Step();
		Input.SetMouseButton(0, false);
		EngineHost.RunFrames(10);
		Assert.True(mount.transform.position.y > 1f);
		// Back on the ground, the W key jumps as well.
		Assert.True(EngineHost.RunUntil(() => mount.transform.position.y < 0.01f, 100));
		Input.SetKey(KeyCode.W, true);
		EngineHost.Step();
		Input.SetKey(KeyCode.W, false);
		EngineHost.RunFrames(10);
		Assert.True(mount.transform.position.y > 1f);

		// The ride ends when its life runs out: the player rolls off and walks on, with the ride's distance kept.
		Assert.True(EngineHost.RunUntil(() => player.Mount == null, 3000));
		Assert.True(player.MammothDistance > 100f);
		Assert.True(player.PermaRecord.GetValue(TypeHasher.GetHash(MiscType.Distance, MiniGameType.RunningMount)) > 100);
		Assert.True(EngineHost.RunUntil(() => !mount, 200));
		Assert.Null(Object.FindObjectOfType<MountHUD>());
		float distance = player.DistanceTravelled;
		EngineHost.RunFrames(30);
		Assert.True(player.DistanceTravelled > distance);

		// Past the tutorial tile, the medium band mixes in easy tiles and the hard band easy and medium ones.
		MammothStreamingContext context = new MammothStreamingContext(3, TileUniverse.Instance.GetTileSet("Mammoth"), 0);
		context.IncDifficulty(1f - context.NextDifficultyToLoad);   // difficulty 1, the medium band
		Assert.Contains("Mammoth_Easy_A", Enumerable.Range(0, 30).Select(i => context.PickNextTile().SceneName));
		context.IncDifficulty(1f);
		string[] hard = Enumerable.Range(0, 60).Select(i => context.PickNextTile().SceneName).ToArray();
		Assert.Contains("Mammoth_Easy_A", hard);
		Assert.Contains("Mammoth_Medium_A", hard);
		Assert.Contains("Mammoth_Hard_A", hard);
	}

	[Fact]
	public void J7_PauseStopsTheClockResumeGoesOnAndQuitLeavesWithoutBanking()
	{
		Player player = StartRun();
		Throw(player, Place<Coin>("Coin", player.transform.position + new Vector3(0f, 0f, -5f)));
		Assert.Equal(1, player.CurrencyBank.GetCurrentValue(CurrencyType.Gold));

		// A touch on the pause button, the HUD's top-left corner.
		Input.mousePosition = new Vector3(40f, Screen.height - 40f, 0f);
		Input.SetMouseButton(0, true);
		EngineHost.Step();
		Input.SetMouseButton(0, false);
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIPauseMenu, 30));
		Assert.True(GameClock.Instance.IsPaused);
		float distance = player.DistanceTravelled;
		EngineHost.RunFrames(30);
		Assert.Equal(distance, player.DistanceTravelled);

		Program.Press("DoResume");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIGameHUD && !MenuManager.Instance.TopMenu.IsTransitioning, 60));
		Assert.False(GameClock.Instance.IsPaused);
		EngineHost.RunFrames(10);
		Assert.True(player.DistanceTravelled > distance);

		// The back key pauses too; quitting asks first, and "Yes" leaves for the main menu with the run's gold unbanked.
		Input.SetKey(KeyCode.Escape, true);
		EngineHost.Step();
		Input.SetKey(KeyCode.Escape, false);
		EngineHost.Step();
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIPauseMenu, 30));
		int gold = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold);
		Program.Press("TryToGoToMainMenu");
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<NGUIPopupMenu>() != null, 30));
		Object.FindObjectOfType<NGUIPopupMenu>().HandleOption1();
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 300));
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(gold, PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold));
	}

	[Fact]
	public void J8_RezTokensPayTheTableCostToReviveAndTooFewOfferTheBuyPopup()
	{
		Player player = StartRun();
		PlayerBank bank = PersistentPlayerData.Instance.PlayerBank;
		bank.AddCurrency(CurrencyType.Rez, 2 - bank.GetCurrentValue(CurrencyType.Rez));

		Die(player);
		WaitForMenu<NGUIRezMenu>();
		Program.Press("TryToRez");
		Assert.False(player.IsDead);
		Assert.Equal(player.MaxHealth, player.Health);
		Assert.True(player.Invulnerability.IsInvulnerable);
		Assert.True(PersistentPlayerData.Instance.HasResurrected);
		Assert.Equal(1, bank.GetCurrentValue(CurrencyType.Rez));
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIGameHUD, 60));

		// Once the rez's invulnerability is over, the next death's rez costs the table's next entry, 2: one token is
		// too few, so the buy popup comes up.
		EngineHost.RunFrames(200);
		Die(player);
		WaitForMenu<NGUIRezMenu>();
		Program.Press("TryToRez");
		Assert.True(player.IsDead);
		Assert.Equal(1, bank.GetCurrentValue(CurrencyType.Rez));
		Assert.NotNull(Object.FindObjectOfType<UIBuyCurrencyPopup>());
	}

	[Fact]
	public void J9_AfterStayingDeadADiceTokenRollsTheDiceTableRewardThenTheRunEnds()
	{
		Player player = StartRun();
		player.ReceiveDiceTokens(1, false);
		Die(player);
		WaitForMenu<NGUIRezMenu>();
		Program.Press("StayDead");
		WaitForMenu<NGUIDiceMenu>();

		// The roll is the table's weighted pick: a seed whose pick is a gold reward.
		DiceTable table = Resources.Load<DiceTable>("DiceTable");
		DiceTable.DiceTableEntry entry = null;
		int seed = Enumerable.Range(0, 100).First(s =>
		{
			Random.InitState(s);
			entry = table.GetRandomEntry();
			return entry != null && entry.RewardType == DiceTable.RewardType.Gold;
		});
		int gold = player.CurrencyBank.GetCurrentValue(CurrencyType.Gold);
		int banked = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold);
		Random.InitState(seed);
		Program.Press("RollDice");
		Assert.Equal(0, player.DiceTokenCount);
		Assert.True(EngineHost.RunUntil(() => player.CurrencyBank.GetCurrentValue(CurrencyType.Gold) == gold + entry.Value, 60));

		// No tokens left: the run ends and banks the gold.
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMissionUpdateMenu, 300));
		Assert.Equal(banked + gold + entry.Value, PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold));
	}
}
