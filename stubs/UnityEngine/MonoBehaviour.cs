// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts, with coroutines and
// delayed calls run by the frame loop (EngineHost).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }
		/// <summary>Starts the method of that name (any visibility) as a coroutine.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Lifecycle.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Scheduler.Start(this, Lifecycle.Call(this, m, null) as IEnumerator);
		}

		/// <summary>Calls the method (no arguments, any visibility) after <paramref name="time"/> seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
	}
}
