// Stand-in for the Unity engine (UnityEngine): the live objects, the script messages found by reflection
// (Awake, OnEnable, OnDisable, OnDestroy ...), and destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		/// <summary>Every GameObject in the scene, in creation order (prefab assets are not here).</summary>
		internal static readonly List<GameObject> Live = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The parameterless method of that name, of any visibility, declared in the type or a base; cached.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (_methods.TryGetValue((type, name), out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) { found = m; break; }
			_methods[(type, name)] = found;
			return found;
		}

		/// <summary>Calls a game method; an exception is logged (LogType.Exception) and the caller goes on.</summary>
		internal static object Call(object target, MethodInfo method, object[] args)
		{
			try { return method.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		internal static object Message(object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			return m == null ? null : Call(target, m, null);
		}

		/// <summary>SendMessage: every MonoBehaviour of the object with a method of that name taking nothing or one argument.</summary>
		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go._components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				MethodInfo best = null;
				for (Type t = c.GetType(); best == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(Declared))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) { best = m; break; }
						if (ps.Length == 0 || (ps.Length == 1 && best == null)) best = m;
					}
				if (best == null) continue;
				any = true;
				Call(c, best, best.GetParameters().Length == 0 ? null : new[] { arg });
			}
			return any;
		}

		/// <summary>Brings one component's messages in line with its state: Awake the first time its object is
		/// active in the scene, then OnEnable/OnDisable as it starts or stops running. Coroutines stop with the object.</summary>
		internal static void Sync(Component c)
		{
			GameObject go = c._gameObject;
			if (c._destroyed || (object)go == null) return;
			if (!c._awoken && go.activeInHierarchy && !c._dying)
			{
				c._awoken = true;
				Message(c, "Awake");
			}
			bool active = go.activeInHierarchy;
			bool run = active && c._awoken && !c._dying && !c._destroyed && (!(c is Behaviour b) || b._enabled);
			if (run && !c._onEnabled)
			{
				c._onEnabled = true;
				Message(c, "OnEnable");
			}
			else if (!run && c._onEnabled)
			{
				c._onEnabled = false;
				Message(c, "OnDisable");
				if (!active && c is MonoBehaviour mb) Scheduler.Stop(mb);
			}
		}

		internal static void SyncObject(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) Sync(c);
		}

		internal static void SyncHierarchy(GameObject go)
		{
			SyncObject(go);
			foreach (Transform child in go._transform._children.ToArray()) SyncHierarchy(child._gameObject);
		}

		/// <summary>Objects of the type on scene objects: components, or the GameObjects themselves.</summary>
		internal static IEnumerable<Object> FindAll(Type type, bool activeOnly)
		{
			foreach (GameObject go in Live.ToArray())
			{
				if (go._destroyed || (activeOnly && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go._components.ToArray())
					if (type.IsInstanceOfType(c) && !c._destroyed) yield return c;
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if ((object)obj == null || obj._destroyed) return;
			_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		/// <summary>End of frame: destroys what is due (including what OnDestroy itself asks to destroy).</summary>
		internal static void FlushDestroys()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				List<KeyValuePair<Object, float>> due = _pendingDestroy.FindAll(p => p.Value <= Time.time);
				if (due.Count == 0) return;
				_pendingDestroy.RemoveAll(p => p.Value <= Time.time);
				foreach (KeyValuePair<Object, float> p in due) Kill(p.Key);
			}
		}

		internal static void ClearPending() { _pendingDestroy.Clear(); }

		/// <summary>Destroys at once: OnDisable and OnDestroy run; a GameObject takes its children with it,
		/// a component leaves its GameObject.</summary>
		internal static void Kill(Object obj)
		{
			if ((object)obj == null || obj._destroyed) return;
			if (obj is GameObject go) KillObject(go);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
			else if (obj is Component c)
			{
				c._dying = true;
				Sync(c);
				if (c._awoken) Message(c, "OnDestroy");
				c._destroyed = true;
				c._gameObject._components.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject) { Message(obj, "OnDisable"); Message(obj, "OnDestroy"); }
				obj._destroyed = true;
			}
		}

		static void KillObject(GameObject go)
		{
			if (go._destroyed) return;
			go._dying = true;
			SyncHierarchy(go);
			foreach (Transform child in go._transform._children.ToArray()) KillObject(child._gameObject);
			foreach (Component c in go._components.ToArray())
			{
				if (c._awoken) Message(c, "OnDestroy");
				c._destroyed = true;
			}
			go._transform.Attach(null);
			go._destroyed = true;
			Live.Remove(go);
		}
	}
}
