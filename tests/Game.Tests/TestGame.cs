using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Puts the engine stand-in, the game's static singletons and the SDK stand-ins back to a first
/// start, with a fresh save folder, and boots the game through the start's scene table.
/// </summary>
public static class TestGame
{
	static Dictionary<FieldInfo, object> _InitialValues;

	public static string SaveFolder { get; private set; }

	public static void Fresh()
	{
		SettleSaves();
		if (SaveFolder != null && Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
		SaveFolder = Path.Combine(Path.GetTempPath(), "maxaxe-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(SaveFolder);
		Restart();
	}

	/// <summary>A new start of the program on the same device: the save folder stays.</summary>
	public static void Restart()
	{
		SettleSaves();
		EngineHost.Reset();
		ResetStatics();
		SdkStandIn.TestReset();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "cdn.example=http://127.0.0.1:9;jenkins.example=http://127.0.0.1:9;time.example=http://127.0.0.1:9");
		Scenes.Register();
	}

	/// <summary>Loads "Loader" and runs frames until the main menu has started; the first run picks Maximus.</summary>
	public static void BootToMainMenu()
	{
		Application.LoadLevel("Loader");
		bool reached = EngineHost.RunUntil(() =>
		{
			if (MenuManager.Instance.TopMenu is NGUIIntroCharacterPicker) Program.Press("HandleChoseMaximus");
			return Application.loadedLevelName == "MainMenu" && MenuManager.Instance.TopMenu is NGUIMainMenu;
		}, 3000);
		if (!reached) throw new InvalidOperationException("the boot did not reach the main menu (scene " + Application.loadedLevelName + ")");
		EngineHost.RunFrames(30);
	}

	/// <summary>
	/// Save() writes the file on a pool thread from a static path: a new start waits for it, as the
	/// device's process would have finished it.
	/// </summary>
	public static void SettleSaves()
	{
		SpinWait.SpinUntil(() => ThreadPool.PendingWorkItemCount == 0, 2000);
		Thread.Sleep(5);
		object data = typeof(PersistentPlayerData).GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		if (data != null) lock (data) { }
	}

	/// <summary>Every static field of the game's own types back to the value it had before the first test.</summary>
	static void ResetStatics()
	{
		Assembly game = typeof(Loader).Assembly;
		if (_InitialValues == null)
		{
			_InitialValues = new Dictionary<FieldInfo, object>();
			foreach (Type type in game.GetTypes())
			{
				if (type.IsGenericTypeDefinition) continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsLiteral || field.IsInitOnly) continue;
					_InitialValues[field] = field.GetValue(null);
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> pair in _InitialValues) pair.Key.SetValue(null, pair.Value);
	}
}
