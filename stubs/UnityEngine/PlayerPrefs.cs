// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, small saved settings, kept in PlayerPrefs.json under
// Application.persistentDataPath (read on first use, written by Save).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values != null) return _values;
				string file = FilePath;
				_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				return _values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		/// <summary>Forgets what was read, so the next use reads the file again (EngineHost.Reset).</summary>
		internal static void Forget() { _values = null; }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		/// <summary>Writes the file: {"key": "value", ...}.</summary>
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}
}
