// Stand-in for the Unity engine (UnityEngine): Instantiate. A GameObject hierarchy is copied deeply: every component
// field by field (all instance fields, private and inherited included); references to objects inside the copied
// hierarchy, also inside lists, arrays and [Serializable] objects, point at the copies; other values are shared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();
		static readonly HashSet<Type> EngineBases = new HashSet<Type> {
			typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?._gameObject;
			if ((object)source == null) return CopyAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
			copy._name = source._name + "(Clone)";
			copy._transform._localPosition = position ?? source._transform.position;
			copy._transform._localRotation = rotation ?? source._transform.rotation;
			MakeLive(copy);
			Lifecycle.SyncHierarchy(copy);
			return map[original];
		}

		/// <summary>A prefab placed in a scene: a live copy under the prefab's own name, woken with the scene's other roots.</summary>
		internal static GameObject PlaceInScene(GameObject prefab)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(prefab, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
			MakeLive(copy);
			return copy;
		}

		/// <summary>The hierarchy's GameObjects and blank components, kept out of the scene until the copy is complete.</summary>
		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source._name, true) { _activeSelf = source._activeSelf, _placeholder = source._placeholder, layer = source.layer, tag = source.tag };
			map[source] = go;
			map[source._transform] = go._transform;
			go._transform._localPosition = source._transform._localPosition;
			go._transform._localRotation = source._transform._localRotation;
			go._transform._localScale = source._transform._localScale;
			foreach (Component c in source._components)
			{
				if (c is Transform) continue;
				Component nc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
				nc._gameObject = go;
				if (nc is Behaviour b) b._enabled = ((Behaviour)c)._enabled;
				go._components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in source._transform._children)
				CopyTree(child._gameObject, map)._transform.Attach(go._transform);
			return go;
		}

		static void MakeLive(GameObject go)
		{
			go._prefab = false;
			Lifecycle.Live.Add(go);
			foreach (Transform child in go._transform._children) MakeLive(child._gameObject);
		}

		/// <summary>Any other object (a ScriptableObject, a Material ...): its fields copied, lists and arrays fresh.</summary>
		static Object CopyAsset(Object original)
		{
			Object copy = original.ShallowCopy();
			copy._name = original._name + "(Clone)";
			CopyFields(original, copy, new Dictionary<Object, Object>());
			if (copy is ScriptableObject so) ScriptableObject.Wake(so);
			return copy;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType())) f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
		}

		/// <summary>All instance fields of the type and its bases, down to the engine's own base classes.</summary>
		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields;
			if (_fields.TryGetValue(type, out fields)) return fields;
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && !EngineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared)) if (!f.IsLiteral) fields.Add(f);
			_fields[type] = fields;
			return fields;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string) return value;
			if (value is Object o) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			if (value is Array array && array.Rank == 1)
			{
				Type element = array.GetType().GetElementType();
				if (element.IsPrimitive || element.IsEnum) return array.Clone();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type t = value.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (depth < 8 && Serialization.IsDataClass(t))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(value, copy, map, depth + 1);
				Serialization.CopyExplicitNulls(value, copy);
				return copy;
			}
			return value;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared)) if (!f.IsLiteral) f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}
	}
}
