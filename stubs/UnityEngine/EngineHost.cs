// Stand-in for the Unity engine (UnityEngine): EngineHost, the handle of the start program and the tests on what the
// engine's player loop and build settings would do. Unity has no such class.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Stand-in only (Unity has no such class): what the engine's player loop and build settings would do.</summary>
	public static class EngineHost
	{
		/// <summary>Scene name -> its roots; each root is one GameObject carrying these component types (in order),
		/// named after the first.</summary>
		public static readonly Dictionary<string, List<Type[]>> Scenes = new Dictionary<string, List<Type[]>>();

		/// <summary>Scene name -> the prefabs (Resources names) placed in it as further roots, with their field values.</summary>
		public static readonly Dictionary<string, List<string>> ScenePrefabs = new Dictionary<string, List<string>>();

		/// <summary>Simulated seconds per frame.</summary>
		public static float FrameStep = 1f / 30f;

		sealed class PendingLoad { public string Name; public bool Additive; public AsyncOperation Operation; }
		static readonly List<PendingLoad> _loads = new List<PendingLoad>();

		/// <summary>One frame: time moves on; pending level loads; Start for scripts that have not started; trigger
		/// contacts; Update; coroutines (next frame, WaitForSeconds, WWW, level loads); Invoke timers; LateUpdate; OnGUI; WaitForEndOfFrame;
		/// then the objects destroyed during the frame go.</summary>
		public static void Step()
		{
			Time.Advance(FrameStep);
			PendingLoad[] loads = _loads.ToArray();
			_loads.Clear();
			foreach (PendingLoad load in loads) Load(load);

			foreach (MonoBehaviour mb in Running()) if (!mb._started && mb._onEnabled) Start(mb);
			Physics.RaiseTriggerContacts();
			foreach (MonoBehaviour mb in Running())
			{
				if (!mb._onEnabled) continue;
				if (!mb._started) Start(mb);
				if (mb._onEnabled) Lifecycle.Message(mb, "Update");
			}
			Scheduler.ResumeFrame();
			Scheduler.RunInvokes();
			foreach (MonoBehaviour mb in Running()) if (mb._started && mb._onEnabled) Lifecycle.Message(mb, "LateUpdate");
			// Rendering draws nothing, but each enabled camera's scripts still hear that it rendered.
			foreach (MonoBehaviour mb in Running())
			{
				Camera camera = mb.GetComponent<Camera>();
				if (camera != null && camera.enabled && Lifecycle.Message(mb, "OnPostRender") is IEnumerator routine) Scheduler.Start(mb, routine);
			}
			GUI.RunFrame(Running());
			Scheduler.ResumeEndOfFrame();
			Input.EndFrame();
			Lifecycle.FlushDestroys();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Step();
		}

		/// <summary>Steps until the condition holds (checked before each frame); false if it never did within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		/// <summary>For tests: destroys every object at once (OnDisable/OnDestroy run), clears pending loads, destroys,
		/// coroutines, invokes, trigger contacts and the Resources cache, sets time back to 0, makes PlayerPrefs read its
		/// file again and clears the log callback. Scenes and FrameStep stay.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Lifecycle.Live.ToArray())
				if ((object)go._transform._parent == null) Lifecycle.Kill(go);
			Lifecycle.Live.Clear();
			Lifecycle.ClearPending();
			_loads.Clear();
			Scheduler.Clear();
			Resources.Clear();
			PlayerPrefs.Forget();
			Time.Reset();
			Application.Reset();
			Input.Reset();
			Physics.ResetContacts();
		}

		/// <summary>Enabled scripts on active scene objects, in creation order.</summary>
		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Lifecycle.Live.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go._components)
						if (c is MonoBehaviour mb && mb._onEnabled) list.Add(mb);
			return list;
		}

		static void Start(MonoBehaviour mb)
		{
			mb._started = true;
			if (Lifecycle.Message(mb, "Start") is IEnumerator routine) Scheduler.Start(mb, routine);
		}

		/// <summary>Queues a level load for the start of the next frame; an unknown name is logged and ignored (null).</summary>
		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			if (name == null || !Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			PendingLoad load = new PendingLoad { Name = name, Additive = additive, Operation = new AsyncOperation() };
			_loads.Add(load);
			return load.Operation;
		}

		/// <summary>A non-additive load first destroys everything not kept by DontDestroyOnLoad. Then each root is made
		/// (components without Awake), placeholders are filled once all roots exist, and Awake/OnEnable run on all.</summary>
		static void Load(PendingLoad load)
		{
			if (!load.Additive)
			{
				foreach (GameObject go in Lifecycle.Live.ToArray())
					if ((object)go._transform._parent == null && !go._dontDestroy) Lifecycle.Kill(go);
				Time.LevelLoaded();
				Application.loadedLevelName = load.Name;
			}
			List<GameObject> roots = new List<GameObject>();
			foreach (Type[] types in Scenes[load.Name])
			{
				if (types == null || types.Length == 0) continue;
				GameObject go = new GameObject(types[0].Name);
				foreach (Type t in types) go.AddRaw(t);
				roots.Add(go);
			}
			List<string> prefabs;
			if (ScenePrefabs.TryGetValue(load.Name, out prefabs))
				foreach (string prefab in prefabs) roots.Add(Cloner.PlaceInScene((GameObject)Resources.Load(prefab, typeof(GameObject))));
			foreach (GameObject go in roots) Placeholders.FillScene(go);
			foreach (GameObject go in roots) Lifecycle.SyncHierarchy(go);
			load.Operation._done = true;
		}
	}
}
