// Stand-in for the Unity engine (UnityEngine): Application, the player's settings, level loading and the log hook.
// Settings come from environment variables (read on each use): UNITY_PERSISTENT_DATA_PATH, UNITY_PLATFORM.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback _logCallback;

		/// <summary>Sets the one handler that every log line (and every caught exception) is handed to.</summary>
		public static void RegisterLogCallback(LogCallback handler) { _logCallback = handler; }

		/// <summary>A release build on a device.</summary>
		public static bool isEditor { get { return false; } }
		/// <summary>The stand-in is not the genuine build, so it does not pass the anti-tamper check.</summary>
		public static bool genuine { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>UNITY_PLATFORM (a RuntimePlatform name), Android by default.</summary>
		public static RuntimePlatform platform
		{
			get
			{
				RuntimePlatform p;
				return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out p) ? p : RuntimePlatform.Android;
			}
		}

		/// <summary>UNITY_PERSISTENT_DATA_PATH, by default MaxAxeHost under the user's local application data; created if missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					path = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "MaxAxeHost");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>Reachable by default. Stand-in extra: settable, so a test can take the device off line.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>The device's UI language, from the current UI culture's English name.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				while (!c.IsNeutralCulture && !c.Parent.Equals(CultureInfo.InvariantCulture) && !c.Parent.Equals(c)) c = c.Parent;
				string name = c.EnglishName;
				int paren = name.IndexOf(" (", StringComparison.Ordinal);
				if (paren >= 0) name = name.Substring(0, paren);
				SystemLanguage language;
				return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
			}
		}

		/// <summary>Stand-in extra: the last URL given to OpenURL (nothing is opened).</summary>
		public static string LastOpenedURL { get; private set; }
		public static void OpenURL(string url) { LastOpenedURL = url; }

		/// <summary>Name of the last level loaded non-additively.</summary>
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Replaces the scene at the start of the next frame (EngineHost.Scenes names the levels).</summary>
		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestLoad(levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.RequestLoad(levelName, true); }

		internal static void Reset()
		{
			_logCallback = null;
			LastOpenedURL = null;
			loadedLevelName = "";
			targetFrameRate = -1;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}
}
