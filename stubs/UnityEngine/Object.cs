// Stand-in for the Unity engine (UnityEngine): the base of every engine object, with Unity's null rules,
// Instantiate, Destroy and the object searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of everything the engine owns. A destroyed object compares equal to null and converts to false.</summary>
	public class Object
	{
		internal string _name = "";
		internal bool _destroyed;

		/// <summary>A component shares the name of its GameObject.</summary>
		public string name
		{
			get { Component c = this as Component; return c != null && (object)c._gameObject != null ? c._gameObject._name : _name; }
			set { Component c = this as Component; if (c != null && (object)c._gameObject != null) c._gameObject._name = value; else _name = value; }
		}

		static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		/// <summary>Deep copy of a GameObject hierarchy (or of a component's GameObject, giving the copied component);
		/// other objects are copied field by field.</summary>
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

		/// <summary>Destroyed at the end of the frame (or after <paramref name="t"/> seconds of scaled time).</summary>
		public static void Destroy(Object obj) { Lifecycle.ScheduleDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Lifecycle.ScheduleDestroy(obj, t); }

		/// <summary>Keeps the object's whole hierarchy (from its root) alive across non-additive level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?._gameObject;
			if ((object)go == null) return;
			while ((object)go._transform._parent != null) go = go._transform._parent._gameObject;
			go._dontDestroy = true;
		}

		/// <summary>First object of the type on an active GameObject in the scene, or null.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Lifecycle.FindAll(type, true)) return o;
			return null;
		}
		/// <summary>Every object of the type on an active GameObject in the scene.</summary>
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Lifecycle.FindAll(type, true)).ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in Lifecycle.FindAll(typeof(T), true)) found.Add((T)o);
			return found.ToArray();
		}
	}
}
