// Stand-in for the Unity engine (UnityEngine): placeholders for serialized references. Unity fills public and
// [SerializeField] fields from scene and prefab data that we do not have; when the stand-in creates a scene root or
// a Resources asset, each such field still null (and not set to null by the data) gets something of its type:
// - a component already in the scene (scene roots only), else a new inactive GameObject carrying that component
//   (its own fields filled the same way, to a depth limit), a blank inactive GameObject, or a blank asset;
// - an empty list or array, a new [Serializable] object (filled the same way), "" for a string.
// The placeholder GameObjects of a scene root or a prefab are its inactive children, so they share its fate
// (kept by DontDestroyOnLoad, copied by Instantiate); those of a ScriptableObject are assets of their own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const int MaxDepth = 4, Budget = 300;

		sealed class Context
		{
			public GameObject Root;          // where placeholder GameObjects go (null: standalone assets)
			public bool SearchScene;         // a scene root may refer to objects already in the scene
			public int Count;                // placeholders made in this pass
			public readonly Dictionary<Type, Object> ByType = new Dictionary<Type, Object>();
			public readonly List<object> Filling = new List<object>();
		}

		/// <summary>A scene root, once all roots of its scene exist.</summary>
		internal static void FillScene(GameObject root)
		{
			Context ctx = new Context { Root = root, SearchScene = true };
			foreach (Component c in root._components.ToArray()) Fill(c, ctx, 0);
		}

		/// <summary>A Resources prefab: every component of the prefab's hierarchy.</summary>
		internal static void FillPrefab(GameObject root)
		{
			Context ctx = new Context { Root = root };
			foreach (Component c in root.GetComponentsInChildren<Component>(true)) Fill(c, ctx, 0);
		}

		internal static void FillAsset(ScriptableObject asset, int depth)
		{
			Fill(asset, new Context(), depth);
		}

		static void Fill(object target, Context ctx, int depth)
		{
			if (depth > MaxDepth || ctx.Filling.Contains(target)) return;
			ctx.Filling.Add(target);
			foreach (FieldInfo f in Serialization.SerializedFields(target.GetType()))
			{
				object value = f.GetValue(target);
				// A prefab placed in a scene: its placeholder gives way to the scene's own object of that type.
				if (ctx.SearchScene && value is Component pc && pc._gameObject._placeholder)
				{
					foreach (Object o in Lifecycle.FindAll(f.FieldType, false))
						if (o is Component found && !found._gameObject._placeholder) { f.SetValue(target, value = found); break; }
				}
				if (value == null)
				{
					if (Serialization.IsExplicitNull(target, f.Name)) continue;
					value = Make(f.FieldType, f.Name, ctx, depth);
					if (value == null) continue;
					f.SetValue(target, value);
				}
				if (Serialization.IsDataClass(value.GetType())) Fill(value, ctx, depth + 1);
				else if (value is IList list && !(value is Array a && a.GetType().GetElementType().IsValueType))
					foreach (object item in list)
						if (item != null && Serialization.IsDataClass(item.GetType())) Fill(item, ctx, depth + 1);
			}
			ctx.Filling.Remove(target);
		}

		static object Make(Type t, string field, Context ctx, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(Object).IsAssignableFrom(t)) return MakeObject(t, field, ctx, depth);
			if (Serialization.IsDataClass(t) && depth < MaxDepth) return Serialization.NewObject(t);
			return null;
		}

		static Object MakeObject(Type t, string field, Context ctx, int depth)
		{
			// A field typed as the engine's own base class (an optional "behaviour to switch") names no particular
			// component: it stays null, as an unset one does in Unity, rather than pointing at the owner itself.
			if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)) return null;
			// An object being filled further up refers back to itself: reuse it (breaks cycles).
			foreach (object f in ctx.Filling)
				if (t.IsInstanceOfType(f) && f is Object o && !(f is Transform)) return o;
			if (ctx.SearchScene && typeof(Component).IsAssignableFrom(t) && t != typeof(Transform))
			{
				Object found = Object.FindObjectOfType(t);
				if ((object)found != null) return found;
			}
			Object made;
			if (ctx.Count >= Budget || depth >= MaxDepth)
				return ctx.ByType.TryGetValue(t, out made) ? made : null;
			ctx.Count++;
			if (t == typeof(GameObject)) made = Holder(field, ctx);
			else if (typeof(Component).IsAssignableFrom(t))
			{
				Type concrete = Serialization.Concrete(t);
				if (concrete == null) return null;
				GameObject holder = Holder(field, ctx);
				made = holder.AddRaw(concrete);
				if (!(made is Transform)) foreach (Component c in holder._components.ToArray()) Fill(c, ctx, depth + 1);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(t))
			{
				Type concrete = Serialization.Concrete(t);
				if (concrete == null) return null;
				if (Resources.HasData(concrete.Name)) made = Resources.Load(concrete.Name, concrete);
				else
				{
					ScriptableObject so = (ScriptableObject)Serialization.NewObject(concrete);
					so._name = field;
					FillAsset(so, depth + 1);
					ScriptableObject.Wake(so);
					made = so;
				}
			}
			else
			{
				Type concrete = Serialization.Concrete(t);
				if (concrete == null) return null;
				made = (Object)Serialization.NewObject(concrete);
				made._name = field;
			}
			ctx.ByType[t] = made;
			return made;
		}

		/// <summary>An inactive GameObject under the pass's root (a prefab's placeholders are part of the prefab).</summary>
		static GameObject Holder(string field, Context ctx)
		{
			bool asset = (object)ctx.Root == null || ctx.Root._prefab;
			GameObject go = new GameObject(field, asset);
			go._activeSelf = false;
			go._placeholder = true;
			if ((object)ctx.Root != null) go._transform.Attach(ctx.Root._transform);
			return go;
		}
	}
}
