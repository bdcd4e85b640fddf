/*
 * Runs the game's data paths end to end: each test resets the singletons with TestGame.Fresh, then
 * boots or restarts the game and checks what it loaded or wrote. Web requests reach local HTTP
 * servers because UNITY_HOST_MAP is set before boot, and served files carry HMAC signatures made
 * by Sign. The variable stays set after a server is disposed, so later starts in the same test aim
 * at a dead address and must rely on cached or bundled data. Writes done on pool threads are
 * awaited with WaitForWrites before any restart reads them back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Backend data (J1), save file (J28), localization (J29), update check (J33), cheats (J36) and the signed
/// server time, each through the game's own classes; the backend and the time server are LocalServer stand-ins.
/// </summary>
public class DataJobsTests
{
	/// <summary>
	/// Backend files and the index are signed with ServerKey and time answers with TimeKey; signing
	/// a time with ServerKey gives a signature the game must refuse.
	/// </summary>
	const string ServerKey = "MaxAxe.Backend.SigningKey.v5";
	internal const string TimeKey = "MaxAxe.Time.SigningKey.v1";

	/// <summary>The lowercase hex HMAC-SHA256 of the data: how the backend and the time server sign.</summary>
	internal static string Sign(string inKey, string inData)
	{
		// HMACSHA256 yields 32 bytes, so 64 hex characters; Convert.ToHexString gives uppercase,
		// hence ToLowerInvariant.
		return Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(inKey), Encoding.UTF8.GetBytes(inData))).ToLowerInvariant();
	}

	static string Bundled(string inName)
	{
		return (Resources.Load(inName, typeof(TextAsset)) as TextAsset).text;
	}

	/// <summary>
	/// The game's backend: the gzip index "signature / version info / name TAB time TAB url" and each data file
	/// "signature / data", signed with the server key (or not, where a file's flag says so); cdn.example goes to it.
	/// </summary>
	static LocalServer Backend(string inRequired, params (string Name, string Data, bool Signed)[] inFiles)
	{
		var files = new Dictionary<string, byte[]>();
		// Required and Requested take the same version, so passing "2.0.0" alone makes the backend
		// demand a newer build.
		string index = "{\"Required\":\"" + inRequired + "\",\"Requested\":\"" + inRequired + "\"}";
		foreach (var file in inFiles)
		{
			// One index line per file, e.g. "Hints\t1000\tHints.txt", whose relative URL is served
			// below as "/Hints.txt".
			index += "\n" + file.Name + "\t1000\t" + file.Name + ".txt";
			string data = file.Data.Trim();
			// The data is trimmed before it is both signed and stored, so the signature covers
			// exactly the text after the newline. An unsigned file still gets a well-formed line,
			// signed over "x", so only the signature check fails.
			files["/" + file.Name + ".txt"] = Encoding.UTF8.GetBytes((file.Signed ? Sign(ServerKey, data) : Sign(ServerKey, "x")) + "\n" + data);
		}
		MemoryStream gz = new MemoryStream();
		// The GZipStream must be disposed before ToArray so the final block and footer are
		// written; ToArray still works on the closed MemoryStream.
		using (GZipStream zip = new GZipStream(gz, CompressionMode.Compress))
		{
			byte[] text = Encoding.UTF8.GetBytes(Sign(ServerKey, index) + "\n" + index);
			zip.Write(text, 0, text.Length);
		}
		files["/V5_BackendDataIndex.tsv.gz"] = gz.ToArray();
		LocalServer server = new LocalServer(files);
		// time.example is pointed away from this server, so these boots get no signed time from
		// it.
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "cdn.example=" + server.Url + ";time.example=http://127.0.0.1:9");
		return server;
	}


	/// <summary>Waits for files written on pool threads under a lock on inWriter, until the writes are done.</summary>
	static void WaitForWrites(object inWriter, params string[] inPaths)
	{
		// File existence only shows that a write has begun; the empty lock then waits for the
		// writer still holding inWriter's lock.
		Assert.True(SpinWait.SpinUntil(() => inPaths.All(File.Exists), 5000));
		lock (inWriter) { }
	}

	[Fact]
	public void J1_TheDownloadedTableIsCommittedCachedAndUsedOnTheNextStart()
	{
		TestGame.Fresh();
		string folder = TestGame.SaveFolder;
		// Replace matches the exact JSON spacing; if the bundled text differs, nothing changes and
		// the assertion of 7 fails.
		string tuning = Bundled("TuningVariables").Replace("\"MaximumVideosPerDay\": 3", "\"MaximumVideosPerDay\": 7");
		using (Backend("1.0.0", ("TuningVariables", tuning, true)))
			TestGame.BootToMainMenu();

		Assert.Equal(7, TuningVariables.Instance.MaximumVideosPerDay);
		WaitForWrites(CachedBackendDataManager.Instance, Path.Combine(folder, "TuningVariables.cache"), Path.Combine(folder, "LUI.txt"));

		// The host map still names the disposed server, so the 7 seen after this start can only
		// come from the cache.
		TestGame.Restart();
		TestGame.BootToMainMenu();
		Assert.Equal(7, TuningVariables.Instance.MaximumVideosPerDay);

		// An edited cache file fails its signature at the next start, and the bundled copy is used.
		string cache = Path.Combine(folder, "TuningVariables.cache");
		File.WriteAllText(cache, File.ReadAllText(cache).Replace("\"MaximumVideosPerDay\": 7", "\"MaximumVideosPerDay\": 9"));
		TestGame.Restart();
		TestGame.BootToMainMenu();
		// 3 is the bundled value, used once the edited cache fails its signature.
		Assert.Equal(3, TuningVariables.Instance.MaximumVideosPerDay);
	}

	[Fact]
	public void J1_AFileWithABadSignatureAbortsTheUpdateAndTheBundledCopyStays()
	{
		TestGame.Fresh();
		string tuning = Bundled("TuningVariables").Replace("\"MaximumVideosPerDay\": 3", "\"MaximumVideosPerDay\": 7");
		// One unsigned file aborts the whole update: the signed TuningVariables is not applied
		// either, and no cache file is written.
		using (Backend("1.0.0", ("TuningVariables", tuning, true), ("Hints", Bundled("Hints"), false)))
			TestGame.BootToMainMenu();

		Assert.Equal(3, TuningVariables.Instance.MaximumVideosPerDay);
		Assert.Empty(Directory.GetFiles(TestGame.SaveFolder, "*.cache"));
	}

	[Fact]
	public void J28_TheSaveIsWrittenEncryptedAndLoadsBackOnTheNextStart()
	{
		TestGame.Fresh();
		string folder = TestGame.SaveFolder;
		PersistentPlayerData data = PersistentPlayerData.Instance;
		data.PlayerSkin = "Maxine";
		data.PlayerBank.AddCurrency(CurrencyType.Gold, 1234);
		// Read after adding, since a fresh player may not start with zero gold.
		int gold = data.PlayerBank[CurrencyType.Gold];
		data.Save();
		WaitForWrites(data, Path.Combine(folder, "lol.cat"));
		// The skin name must not appear in the file as plain text.
		Assert.DoesNotContain("Maxine", File.ReadAllText(Path.Combine(folder, "lol.cat")));

		TestGame.Restart();
		Assert.Equal("Maxine", PersistentPlayerData.Instance.PlayerSkin);
		Assert.Equal(gold, PersistentPlayerData.Instance.PlayerBank[CurrencyType.Gold]);
	}

	[Fact]
	public void J28_TheOldSignedSaveLoadsOnlyWhenItsSignatureMatches()
	{
		TestGame.Fresh();
		string folder = TestGame.SaveFolder;
		PersistentPlayerData.Instance.PlayerSkin = "Maxine";
		string json = PersistentPlayerData.Instance.GetAsJSON().ToString();
		string oldFile = Path.Combine(folder, "obj.lib");
		// The older format: a signature line, a newline, then the JSON.
		File.WriteAllText(oldFile, DataSigner.Instance.GetHMAC1ForData(json) + "\n" + json);

		TestGame.Restart();
		Assert.Equal("Maxine", PersistentPlayerData.Instance.PlayerSkin);

		// The signature still covers the unedited JSON, so the edited file is rejected and the
		// skin stays empty.
		File.WriteAllText(oldFile, DataSigner.Instance.GetHMAC1ForData(json) + "\n" + json.Replace("Maxine", "Maximus"));
		TestGame.Restart();
		Assert.True(string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin));

		// An active mission that the game no longer has is passed over, and the rest of the save loads.
		PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Gold, 777);
		int gold = PersistentPlayerData.Instance.PlayerBank[CurrencyType.Gold];
		// Insert(1, ...) places the field right after the opening brace, e.g. {"A":1} becomes
		// {"Progress":{...},"A":1}.
		json = PersistentPlayerData.Instance.GetAsJSON().ToString().Insert(1, "\"Progress\":{\"ActiveMissions\":[\"GoneMission\"]},");
		File.WriteAllText(oldFile, DataSigner.Instance.GetHMAC1ForData(json) + "\n" + json);
		TestGame.Restart();
		Assert.Equal(gold, PersistentPlayerData.Instance.PlayerBank[CurrencyType.Gold]);
	}

	[Fact]
	public void J29_TheLanguageComesFromTheSystemAndLocalizeGivesItsText()
	{
		TestGame.Fresh();
		CultureInfo culture = CultureInfo.CurrentUICulture;
		// CurrentUICulture is shared by all tests, so it is restored in finally.
		CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
		try
		{
			// Cleared first so that Contains only sees calls made by this language lookup.
			AndroidJavaObject.CallLog.Clear();
			Assert.Equal(SystemLanguage.English, LocalizationManager.Instance.CurrentLanguage);
			Assert.Contains("java.util.Locale.getDisplayLanguage(java.util.Locale.ENGLISH)", AndroidJavaObject.CallLog);
			Assert.Equal("A slug in armor.", LM.Localize("MetalSlug"));
			Assert.Null(LM.Localize("NoSuchKey"));

			CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
			LocalizationManager.Instance.SetupLocalizationFromApplicationSystemLanguage();
			Assert.Equal(SystemLanguage.German, LocalizationManager.Instance.CurrentLanguage);
			Assert.Equal("A slug in armor.", LM.Localize("MetalSlug"));
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
	}

	[Theory]
	[InlineData("2.0.0", true)]
	[InlineData("1.0.0", false)]
	public void J33_IntroDemandsAnUpdateOnlyWhenTheBackendRequiresANewerVersion(string inVersion, bool inRequired)
	{
		TestGame.Fresh();
		// SuggestedVersion is kept equal to the index version, so both say the same thing.
		string tuning = Bundled("TuningVariables").Replace("\"SuggestedVersion\": \"1.0.0\"", "\"SuggestedVersion\": \"" + inVersion + "\"");
		using (Backend(inVersion, ("TuningVariables", tuning, true)))
			TestGame.BootToMainMenu();
		// Enough frames for the intro to finish and any popup to appear.
		EngineHost.RunFrames(200);

		NGUIPopupMenu popup = UnityEngine.Object.FindObjectsOfType<NGUIPopupMenu>().FirstOrDefault(p =>
			p.GetComponentsInChildren<UILabel>(true).Any(l => l.text == LM.Localize("NewVersionRequired")));
		Assert.Equal(inRequired, popup != null);
		if (popup != null)
		{
			popup.HandleOption0();
			Assert.StartsWith("market://details?id=", Application.LastOpenedURL); // the store page
		}
	}

	[Fact]
	public void J36_CheatSettingsTakeEffectWhereTheGameReadsThemAndEditorOnesStayOff()
	{
		TestGame.Fresh();
		string folder = TestGame.SaveFolder;
		// Set before the Loader level starts, so the loader skips the backend and two frames are
		// enough.
		CheatManager.Instance.ShouldLoaderJustUseWhatsLocal = true;
		Application.LoadLevel("Loader");
		EngineHost.RunFrames(2);
		Assert.True(Loader.HasLoaded); // on the local data at once; the backend check alone takes half a second
		// Saved and waited for, so that the restart reads this save back.
		PersistentPlayerData.Instance.Save();
		WaitForWrites(PersistentPlayerData.Instance, Path.Combine(folder, "lol.cat"));

		TestGame.Restart();
		CheatManager cheats = CheatManager.Instance;
		cheats.ShouldUseCurrencyOverride = true;
		cheats.GoldCount = 777;
		cheats.OverrideTutorialStage = TutorialStage.Blackheart;
		// The currency override is applied when the bank is read.
		Assert.Equal(777, PersistentPlayerData.Instance.PlayerBank[CurrencyType.Gold]);
		// The tutorial override is one that stays off outside the editor.
		Assert.NotEqual(TutorialStage.Blackheart, PersistentPlayerData.Instance.TutorialStage);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AuthenticTime_ASignedServerTimeIsAcceptedAndABadOneRefused(bool inSignedRight)
	{
		TestGame.Fresh();
		string now = Utils.GetUTCSecondsSince1970().ToString();
		// The body is the seconds line, a newline, then the hex signature; the wrong key makes the
		// signature fail.
		string body = now + "\n" + Sign(inSignedRight ? TimeKey : ServerKey, now);
		using (LocalServer server = new LocalServer(new Dictionary<string, byte[]> { { "/T.txt", Encoding.UTF8.GetBytes(body) } }))
		{
			// Only time.example reaches this server; cdn.example is pointed away.
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "cdn.example=http://127.0.0.1:9;time.example=" + server.Url);
			TestGame.BootToMainMenu();
			// The request is checked inside the using block, before Dispose stops the server.
			Assert.Contains("GET /T.txt", server.Requests);
		}

		// Only an accepted server time makes the clock trusted for the daily bonus and leads to
		// ATK.txt being written.
		Assert.Equal(inSignedRight, Utils.IsClockCloseEnoughForDailyLoginBonus());
		Assert.Equal(inSignedRight, File.Exists(Path.Combine(TestGame.SaveFolder, "ATK.txt")));
	}
}
