// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, small saved settings, kept in PlayerPrefs.json under
// Application.persistentDataPath (read on first use, written by Save).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, object>();
				string file = FilePath;
				if (!File.Exists(file)) return _values;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
					foreach (JsonProperty section in doc.RootElement.EnumerateObject())
						foreach (JsonProperty p in section.Value.EnumerateObject())
							_values[p.Name] = section.Name == "ints" ? p.Value.GetInt32() : section.Name == "floats" ? p.Value.GetSingle() : (object)p.Value.GetString();
				return _values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		/// <summary>Forgets what was read, so the next use reads the file again (EngineHost.Reset).</summary>
		internal static void Forget() { _values = null; }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>Writes the file: {"strings": {...}, "ints": {...}, "floats": {...}}.</summary>
		public static void Save()
		{
			var file = new Dictionary<string, Dictionary<string, object>> {
				{ "strings", new Dictionary<string, object>() }, { "ints", new Dictionary<string, object>() }, { "floats", new Dictionary<string, object>() } };
			foreach (KeyValuePair<string, object> kv in Values)
				file[kv.Value is int ? "ints" : kv.Value is float ? "floats" : "strings"][kv.Key] = kv.Value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}
	}
}
