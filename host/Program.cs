using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part and no more. It fills the scene table (what the scene files
/// would hold), points the code's host names at this machine, loads "Loader" and runs the frame
/// loop. Each line on standard input names a handler of the top menu, which is called as its
/// button would call it, once the menu has finished its transition. At the end of the input it
/// runs the frames it was asked for and exits.
/// Usage: dotnet run --project host [frames after input, default 300]
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int framesAfterInput = args.Length > 0 ? int.Parse(args[0]) : 300;
		ApplyDefaultSettings();
		Scenes.Register();

		var lines = new ConcurrentQueue<string>();
		bool inputEnded = false;
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				if (line.Trim().Length > 0) lines.Enqueue(line.Trim());
			}
			inputEnded = true;
		});
		reader.IsBackground = true;
		reader.Start();

		Application.LoadLevel("Loader");
		int waited = 0;
		while (!inputEnded || !lines.IsEmpty)
		{
			EngineHost.Step();
			string command;
			BaseMenu top = MenuManager.Instance.TopMenu;
			if (top != null && top.IsTransitioning) continue;
			if (lines.TryPeek(out command))
			{
				if (Press(command) || ++waited > 3000)
				{
					if (waited > 3000) Console.WriteLine("[host] no top menu has a handler named " + command);
					lines.TryDequeue(out command);
					waited = 0;
				}
			}
		}
		EngineHost.RunFrames(framesAfterInput);
		Console.WriteLine("[host] scene " + Application.loadedLevelName + ", top menu " + TopMenuName());
		return 0;
	}

	/// <summary>
	/// The settings of this machine: a save folder, the Android platform of the Google Play build,
	/// and the backend and time server names pointed at a local port where nothing listens unless
	/// a test starts a server there.
	/// </summary>
	static void ApplyDefaultSettings()
	{
		SetIfMissing("UNITY_PERSISTENT_DATA_PATH", System.IO.Path.Combine(Environment.CurrentDirectory, "host-data"));
		SetIfMissing("UNITY_PLATFORM", "Android");
		SetIfMissing("UNITY_HOST_MAP", "cdn.example=http://127.0.0.1:9;jenkins.example=http://127.0.0.1:9;time.example=http://127.0.0.1:9");
	}

	static void SetIfMissing(string inName, string inValue)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(inName))) Environment.SetEnvironmentVariable(inName, inValue);
	}

	/// <summary>Calls the named handler on the top menu, as an NGUI button's EventDelegate would.</summary>
	public static bool Press(string inHandler)
	{
		BaseMenu menu = MenuManager.Instance.TopMenu;
		if (menu == null) return false;
		for (Type t = menu.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(inHandler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null)
			{
				Console.WriteLine("[host] " + menu.GetType().Name + "." + inHandler);
				method.Invoke(menu, null);
				return true;
			}
		}
		return false;
	}

	static string TopMenuName()
	{
		BaseMenu menu = MenuManager.Instance.TopMenu;
		return menu == null ? "none" : menu.GetType().Name;
	}
}
