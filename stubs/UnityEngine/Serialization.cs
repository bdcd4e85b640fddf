// Stand-in for the Unity engine (UnityEngine): what Unity's serializer knows — which fields are serialized, types
// found by name across the loaded assemblies, and field values read from JSON data (Resources).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> _serialized = new Dictionary<Type, List<FieldInfo>>();
		static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>();
		static Dictionary<string, List<Type>> _byName;
		/// <summary>Per object, the reference fields that its data set to null: "None" in Unity, so no placeholder.</summary>
		static readonly ConditionalWeakTable<object, HashSet<string>> _explicitNulls = new ConditionalWeakTable<object, HashSet<string>>();

		internal static bool IsExplicitNull(object target, string field)
		{
			HashSet<string> fields;
			return _explicitNulls.TryGetValue(target, out fields) && fields.Contains(field);
		}

		/// <summary>A copy of a [Serializable] object keeps the original's "None" references.</summary>
		internal static void CopyExplicitNulls(object from, object to)
		{
			HashSet<string> fields;
			if (_explicitNulls.TryGetValue(from, out fields)) _explicitNulls.AddOrUpdate(to, fields);
		}
		static int _assemblyCount;

		/// <summary>Fields Unity would serialize: public or [SerializeField], not static, readonly, const or [NonSerialized],
		/// declared in the type or its bases outside the engine.</summary>
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> fields;
			if (_serialized.TryGetValue(type, out fields)) return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Namespace != "UnityEngine"; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						fields.Add(f);
			_serialized[type] = fields;
			return fields;
		}

		internal static bool IsSystem(Type t)
		{
			return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		/// <summary>A plain [Serializable] class of the game (or a library), stored by value inside its owner.</summary>
		internal static bool IsDataClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t);
		}

		/// <summary>A new instance through its parameterless constructor (any visibility), or a zeroed one if it has none.</summary>
		internal static object NewObject(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		static Dictionary<string, List<Type>> TypesByName()
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (_byName != null && assemblies.Length == _assemblyCount) return _byName;
			_byName = new Dictionary<string, List<Type>>();
			_assemblyCount = assemblies.Length;
			foreach (Assembly a in assemblies)
			{
				string an = a.GetName().Name;
				if (a.IsDynamic || an.StartsWith("System", StringComparison.Ordinal) || an.StartsWith("Microsoft", StringComparison.Ordinal)
					|| an == "mscorlib" || an == "netstandard") continue;
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null) continue;
					foreach (string n in new[] { t.Name, t.FullName })
					{
						List<Type> list;
						if (!_byName.TryGetValue(n, out list)) _byName[n] = list = new List<Type>();
						if (!list.Contains(t)) list.Add(t);
					}
				}
			}
			return _byName;
		}

		/// <summary>A type of the loaded assemblies with that name (or full name) that is a kind of <paramref name="baseType"/>.</summary>
		internal static Type FindType(string name, Type baseType)
		{
			List<Type> list;
			if (name == null || !TypesByName().TryGetValue(name, out list)) return null;
			foreach (Type t in list) if (baseType.IsAssignableFrom(t)) return t;
			return null;
		}

		/// <summary>A type that can be made for a field of this type: itself, or for an abstract type the nearest
		/// concrete subclass (one named after it first: Texture gives Texture2D). Null if there is none.</summary>
		internal static Type Concrete(Type type)
		{
			if (type == typeof(Texture)) return typeof(Texture2D);
			if (!type.IsAbstract && !type.IsInterface) return type;
			Type best;
			if (_concrete.TryGetValue(type, out best)) return best;
			int bestScore = int.MaxValue;
			foreach (List<Type> list in TypesByName().Values)
				foreach (Type t in list)
				{
					if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || !type.IsAssignableFrom(t)) continue;
					int depth = 0;
					for (Type b = t; b != type && b != null; b = b.BaseType) depth++;
					int score = (t.Name.StartsWith(type.Name, StringComparison.Ordinal) ? 0 : 100) + depth;
					if (score < bestScore || (score == bestScore && string.CompareOrdinal(t.FullName, best.FullName) < 0)) { best = t; bestScore = score; }
				}
			_concrete[type] = best;
			return best;
		}

		/// <summary>Sets the target's fields (any visibility, or public settable properties) from a JSON object.</summary>
		internal static void Apply(object target, JsonElement data, GameObject prefab)
		{
			if (data.ValueKind != JsonValueKind.Object) return;
			Type type = target.GetType();
			foreach (JsonProperty p in data.EnumerateObject())
			{
				try
				{
					FieldInfo field = null;
					for (Type t = type; field == null && t != null; t = t.BaseType) field = t.GetField(p.Name, Declared);
					if (field != null)
					{
						field.SetValue(target, FromJson(p.Value, field.FieldType, prefab));
						if (p.Value.ValueKind == JsonValueKind.Null) _explicitNulls.GetOrCreateValue(target).Add(field.Name);
						continue;
					}
					PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
					if (prop != null && prop.CanWrite) { prop.SetValue(target, FromJson(p.Value, prop.PropertyType, prefab)); continue; }
					Debug.LogWarning(type.Name + " has no field " + p.Name);
				}
				catch (Exception e)
				{
					Debug.LogError("Can't set " + type.Name + "." + p.Name + " from data: " + e.Message);
				}
			}
		}

		/// <summary>A JSON value as a value of the type: enums by name or number, arrays for arrays and lists,
		/// objects for structs and [Serializable] classes, a string for a UnityEngine.Object.</summary>
		internal static object FromJson(JsonElement e, Type t, GameObject prefab)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			Type underlying = Nullable.GetUnderlyingType(t);
			if (underlying != null) t = underlying;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t == typeof(long)) return e.GetInt64();
			if (t.IsPrimitive || t == typeof(decimal))
				return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), t, CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(t)) return e.ValueKind == JsonValueKind.String ? Reference(e.GetString(), t, prefab) : null;
			if (t.IsArray)
			{
				Type element = t.GetElementType();
				List<object> items = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) items.Add(FromJson(item, element, prefab));
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
				return array;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in e.EnumerateArray()) list.Add(FromJson(item, t.GetGenericArguments()[0], prefab));
				return list;
			}
			object value = NewObject(t);
			if (e.ValueKind == JsonValueKind.Array && t.IsValueType)
			{
				// A struct as a list of its fields in order: [x, y, z] for a Vector3, [r, g, b, a] for a Color.
				FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) if (i < fs.Length) { fs[i].SetValue(value, FromJson(item, fs[i].FieldType, prefab)); i++; }
			}
			else Apply(value, e, prefab);
			return value;
		}

		/// <summary>A prefab's own object by name or path ("a/b"), else the Resources asset at that path.</summary>
		static Object Reference(string path, Type t, GameObject prefab)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if ((object)prefab != null && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)))
			{
				GameObject go = FindChild(prefab, path);
				if ((object)go != null) return t == typeof(GameObject) ? go : go.GetComponent(t);
			}
			return Resources.Load(path, t);
		}

		static GameObject FindChild(GameObject root, string path)
		{
			GameObject go = root;
			foreach (string part in path.Split('/'))
			{
				GameObject next = null;
				foreach (Transform c in go._transform._children) if (c._gameObject._name == part) { next = c._gameObject; break; }
				if ((object)next == null) return path.Contains("/") ? null : FindAnywhere(root, path);
				go = next;
			}
			return go;
		}

		static GameObject FindAnywhere(GameObject go, string name)
		{
			if (go._name == name) return go;
			foreach (Transform c in go._transform._children)
			{
				GameObject found = FindAnywhere(c._gameObject, name);
				if ((object)found != null) return found;
			}
			return null;
		}
	}
}
