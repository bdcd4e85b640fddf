// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data asset made of a script's fields.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>A fresh instance with its field defaults; Awake and OnEnable run if the type has them.</summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Wake(so);
			return so;
		}

		internal static void Wake(ScriptableObject so)
		{
			Lifecycle.Message(so, "Awake");
			Lifecycle.Message(so, "OnEnable");
		}
	}
}
