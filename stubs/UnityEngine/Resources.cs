// Stand-in for the Unity engine (UnityEngine): Resources.Load from the folder named by UNITY_RESOURCES_PATH
// (default: AppContext.BaseDirectory/Resources), and TextAsset. What a path gives:
// - TextAsset: <path>.txt/.json/.bytes/.tsv/.csv;
// - a ScriptableObject type (or, untyped, the ScriptableObject class named like the path's last part): an instance
//   whose fields come from <path>.json (field name -> value) when it exists, the rest filled with placeholders;
// - GameObject: a prefab from <path>.json {"components": {"Type": {fields}}, "children": {"name": {same}}, "active": bool, "tag": name}
//   (a blank one when there is no file); a child with "prefab": path is a copy of that prefab, its own "components"
//   overriding the copy's values; a component type gives that component of the prefab;
// - other assets (Texture2D, AudioClip, Material, Font, Mesh ...): a blank instance.
// In the data, a string stands for a UnityEngine.Object: in a prefab, the name (or a/b path) of one of its own
// objects; otherwise (or failing that) the Resources path of an asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".tsv", ".csv" };

		internal static void Clear() { _cache.Clear(); }

		static string Root
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object))
			{
				// Untyped: the ScriptableObject class named like the path's last part, else a TextAsset when there
				// is only a text file, else a prefab.
				Type named = Serialization.FindType(name, typeof(ScriptableObject));
				if (named != null) type = named;
				else if (FindFile(path, ".json") == null && FindText(path) != null) type = typeof(TextAsset);
				else type = typeof(GameObject);
			}
			string key = path + "|" + type.FullName;
			Object hit;
			if (_cache.TryGetValue(key, out hit) && hit) return hit;
			Object loaded = Make(path, name, type, key);
			if ((object)loaded != null) _cache[key] = loaded;
			return loaded;
		}

		static Object Make(string path, string name, Type type, string key)
		{
			if (typeof(TextAsset).IsAssignableFrom(type))
			{
				string file = FindText(path);
				return file == null ? null : new TextAsset(name, File.ReadAllBytes(file));
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = (ScriptableObject)Serialization.NewObject(type);
				so._name = name;
				_cache[key] = so; // before its data, so a reference back to it finds it
				JsonElement? data = ReadJson(path);
				if (data.HasValue) Serialization.Apply(so, data.Value, null);
				Placeholders.FillAsset(so, 0);
				ScriptableObject.Wake(so);
				return so;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = LoadPrefab(path, name, type);
				return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			}
			Type concrete = Serialization.Concrete(type);
			if (concrete == null) return null;
			Object blank = (Object)Serialization.NewObject(concrete);
			blank._name = name;
			return blank;
		}

		/// <summary>The prefab at the path (one per path). With no file it is blank, or carries the component type asked for.</summary>
		static GameObject LoadPrefab(string path, string name, Type wanted)
		{
			string key = path + "|" + typeof(GameObject).FullName;
			Object hit;
			if (_cache.TryGetValue(key, out hit) && hit) return (GameObject)hit;
			JsonElement? data = ReadJson(path);
			GameObject root = new GameObject(name, true);
			_cache[key] = root;
			if (data.HasValue)
			{
				List<KeyValuePair<object, JsonElement>> fields = new List<KeyValuePair<object, JsonElement>>();
				Build(root, data.Value, fields);
				foreach (KeyValuePair<object, JsonElement> f in fields) Serialization.Apply(f.Key, f.Value, root);
			}
			else if (typeof(Component).IsAssignableFrom(wanted) && !wanted.IsAbstract)
				root.AddRaw(wanted);
			Placeholders.FillPrefab(root);
			return root;
		}

		static void Build(GameObject go, JsonElement node, List<KeyValuePair<object, JsonElement>> fields)
		{
			if (node.ValueKind != JsonValueKind.Object) return;
			JsonElement part;
			if (node.TryGetProperty("active", out part) && part.ValueKind == JsonValueKind.False) go._activeSelf = false;
			if (node.TryGetProperty("tag", out part)) go.tag = part.GetString();
			if (node.TryGetProperty("components", out part))
				foreach (JsonProperty c in part.EnumerateObject())
				{
					Type t = Serialization.FindType(c.Name, typeof(Component));
					if (t == null) { Debug.LogError("Prefab " + go.name + ": no component type " + c.Name); continue; }
					Component comp = go.GetComponent(t);
					if (comp == null || comp.GetType() != t) comp = go.AddRaw(t);
					fields.Add(new KeyValuePair<object, JsonElement>(comp, c.Value));
				}
			if (node.TryGetProperty("children", out part))
				foreach (JsonProperty c in part.EnumerateObject())
				{
					GameObject child = new GameObject(c.Name, true);
					child._transform.Attach(go._transform);
					JsonElement? nested = c.Value.TryGetProperty("prefab", out part) ? ReadJson(part.GetString()) : null;
					if (nested.HasValue) Build(child, nested.Value, fields);
					Build(child, c.Value, fields);
				}
		}

		/// <summary>Whether a data file exists for the path (ScriptableObject placeholders use it).</summary>
		internal static bool HasData(string path) { return FindFile(path, ".json") != null; }

		static JsonElement? ReadJson(string path)
		{
			string file = FindFile(path, ".json");
			if (file == null) return null;
			JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options)) return doc.RootElement.Clone();
		}

		static string FindText(string path)
		{
			foreach (string ext in TextExtensions)
			{
				string file = FindFile(path, ext);
				if (file != null) return file;
			}
			return null;
		}

		/// <summary>The file for the path and extension; the file name may differ in case.</summary>
		static string FindFile(string path, string extension)
		{
			string file = Path.Combine(Root, path + extension);
			if (File.Exists(file)) return file;
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.EnumerateFiles(dir))
				if (string.Equals(Path.GetFileName(f), Path.GetFileName(file), StringComparison.OrdinalIgnoreCase)) return f;
			return null;
		}
	}

	/// <summary>A text file from Resources: its text and its raw bytes.</summary>
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		internal TextAsset(string name, byte[] bytes) { _name = name; _bytes = bytes; }

		public byte[] bytes { get { return _bytes; } }
		public string text { get { return WWW.Decode(_bytes); } }
		public override string ToString() { return text; }
	}
}
