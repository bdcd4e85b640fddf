using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part and no more. It fills the scene table (what the scene files
/// would hold), points the code's host names at this machine, loads "Loader" and runs the frame
/// loop. Each line on standard input is a player's press, touch, key or tilt (see Do), taken once
/// the top menu has finished its transition and a loading scene's first menu is up. At the end of
/// the input it runs the frames it was asked for and exits.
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
		string menuScene = null;
		while (!inputEnded || !lines.IsEmpty)
		{
			Step();
			string command;
			BaseMenu top = MenuManager.Instance.TopMenu;
			if (top != null && top.IsTransitioning) continue;
			if (top != null) menuScene = Application.loadedLevelName;
			if (lines.TryPeek(out command))
			{
				// A scene that is loading has no menu up yet (the boot scene Loader until it loads the next, a new
				// scene until its first menu is up): the line waits for it, within the bound of a line that nothing
				// answers, so that a scene without a menu still takes its lines.
				if (top == null && (Application.loadedLevelName == "Loader" || menuScene != Application.loadedLevelName) && ++waited <= 3000) continue;
				bool done = Done(command);
				if (done || ++waited > 3000)
				{
					if (!done) Console.WriteLine("[host] nothing active answers " + command);
					lines.TryDequeue(out command);
					waited = 0;
				}
			}
		}
		for (int i = 0; i < framesAfterInput; i++) Step();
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

	/// <summary>One frame; an exception that escapes it is logged, as the engine would, and the loop goes on.</summary>
	static void Step()
	{
		try { EngineHost.Step(); }
		catch (Exception e) { Debug.LogException(e); }
	}

	/// <summary>One line of input, as Do; a line that cannot be read (a bad number or key) is logged and dropped.</summary>
	static bool Done(string inLine)
	{
		try { return Do(inLine); }
		catch (Exception e) { Debug.LogException(e); return true; }
	}

	/// <summary>
	/// One line of input; false while nothing active answers it yet. The forms:
	/// "click X Y" (mouse press and release at that screen point), "tap X Y", "swipe X1 Y1 X2 Y2"
	/// (a finger down, moved, lifted), "key NAME" (a KeyCode down for one frame), "tilt X Y Z"
	/// (Input.acceleration), "wait N" (N frames, as a player takes time to look), and
	/// "[Type[i].]Handler [arg]" (see Press).
	/// </summary>
	static bool Do(string inLine)
	{
		string[] words = inLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (Array.IndexOf(new[] { "click", "tap", "swipe", "key", "tilt", "wait" }, words[0]) < 0)
		{
			return Press(words[0], words.Length > 1 ? inLine.Substring(inLine.IndexOf(' ') + 1).Trim() : null);
		}
		Console.WriteLine("[host] " + inLine);
		switch (words[0])
		{
			case "click":
				Input.mousePosition = Point(words, 1);
				Input.SetMouseButton(0, true);
				Step();
				Input.SetMouseButton(0, false);
				Step();
				return true;
			case "tap":
				Input.SetTouches(new Touch { position = Point(words, 1) });
				Step();
				Input.SetTouches();
				Step();
				return true;
			case "swipe":
				for (int i = 0; i <= 5; i++)
				{
					Input.SetTouches(new Touch { position = Vector3.Lerp(Point(words, 1), Point(words, 3), i / 5f) });
					Step();
				}
				Input.SetTouches();
				Step();
				return true;
			case "wait":
				for (int i = int.Parse(words[1]); i > 0; i--) Step();
				return true;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Input.SetKey(key, true);
				Step();
				Input.SetKey(key, false);
				return true;
			default:
				Input.acceleration = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
				return true;
		}
	}

	static Vector3 Point(string[] inWords, int inAt)
	{
		return new Vector3(Number(inWords[inAt]), Number(inWords[inAt + 1]), 0f);
	}

	static float Number(string inWord)
	{
		return float.Parse(inWord, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Calls a handler as an NGUI button's EventDelegate would, with the argument (if any) parsed to
	/// its one parameter. "Handler": the top menu's, else the newest active component that has it
	/// and is not a menu (popups and dialogs are not on the menu stack). "Type.Handler" and "Type[i].Handler": the
	/// first (or i-th) active component of that type. An exception it throws is logged.
	/// </summary>
	public static bool Press(string inHandler, string inArgument = null)
	{
		int dot = inHandler.LastIndexOf('.');
		List<Component> candidates = new List<Component>();
		if (dot < 0)
		{
			candidates.Add(MenuManager.Instance.TopMenu);
			MonoBehaviour[] all = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
			for (int i = all.Length - 1; i >= 0; i--) if (!(all[i] is BaseMenu)) candidates.Add(all[i]);
		}
		else
		{
			string typeName = inHandler.Substring(0, dot);
			int index = 0, bracket = typeName.IndexOf('[');
			if (bracket >= 0)
			{
				index = int.Parse(typeName.Substring(bracket + 1, typeName.Length - bracket - 2));
				typeName = typeName.Substring(0, bracket);
			}
			Type type = ComponentType(typeName);
			UnityEngine.Object[] found = type == null ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(type);
			if (index < found.Length) candidates.Add((Component)found[index]);
			inHandler = inHandler.Substring(dot + 1);
		}
		foreach (Component target in candidates)
		{
			if (target == null) continue;
			MethodInfo method = Handler(target.GetType(), inHandler, inArgument != null);
			if (method == null) continue;
			Console.WriteLine("[host] " + target.name + " " + target.GetType().Name + "." + inHandler + (inArgument != null ? " " + inArgument : ""));
			object[] args = inArgument == null ? null
				: new[] { Convert.ChangeType(inArgument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
			try { method.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}
		return false;
	}

	/// <summary>The method of that name, of any visibility, declared in the type or a base, taking nothing or one argument.</summary>
	static MethodInfo Handler(Type inType, string inName, bool inWithArgument)
	{
		for (Type t = inType; t != null; t = t.BaseType)
		{
			foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.Name == inName && method.GetParameters().Length == (inWithArgument ? 1 : 0)) return method;
			}
		}
		return null;
	}

	/// <summary>A component type of the game, NGUI or the engine, by its name.</summary>
	static Type ComponentType(string inName)
	{
		foreach (Assembly assembly in new[] { typeof(Loader).Assembly, typeof(UIWidget).Assembly })
		{
			foreach (Type type in assembly.GetTypes())
			{
				if (type.Name == inName && typeof(Component).IsAssignableFrom(type)) return type;
			}
		}
		return null;
	}

	static string TopMenuName()
	{
		BaseMenu menu = MenuManager.Instance.TopMenu;
		return menu == null ? "none" : menu.GetType().Name;
	}
}
