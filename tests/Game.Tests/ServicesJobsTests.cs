/*
 * Drives the game's outside services through test doubles and checks what reaches them: Chartboost
 * and PSDK readiness flags, the Flurry and Kamcord test logs, the AndroidJavaObject call log, a
 * real UDP socket and a local HTTP server. Each test begins with TestGame.Fresh and reaches the
 * main menu with TestGame.BootToMainMenu, so no save state carries over between tests. Tests that
 * need a second session call TestGame.Restart and then load the "Loader" scene to boot again.
 * Private fields are reached by reflection where the game exposes no accessor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using ChartboostSDK;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>Ads, analytics, sharing, video recording, tilt networking, J37's minor jobs.</summary>
public class ServicesJobsTests
{
	static FreeStuffItem FreeStuffRow(string inName)
	{
		// Rows are found by GameObject name, "Free Stuff Item " plus the row's label; First
		// throws, failing the test, if the free-stuff menu is not open.
		return UnityEngine.Object.FindObjectsOfType<FreeStuffItem>().First(row => row.name == "Free Stuff Item " + inName);
	}

	[Fact]
	public void J30_StaticAdsHonourLevelChanceAndRemoveAds_RewardedVideoPaysUpToTheDailyLimit()
	{
		TestGame.Fresh();
		Chartboost.TestMakeAdAvailable(true);
		PSDKMgr.TestRewardedAdReady = true;
		TestGame.BootToMainMenu();
		// Collects the location of every interstitial Chartboost reports as displayed, so the
		// count can be matched against what ShowStaticAdWithProbability returned.
		List<string> shown = new List<string>();
		Action<CBLocation> onShown = location => shown.Add(location.ToString());
		Chartboost.didDisplayInterstitial += onShown;
		// The finally unhooks the handler, so later tests never append to this list.
		try
		{
			Ads ads = PlatformServices.Instance.Ads;
			NGUIMainMenu menu = (NGUIMainMenu)MenuManager.Instance.TopMenu;
			// Below MinLevelIndexForAds (2) even a sure chance shows nothing.
			Assert.False(ads.ShowStaticAdWithProbability(1f, "postLevel", 0f, menu));
			// Two level-ups lift the fresh save to the ad minimum.
			PersistentPlayerData.Instance.IncrementLevel();
			PersistentPlayerData.Instance.IncrementLevel();
			// The wrap-up's call, 200 times at ChanceOfAdOnWrapUp 0.5: about half show.
			UnityEngine.Random.InitState(15);
			int attempts = 0;
			for (int i = 0; i < 200; i++)
				if (ads.ShowStaticAdWithProbability(TuningVariables.Instance.ChanceOfAdOnWrapUp, "postLevel", 0f, menu)) attempts++;
			Assert.InRange(attempts, 80, 120);
			// Each true return must match exactly one displayed interstitial at that location.
			Assert.Equal(attempts, shown.Count(l => l == "postLevel"));

			// A returning player's boot message: the session-start ad, once, after DelayTillAdOnMainMenu.
			PersistentPlayerData.Instance.LastVersionPlayed = VersionInfo.Instance.Version;
			PersistentPlayerData.Instance.TutorialStage = TutorialStage.GotRezToken;
			UnityEngine.Random.InitState(1);           // its first roll (0.25) is below the chance of 0.5
			// The first call only schedules the ad, so nothing is shown until frames pass.
			menu.ShowMessageUponInitialBoot();
			Assert.DoesNotContain("sessionStart", shown);
			EngineHost.RunFrames(40);
			// A second boot message must not add another session-start ad, which the count of 1
			// below checks.
			menu.ShowMessageUponInitialBoot();
			EngineHost.RunFrames(40);
			Assert.Equal(1, shown.Count(l => l == "sessionStart"));

			// A paid "GoldDoubler3" removes the static ads.
			ItemManager.Instance.HandleSpecialRequirementItemObtained("GoldDoubler3", 1);
			// The special-requirement item sets the remove-ads flag directly, without a purchase
			// flow.
			Assert.True(PersistentPlayerData.Instance.ShouldRemoveAds);
			shown.Clear();
			ads.ShowStaticAd("postLevel");
			Assert.Empty(shown);
		}
		finally { Chartboost.didDisplayInterstitial -= onShown; }

		// Rewarded video from the free-stuff menu: the PSDK ad plays, the gold comes, three a day.
		Program.Press("GoToFree");
		EngineHost.RunFrames(30);
		// Baseline taken before any video, so the sum below counts only video rewards.
		int gold = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold);
		// Four presses, one past the daily limit of three; the 30 frames after each let the ad
		// finish and the reward arrive.
		for (int i = 0; i < 4; i++)
		{
			FreeStuffRow("Free Gold").HandleActionPressed();
			EngineHost.RunFrames(30);
		}
		// The fourth press gets "No More Videos!" and no gold.
		Assert.Equal(gold + 3 * 250, PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold));
		Assert.Equal(3, PersistentPlayerData.Instance.TimesWatchedVideoToday);
		// Compared with the localized text, so the check holds whatever language the save uses.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<NGUIPopupMenu>(), popup => popup.GetComponentsInChildren<UILabel>(true).Any(label => label.text == LM.Localize("No More Videos!")));
	}

	/// <summary>A scene object whose Update fails, as a faulty game script would.</summary>
	class FailingScript : MonoBehaviour
	{
		/// <summary>
		/// Throws on every frame; one frame is enough for the engine to pass it on.
		/// </summary>
		void Update() { throw new InvalidOperationException("axe handle snapped"); }
	}

	[Fact]
	public void J31_EventsReachFlurryAndExceptionsReachCrashlytics()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// Boot sets the Flurry user id to PersonalIdentifier's UniqueID.
		Assert.Contains("setUserID " + PersonalIdentifier.Instance.UniqueID, FlurryAndroid.TestLog);

		PersistentPlayerData.Instance.IncrementLevel();
		// One level-up from the fresh save logs Level=2; no run has been played, so
		// GamesPlayedCount is 0.
		Assert.Contains("logEvent Raised Level {Level=2, GamesPlayedCount=0}", FlurryAndroid.TestLog);

		// The engine hands the script's exception to the handler Loader installed, which passes it to Crashlytics.
		AndroidJavaObject.CallLog.Clear();
		new GameObject("Faulty").AddComponent<FailingScript>();
		EngineHost.RunFrames(1);
		// Only the prefix is checked; the rest of the logged argument is not.
		Assert.Contains(AndroidJavaObject.CallLog, call => call.StartsWith("com.peltera.NORVEVOCrashlytics.NORVEVOCrashlyticsPlugin.LogException(InvalidOperationException: axe handle snapped, "));
	}

	[Fact]
	public void J32_ShareMenuWritesTheScreenshotAndHandsItToTheAndroidShare()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// Cleared so the share call found below comes from this menu.
		AndroidJavaObject.CallLog.Clear();
		Program.Press("GoToShareMenu");
		string share = null;
		// The share call can arrive frames after the press, so the log is polled; the lambda
		// stores the matching entry.
		Assert.True(EngineHost.RunUntil(() => (share = AndroidJavaObject.CallLog.FirstOrDefault(c => c.Contains(".ShareScreenShot("))) != null, 200));

		string file = Path.Combine(TestGame.SaveFolder, "ShareShot.png");
		// The call carries the screenshot path under SaveFolder, the localized description and the
		// share link.
		Assert.Equal("com.peltera.NORVEVOAndroidUtils.NORVEVOAndroidUtilsPlugin.ShareScreenShot(" + TestGame.SaveFolder + "/ShareShot.png, " + LM.Localize("Share Description") + ", http://share-link.example/play)", share);
		Assert.True(File.Exists(file));
	}

	[Fact]
	public void J34_RecordingStartsPausesAndEndsThroughKamcordFromLevelTwo()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// Level 1: the first run records nothing.
		Program.Press("DoPlay");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIGameHUD, 200));
		// The first run goes straight into the tutorial level, where nothing is recorded.
		Assert.DoesNotContain("StartRecording", Kamcord.TestLog);

		// Restart reloads the save and loading "Loader" boots a new session.
		TestGame.Restart();
		Application.LoadLevel("Loader");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMainMenu, 3000));
		// Level index 2 and a finished helmet tutorial send Play through the shop, and recording
		// is expected from here.
		PersistentPlayerData.Instance.IncrementLevel();
		PersistentPlayerData.Instance.IncrementLevel();
		PersistentPlayerData.Instance.TutorialStage = TutorialStage.BoughtHelm;
		EngineHost.RunFrames(30);
		Program.Press("DoPlay");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is ShopMenuNGUI, 100));
		Program.Press("HandlePlayButtonPress");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIGameHUD, 200));
		EngineHost.RunFrames(30);
		// Skip(1) drops the log's first entry, so only calls from this run are compared.
		Assert.Equal(new[] { "StartRecording" }, Kamcord.TestLog.Skip(1));
		// The back key pauses, the pause menu's Resume resumes.
		Input.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrames(1);
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIPauseMenu, 100));
		EngineHost.RunFrames(30);
		Program.Press("DoResume");
		// Death: the mission update pauses, the wrap-up's sticker ends the recording, its button shares it.
		MaxAxeGame.Instance.Player.TakeDamage(1000, null);
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is NGUIMissionUpdateMenu, 600));
		// Next is pressed every frame until the wrap-up menu is on top.
		Assert.True(EngineHost.RunUntil(() => { Program.Press("HandleNextPushed"); return MenuManager.Instance.TopMenu is NGUIWrapUpMenu; }, 2000));
		Assert.True(EngineHost.RunUntil(() => Kamcord.TestLog.Contains("StopRecording"), 2000));
		// Pause from the back key, Resume from the menu, Pause from the mission update, then Stop
		// from the wrap-up.
		Assert.Equal(new[] { "StartRecording", "Pause", "Resume", "Pause", "StopRecording" }, Kamcord.TestLog.Skip(1));
		Program.Press("ShareVideo");
		// Sharing the finished recording opens Kamcord's view.
		Assert.Equal("ShowView", Kamcord.TestLog.Last());
	}

	[Fact]
	public void J35_TiltMenuSendsTiltPacketsByUdpToTheTypedAddress()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		Program.Press("GoToTiltMenu");
		Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.TopMenu is TiltMenu, 100));
		BaseMenu menu = MenuManager.Instance.TopMenu;
		UIInput[] inputs = menu.GetComponentsInChildren<UIInput>(true);
		inputs.Single(input => input.name == "IPInput").value = "127.0.0.1";
		inputs.Single(input => input.name == "FrequenceInput").value = "15";
		Program.Press("OnSetIPAddress");
		// The typed address is saved to PlayerPrefs under "_IPInput".
		Assert.Equal("127.0.0.1", PlayerPrefs.GetString("_IPInput"));

		// The game's socket is bound to port 46000 on every address, so the packets to 127.0.0.1:46000 come back to it.
		Socket socket = (Socket)typeof(TiltControllerNetworking).GetField("_Socket", BindingFlags.Instance | BindingFlags.NonPublic)
			.GetValue(typeof(TiltController).GetField("_TiltControllerNetworking", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TiltController.Instance));
		// The finally disposes the game's socket so its port is released for later tests.
		try
		{
			Input.acceleration = new Vector3(0.5f, 0f, -0.866f);   // tilted right: about -0.52 rad
			Input.SetMouseButton(0, true);
			EngineHost.RunFrames(30);                               // one second at 15 a second
			List<byte[]> packets = new List<byte[]>();
			byte[] buffer = new byte[1500];
			// Poll waits up to 200000 microseconds (0.2 s) per packet; reading stops when none
			// arrives in that time or at 100 packets.
			while (socket.Poll(200000, SelectMode.SelectRead) && packets.Count < 100)
				packets.Add(buffer.Take(socket.Receive(buffer)).ToArray());
			// About 15 packets are expected; 14 to 16 allows for frame timing.
			Assert.InRange(packets.Count, 14, 16);
			byte[] last = packets.Last();
			// Each packet is 9 bytes: a uint32 sequence number from 0, so the last equals count
			// minus 1, a float32 angle at offset 4, and one byte at offset 8.
			Assert.Equal(9, last.Length);
			Assert.Equal((uint)packets.Count - 1, BitConverter.ToUInt32(last, 0));
			// An x acceleration of 0.5 is a 30 degree tilt, π/6 ≈ 0.5236 rad, sent negative.
			Assert.Equal(-0.5236f, BitConverter.ToSingle(last, 4), 3);
			Assert.Equal(1, last[8]);
		}
		finally { socket.Dispose(); }
	}

	[Fact]
	public void J37_MultiplayerStaysOffTheMenuSchedulesAReminderAndAnUpgradeGetsTheComebackBonus()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// Multiplayer: the button stays hidden, and its handler starts no match.
		object multiplayer = typeof(NGUIMainMenu).GetField("_MainMenuMultiplayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MenuManager.Instance.TopMenu);
		Assert.False(((GameObject)typeof(MainMenuMultiplayer).GetField("_MultiplayerButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(multiplayer)).activeSelf);
		Program.Press("DoMultiplayer");
		EngineHost.RunFrames(30);
		// No game instance means the handler started no match.
		Assert.Null(MaxAxeGame.Instance);

		// The main menu keeps one reminder, a day ahead.
		LocalNotificationManager.Notification reminder = LocalNotificationManager.Instance.ScheduledNotifications.Single();
		Assert.Equal("Max misses you! Come back and chop.", reminder.Text);
		// The fire time must fall between 23.9 hours and one day from now.
		Assert.InRange(reminder.FireTime - DateTime.Now, TimeSpan.FromHours(23.9), TimeSpan.FromDays(1));

		// A level-3 player coming from 1.5.0 gets 10 Blingonite plus the Hard of each level passed (2 at Squire).
		PersistentPlayerData.Instance.IncrementLevel();
		PersistentPlayerData.Instance.IncrementLevel();
		PersistentPlayerData.Instance.LastVersionPlayed = "1.5.0";
		PersistentPlayerData.Instance.TutorialStage = TutorialStage.BoughtHelm;     // saves
		TestGame.Restart();
		Application.LoadLevel("Loader");
		NGUIPostUpdateMessage message = null;
		Assert.True(EngineHost.RunUntil(() => (message = UnityEngine.Object.FindObjectOfType<NGUIPostUpdateMessage>()) != null, 3000));
		EngineHost.RunFrames(30);
		int hard = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Hard);
		message.Close();
		message.Close();   // a second tap while it slides out
		EngineHost.RunFrames(30);
		// 10 Blingonite plus 2 for Squire is 12, paid once despite the double Close.
		Assert.Equal(hard + 12, PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Hard));
		Assert.Equal(VersionInfo.Instance.Version, PersistentPlayerData.Instance.LastVersionPlayed);
		// Unity's overloaded equality makes a destroyed message compare equal to null.
		Assert.True(message == null);
	}

	[Fact]
	public void J37_BackendFacadePostsCreateAccountToTheTestServer()
	{
		TestGame.Fresh();
		TestGame.BootToMainMenu();
		// The local server answers /createAccount with a small JSON success body.
		using (LocalServer server = new LocalServer(new Dictionary<string, byte[]> { { "/createAccount", System.Text.Encoding.UTF8.GetBytes("{\"ok\":true}") } }))
		{
			// Points the backend at the local server instead of its usual URL.
			CheatManager.Instance.TestServerURL = server.Url;
			BackendFacade.Instance.CreateAccount();
			Assert.True(EngineHost.RunUntil(() => server.Requests.Count > 0, 300));
			string request = server.Requests.Single();
			Assert.StartsWith("POST /createAccount ", request);
			// The JSON body follows the request line prefix.
			SimpleJSON.JSONNode body = SimpleJSON.JSON.Parse(request.Substring("POST /createAccount ".Length));
			// A fresh save reports level 0, English and the bank's current gold.
			Assert.Equal(0, body["Level"].AsInt);
			Assert.Equal("English", body["Language"].Value);
			Assert.Equal(PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold), body["PlayerBank"]["Gold"].AsInt);
		}
	}
}
