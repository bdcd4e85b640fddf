// Stand-in for the Unity engine (UnityEngine): the GameObject, a named holder of components with an active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal readonly Transform _transform;
		internal bool _activeSelf = true;
		/// <summary>Part of an asset (a Resources prefab or an asset's placeholder): never live, never updated.</summary>
		internal bool _prefab;
		internal bool _placeholder;     // made by Placeholders for a field that no data filled
		internal bool _dontDestroy;
		internal bool _dying;

		public GameObject() : this("New Game Object", false) { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool prefab)
		{
			_name = name ?? "";
			_prefab = prefab;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!prefab) Lifecycle.Live.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return _activeSelf; } }
		/// <summary>Active itself and through all its parents, and alive in the scene (a prefab asset never is).</summary>
		public bool activeInHierarchy
		{
			get
			{
				if (_prefab || _destroyed || _dying || !_activeSelf) return false;
				Transform p = _transform._parent;
				return (object)p == null || p._gameObject.activeInHierarchy;
			}
		}

		/// <summary>Runs Awake (first time), OnEnable or OnDisable on the components whose state changes.</summary>
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Lifecycle.SyncHierarchy(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>Awake and OnEnable run at once when the object is active; Start comes before its next Update.</summary>
		public Component AddComponent(Type componentType)
		{
			Component c = AddRaw(componentType);
			Lifecycle.SyncObject(this);
			return c;
		}

		/// <summary>Adds the component (and those it requires) without running any of its messages.</summary>
		internal Component AddRaw(Type type)
		{
			if (type == typeof(Transform)) return _transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddRaw(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in _components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in _components) if (c is T t) found.Add(t);
			return found.ToArray();
		}

		/// <summary>First component of the type on this object or below it, skipping inactive objects.</summary>
		public T GetComponentInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(this, false, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}
		/// <summary>Components of the type on this object and everything below it (inactive objects only when asked).</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found, false);
			return found.ToArray();
		}

		static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
		{
			if (!includeInactive && !go._activeSelf) return false;
			foreach (Component c in go._components)
				if (c is T t) { found.Add(t); if (firstOnly) return true; }
			foreach (Transform child in go._transform._children)
				if (Collect(child._gameObject, includeInactive, found, firstOnly)) return true;
			return false;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		/// <summary>Calls the method of that name (any visibility, no argument or one) on every MonoBehaviour here.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Lifecycle.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>SendMessage to this object and every active object below it.</summary>
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (Transform t in GetComponentsInChildren<Transform>()) any |= Lifecycle.Send(t._gameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		/// <summary>An active GameObject in the scene with that name, or null.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Lifecycle.Live) if (go._name == name && go.activeInHierarchy) return go;
			return null;
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
