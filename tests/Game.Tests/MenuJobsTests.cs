using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Jobs J2, J3, J14-J17, J25, J26: the menus reached from the main menu, through their own handlers.</summary>
public class MenuJobsTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	[Fact]
	public void J2_FirstRunPicksASkinAndSettingsReopensThePicker()
	{
		Fresh();
		Application.LoadLevel("Loader");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIIntroCharacterPicker, 3000));
		Program.Press("HandleChoseMaxine");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 300));
		Assert.Equal("Maxine", Saved().PlayerSkin);

		// The second start finds the save: no picker, straight to the main menu with the same skin.
		TestGame.Restart();
		Application.LoadLevel("Loader");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu" && MenuManager.Instance.TopMenu is NGUIMainMenu, 3000));
		Assert.Equal("Maxine", PersistentPlayerData.Instance.PlayerSkin);
		EngineHost.RunFrames(150);   // the intro plays to its end
		Program.Press("GoToSettingsMenu");
		EngineHost.RunFrames(15);
		Click(Button("_CharacterSelectButton"));
		EngineHost.RunFrames(30);
		Assert.IsType<NGUIIntroCharacterPicker>(MenuManager.Instance.TopMenu);
		Program.Press("HandleChoseMaximus");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 300));
		Assert.Equal("Maximus", Saved().PlayerSkin);
		Assert.Equal("", Exceptions());
	}

	[Fact]
	public void J3_MainMenuHandlersPushAndPopEachMenu()
	{
		PastTutorials();
		var menus = new Dictionary<string, Type>
		{
			{ "DoPlay", typeof(ShopMenuNGUI) }, { "GoToMissionMenu", typeof(NGUIMissionUpdateMenu) }, { "GoToFree", typeof(NGUIFreeStuff) },
			{ "GoToSettingsMenu", typeof(SettingsMenu) }, { "GoToTiltMenu", typeof(TiltMenu) }, { "GoToShareMenu", typeof(ShareMenu) },
			{ "DoInboxButton", typeof(InboxMenu) },
		};
		foreach (KeyValuePair<string, Type> pair in menus)
		{
			Assert.True(Program.Press(pair.Key), pair.Key);
			EngineHost.RunFrames(20);
			Assert.IsType(pair.Value, MenuManager.Instance.TopMenu);
			Assert.Equal(1, MenuManager.Instance.StackSize);
			MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight);
			EngineHost.RunFrames(20);
			Assert.IsType<NGUIMainMenu>(MenuManager.Instance.TopMenu);
		}

		// The leaderboard opens its popup once the player is signed in to Play Games.
		GameObject leaderboard = MenuManager.Instance.TopMenu.GetComponentsInChildren<NGUILeaderboardPopupMenu>(true)[0].gameObject;
		Assert.False(leaderboard.activeSelf);
		PlayGameServices.TestSignIn("p1", "Player One");
		Program.Press("DoLeaderboard");
		EngineHost.RunFrames(5);
		Assert.True(leaderboard.activeSelf);
		Assert.Equal("", Exceptions());
	}

	[Fact]
	public void J14_ShopBuysUpgradesAndEquipsAndOffersConversionWhenShort()
	{
		PersistentPlayerData player = PastTutorials();
		player.UnlockItem("RustyBucket");   // what finishing level 1 unlocks
		player.UnlockItem("SmallMagnet");
		player.PlayerBank.AddCurrency(CurrencyType.Gold, 1000);
		Program.Press("DoPlay");
		EngineHost.RunFrames(10);
		ShopMenuNGUI shop = (ShopMenuNGUI)MenuManager.Instance.TopMenu;
		Assert.Equal(ShopTutorialType.None, shop.ShopTutorialType);
		Assert.Equal(ShopCategoryManager.Instance.Categories.Select(c => c.Name), shop.GetComponentsInChildren<ShopMenuCategory>(true).Select(c => c.name));

		Tap(shop, "Helm", "RustyBucket");
		Assert.Equal(new[] { "DefaultHead", "RustyBucket", "KnightHelm" }, shop.GetComponentsInChildren<ShopMenuItem>(true).Select(i => i.ItemID));
		Program.Press("HandleBuyItemForSoftButtonPress");
		EngineHost.RunFrames(60);
		Assert.Equal(ItemStatus.Equipped, player.GetItemStatus("RustyBucket"));
		Assert.Equal(750, player.PlayerBank[CurrencyType.Gold]);
		Program.Press("HandleBuyItemForSoftButtonPress");   // the next level: an upgrade
		EngineHost.RunFrames(60);
		Assert.Equal(1, player.GetItemLevel("RustyBucket"));
		Assert.Equal(0, player.PlayerBank[CurrencyType.Gold]);

		Tap(shop, "Helm", "DefaultHead");
		Program.Press("HandleWideButtonPress");   // Equip
		EngineHost.RunFrames(60);
		Assert.Equal(ItemStatus.Equipped, player.GetItemStatus("DefaultHead"));
		Assert.Equal(ItemStatus.Owned, player.GetItemStatus("RustyBucket"));

		Tap(shop, "Bling", "SmallMagnet");
		Program.Press("HandleBuyItemForSoftButtonPress");
		EngineHost.RunFrames(10);
		Assert.True(player.GetItemStatus("SmallMagnet") < ItemStatus.Owned);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CurrencyConversionPopup>());

		PersistentPlayerData saved = Saved();   // buying and upgrading save; equipping waits for the next save
		Assert.Equal(1, saved.GetItemLevel("RustyBucket"));
		Assert.Equal(0, saved.PlayerBank[CurrencyType.Gold]);
		Assert.Equal("", Exceptions());
	}

	[Fact]
	public void J15_ConversionAndRealMoneyPurchasesGoThroughTheStore()
	{
		PersistentPlayerData player = PastTutorials();
		player.UnlockItem("SmallMagnet");
		player.PlayerBank.AddCurrency(CurrencyType.Gold, 100);
		player.PlayerBank.AddCurrency(CurrencyType.Hard, 5);
		Program.Press("DoPlay");
		EngineHost.RunFrames(10);
		ShopMenuNGUI shop = (ShopMenuNGUI)MenuManager.Instance.TopMenu;

		// 300 gold short at 100 gold a Blingonite: 3 Blingonite cover it and the magnet is bought.
		Tap(shop, "Bling", "SmallMagnet");
		Program.Press("HandleBuyItemForSoftButtonPress");
		EngineHost.RunFrames(10);
		UnityEngine.Object.FindObjectOfType<CurrencyConversionPopup>().HandleConfirmButtonPress();
		EngineHost.RunFrames(60);
		Assert.Equal(ItemStatus.Equipped, player.GetItemStatus("SmallMagnet"));
		Assert.Equal(0, player.PlayerBank[CurrencyType.Gold]);
		Assert.Equal(2, player.PlayerBank[CurrencyType.Hard]);

		// Buying Blingonite for money: the store answers unpaid, nothing is granted.
		Program.Press("HandleAddBlingoniteButtonPress");
		EngineHost.RunFrames(10);
		BuyCurrency("BlingPile");
		Assert.Equal(2, player.PlayerBank[CurrencyType.Hard]);
		Assert.False(player.AccountData.HasGoodTransactions);

		// The store pays once: the game grants the pack and records the transaction.
		GooglePurchase paid = null;
		Action<GooglePurchase> capture = p => paid = p;
		GoogleIABManager.purchaseSucceededEvent += capture;
		GoogleIAB.TestPayNextPurchase();
		Program.Press("HandleAddBlingoniteButtonPress");
		EngineHost.RunFrames(10);
		BuyCurrency("BlingPile");
		GoogleIABManager.purchaseSucceededEvent -= capture;
		Assert.Equal(52, player.PlayerBank[CurrencyType.Hard]);
		Assert.True(player.AccountData.HasRecordedTransaction(paid.purchaseToken));

		// The same transaction delivered again is refused.
		object google = PlatformServices.Instance.IAPManager;
		google.GetType().GetMethod("purchaseSucceededEvent", Any).Invoke(google, new object[] { paid });
		Assert.Equal(52, player.PlayerBank[CurrencyType.Hard]);
		Assert.True(Saved().AccountData.HasRecordedTransaction(paid.purchaseToken));
		Assert.Equal("", Exceptions());
	}

	[Fact]
	public void J16_FreeStuffRowsVideoWithoutAdAndSocialRewardOnce()
	{
		PersistentPlayerData player = PastTutorials();
		Program.Press("GoToFree");
		EngineHost.RunFrames(20);
		NGUIFreeStuff menu = (NGUIFreeStuff)MenuManager.Instance.TopMenu;
		Assert.Equal(new[] { "FreeVideoGold", "FacebookSignInReward", "FacebookLikeReward" }, Rows(menu).Select(r => Item(r).IDString));

		int gold = player.PlayerBank[CurrencyType.Gold];
		Rows(menu).First(r => Item(r).IDString == "FreeVideoGold").HandleActionPressed();
		EngineHost.RunFrames(10);
		Assert.Equal(gold, player.PlayerBank[CurrencyType.Gold]);

		FB.TestSignIn("fb1", "token");
		Rows(menu).First(r => Item(r).IDString == "FacebookSignInReward").HandleActionPressed();
		EngineHost.RunFrames(10);
		Assert.Equal(gold + 500, player.PlayerBank[CurrencyType.Gold]);
		Assert.DoesNotContain(Rows(menu), r => Item(r).IDString == "FacebookSignInReward");
		Assert.True(Saved().HasRewardForSigningInFacebook);
		Assert.Equal("", Exceptions());
	}

	[Fact]
	public void J17_DailyLoginBonusIsGrantedOnceAndNeedsATrustedClock()
	{
		PersistentPlayerData player = PastTutorials();
		player.LastVersionPlayed = VersionInfo.Instance.Version;
		DateTime yesterday = DateTime.Now.AddDays(-1);
		typeof(PersistentPlayerData).GetProperty("DailyLoginTracker").SetValue(player, new DailyLoginTracker((SimpleJSON.JSONClass)SimpleJSON.JSON.Parse(
			"{\"LastYearBonusReceived\":" + yesterday.Year + ",\"LastDayBonusReceived\":" + yesterday.DayOfYear + ",\"ConsecutiveDaysBonusReceived\":2}")));
		player.Save();
		int streak;
		Assert.True(player.DailyLoginTracker.IsEligibleForBonus(out streak));
		Assert.Equal(3, streak);

		// A signed server time four days away from the device clock: the error menu instead of the bonus.
		BootWithTimeServer(DateTimeOffset.UtcNow.AddDays(-4));
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is LoginBonusErrorMenu, 600));

		// A true time: the bonus waits for the rewarded video that can double it, then day 3 of the calendar (one Rez)
		// is granted on accept and recorded.
		BootWithTimeServer(DateTimeOffset.UtcNow);
		EngineHost.RunFrames(60);
		Assert.IsType<NGUIMainMenu>(MenuManager.Instance.TopMenu);
		TabTale.Plugins.PSDK.PSDKMgr.TestRewardedAdReady = true;
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is LoginBonusMenu, 600));
		player = PersistentPlayerData.Instance;
		int rez = player.PlayerBank[CurrencyType.Rez];
		EngineHost.RunFrames(60);
		MenuManager.Instance.TopMenu.GetComponentsInChildren<LoginBonusElement>(true)[2].OnPressed();
		EngineHost.RunFrames(5);
		UnityEngine.Object.FindObjectOfType<LoginBonusDetailPopup>().HandleAccept();
		EngineHost.RunFrames(20);
		Assert.Equal(rez + 1, player.PlayerBank[CurrencyType.Rez]);
		Assert.IsType<NGUIMainMenu>(MenuManager.Instance.TopMenu);
		DailyLoginTracker tracker = Saved().DailyLoginTracker;
		Assert.Equal(3, tracker.ConsecutiveDaysBonusReceived);
		Assert.False(tracker.IsEligibleForBonus(out streak));
		Assert.Equal("", Exceptions());
	}

	[Fact]
	public void J17_TrackerStartsANewStreakAfterAGapAndNothingTwiceADay()
	{
		TestGame.Fresh();
		Func<DateTime, int, DailyLoginTracker> last = (day, streak) => new DailyLoginTracker((SimpleJSON.JSONClass)SimpleJSON.JSON.Parse(
			"{\"LastYearBonusReceived\":" + day.Year + ",\"LastDayBonusReceived\":" + day.DayOfYear + ",\"ConsecutiveDaysBonusReceived\":" + streak + "}"));
		int days;
		Assert.True(last(DateTime.Now.AddDays(-3), 4).IsEligibleForBonus(out days));
		Assert.Equal(1, days);
		Assert.False(last(DateTime.Now, 4).IsEligibleForBonus(out days));
		Assert.False(last(DateTime.Now.AddDays(2), 4).IsEligibleForBonus(out days));   // a clock set back
		DailyLoginTracker tracker = last(DateTime.Now.AddDays(-1), 4);
		tracker.RecordBonusReceived(false);
		tracker.RecordBonusReceived(false);
		Assert.Equal(5, tracker.ConsecutiveDaysBonusReceived);
	}

	[Fact]
	public void J25_RateAppHintComesAfterEnoughGamesAndOpensTheStore()
	{
		PersistentPlayerData player = PastTutorials();
		for (int i = 0; i < 5; i++) player.IncrementLevel();
		for (int i = 0; i < 10; i++) player.IncrementGamesPlayedCount();
		player.LastGame.GetType().GetProperty("DidBeatHighScore").SetValue(player.LastGame, true);
		Assert.NotEqual(Hint.Type.RateApp, HintManager.Instance.GetWrapUpHint()?.HintType);
		player.IncrementGamesPlayedCount();
		HintManager.Instance.CacheHintForShop();   // as the wrap-up's Next does

		Program.Press("DoPlay");
		EngineHost.RunFrames(10);
		ShopHintPopup popup = UnityEngine.Object.FindObjectOfType<ShopHintPopup>();
		popup.HandleRightButtonPress();
		Assert.Equal(PlatformServices.Instance.IAPManager.RateAppURL, Application.LastOpenedURL);
		Assert.StartsWith("market://details?id=", Application.LastOpenedURL);
		Assert.True(Saved().HasRatedThisVersion);
		Assert.Equal("", Exceptions());
	}

	[Fact]
	public void J26_SettingsSaveSoundAndMusicResetTheProfileAndShowCredits()
	{
		PastTutorials();
		Program.Press("GoToSettingsMenu");
		EngineHost.RunFrames(15);
		SettingsMenu settings = (SettingsMenu)MenuManager.Instance.TopMenu;
		Assert.Equal(Resources.Load<TextAsset>("Credits").text, ((TextAsset)typeof(SettingsMenu).GetField("_Credits", Any).GetValue(settings)).text);

		Click(Button("_SoundFXOnButton"));
		Click(Button("_MusicOnButton"));
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(0f, Saved().SFXLevel);
		Assert.Equal(0f, Saved().MusicLevel);
		Click(Button("_MusicOffButton"));
		Assert.Equal(1f, Saved().MusicLevel);

		Click(Button("_ResetProfileButton"));
		Assert.True(SharedUI.Instance.PopupDialog.IsVisible);
		EngineHost.RunFrames(40);   // the dialog takes presses after a second
		Click(((PrettyButton)typeof(PopupDialog).GetField("_Option1Button", Any).GetValue(SharedUI.Instance.PopupDialog)).ButtonRect);   // Yes
		Assert.Equal(ItemStatus.ForSale, Saved().GetItemStatus("HDSpecial"));
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 300));
		Assert.Equal("", Exceptions());
	}

	/// <summary>A player who has played the first run and bought the HD Special (which the axe tutorial gives).</summary>
	static PersistentPlayerData PastTutorials()
	{
		Fresh();
		TestGame.BootToMainMenu();
		EngineHost.RunFrames(150);   // the intro plays to its end
		PersistentPlayerData player = PersistentPlayerData.Instance;
		player.PlayerBank.AddCurrency(CurrencyType.Gold, 1500);
		player.BuyItem(ItemManager.Instance.GetItemByID("HDSpecial"), CurrencyOption.Soft);
		return player;
	}

	/// <summary>A new start of the game with the time server answering inTime, signed.</summary>
	static void BootWithTimeServer(DateTimeOffset inTime)
	{
		string time = inTime.ToUnixTimeSeconds().ToString();
		using (LocalServer server = new LocalServer(new Dictionary<string, byte[]> { { "/T.txt", Encoding.UTF8.GetBytes(time + "\n" + DataJobsTests.Sign(DataJobsTests.TimeKey, time)) } }))
		{
			TestGame.Restart();
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "cdn.example=http://127.0.0.1:9;jenkins.example=http://127.0.0.1:9;time.example=" + server.Url);
			Application.LoadLevel("Loader");
			Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 600));
			EngineHost.RunFrames(5);
		}
	}

	/// <summary>Selects a category and taps one of its item cards, as NGUI sends the press and the release.</summary>
	static void Tap(ShopMenuNGUI inShop, string inCategory, string inItem)
	{
		inShop.GetComponentsInChildren<ShopMenuCategory>(true).First(c => c.name == inCategory).HandleButtonPress();
		EngineHost.RunFrames(1);
		ShopMenuItem card = inShop.GetComponentsInChildren<ShopMenuItem>(true).First(c => c.ItemID == inItem);
		card.SendMessage("OnPress", true);
		card.SendMessage("OnPress", false);
		EngineHost.RunFrames(30);
	}

	/// <summary>Presses the pack's button in the open buy-currency popup and lets the store answer.</summary>
	static void BuyCurrency(string inItem)
	{
		CurrencyMenuItem pack = UnityEngine.Object.FindObjectsOfType<CurrencyMenuItem>().First(m => ((ItemData)typeof(CurrencyMenuItem).GetField("_ItemData", Any).GetValue(m)).IDString == inItem);
		pack.HandleButtonPress();
		EngineHost.RunFrames(30);
	}

	static List<FreeStuffItem> Rows(NGUIFreeStuff inMenu) { return (List<FreeStuffItem>)typeof(NGUIFreeStuff).GetField("_FreeStuffItems", Any).GetValue(inMenu); }

	static ItemData Item(FreeStuffItem inRow) { return (ItemData)typeof(FreeStuffItem).GetField("_Item", Any).GetValue(inRow); }

	/// <summary>The top (IMGUI) menu's button, as the player sees it.</summary>
	static Rect Button(string inButtonField)
	{
		BaseMenu menu = MenuManager.Instance.TopMenu;
		return ((PrettyButton)menu.GetType().GetField(inButtonField, Any).GetValue(menu)).ButtonRect;
	}

	/// <summary>A tap (mouse press and release) on the middle of a rect of the 640x960 GUI, for one frame.</summary>
	static void Click(Rect inRect)
	{
		Input.mousePosition = new Vector3(inRect.center.x, Screen.height - inRect.center.y, 0f);
		Input.SetMouseButton(0, true);
		Input.SetMouseButton(0, false);
		EngineHost.Step();
	}

	/// <summary>The save as a new start of the game would read it, once the saves queued on the pool threads are written
	/// (each holds the player data's lock while it writes).</summary>
	static PersistentPlayerData Saved()
	{
		TestGame.SettleSaves();
		return (PersistentPlayerData)Activator.CreateInstance(typeof(PersistentPlayerData), true);
	}

	static void Fresh()
	{
		TestGame.Fresh();
		AndroidJavaObject.CallLog.Clear();
	}

	/// <summary>The exceptions the game logged (they go to the crash reporter's Android plugin).</summary>
	static string Exceptions() { return string.Join("|", AndroidJavaObject.CallLog.Where(c => c.Contains(".LogException("))); }
}
