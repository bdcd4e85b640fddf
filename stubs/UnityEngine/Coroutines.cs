// Stand-in for the Unity engine (UnityEngine): coroutines, the things they can wait for, and the delayed calls
// (Invoke), all driven by the frame loop in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>Resumes the coroutine once this many seconds of scaled time have passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	/// <summary>Resumes the coroutine after this frame's LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A level load: done once the load has run at the start of a frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		public bool isDone { get { return _done; } }
	}

	/// <summary>A running coroutine; a coroutine that yields it resumes when it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal object _wait;          // what it waits for (null: the next frame)
		internal float _until;          // for WaitForSeconds
		internal int _frame, _endPass;  // frame and end-of-frame pass of its last yield
		internal Coroutine _waiter;     // the coroutine waiting for this one
		internal bool _done;
		internal Coroutine() { }
	}

	/// <summary>Runs coroutines and Invoke timers for the frame loop.</summary>
	internal static class Scheduler
	{
		static readonly List<Coroutine> _running = new List<Coroutine>();
		static int _endPass;

		sealed class Timer { public MonoBehaviour Owner; public string Method; public float Due, Rate; }
		static readonly List<Timer> _timers = new List<Timer>();

		internal static void Clear() { _running.Clear(); _timers.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			Coroutine co = new Coroutine { _owner = owner, _routine = routine };
			_running.Add(co);
			Resume(co);
			return co;
		}

		/// <summary>Runs the coroutine to its next yield and records what it now waits for.</summary>
		static void Resume(Coroutine co)
		{
			if (co._done) return;
			if (Gone(co._owner)) { End(co, false); return; }
			object current;
			try
			{
				if (!co._routine.MoveNext()) { End(co, true); return; }
				current = co._routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				End(co, false);
				return;
			}
			co._frame = Time.frameCount;
			co._endPass = _endPass;
			if (current is IEnumerator nested) current = Start(co._owner, nested);
			co._wait = current;
			if (current is Coroutine child)
			{
				if (child._done) co._wait = null;
				else child._waiter = co;
			}
			else if (current is WaitForSeconds w) co._until = Time.time + w._seconds;
		}

		/// <summary>Ends a coroutine; one waiting for it resumes at once if it ended normally, else ends too.</summary>
		static void End(Coroutine co, bool finished)
		{
			co._done = true;
			_running.Remove(co);
			Coroutine waiter = co._waiter;
			co._waiter = null;
			if (waiter == null || waiter._done || waiter._wait != co) return;
			if (finished) Resume(waiter);
			else End(waiter, false);
		}

		static bool Gone(MonoBehaviour owner) { return (object)owner != null && (owner._destroyed || owner._dying); }

		/// <summary>After Update: coroutines that yielded in an earlier frame and whose wait is over. A pending WWW
		/// is waited for in real time here, so simulated time never runs ahead of a request.</summary>
		internal static void ResumeFrame()
		{
			foreach (Coroutine co in _running.ToArray())
			{
				if (co._done || co._frame >= Time.frameCount) continue;
				if (Gone(co._owner)) { End(co, false); continue; }
				object w = co._wait;
				bool ready;
				if (w is WaitForSeconds) ready = Time.time >= co._until;
				else if (w is WWW www) ready = www.WaitDone();
				else if (w is AsyncOperation op) ready = op._done;
				else ready = !(w is WaitForEndOfFrame) && !(w is Coroutine);
				if (ready) Resume(co);
			}
		}

		/// <summary>After LateUpdate: coroutines that yielded WaitForEndOfFrame before this pass began.</summary>
		internal static void ResumeEndOfFrame()
		{
			_endPass++;
			foreach (Coroutine co in _running.ToArray())
				if (!co._done && co._wait is WaitForEndOfFrame && co._endPass < _endPass) Resume(co);
		}

		/// <summary>Stops all of the owner's coroutines.</summary>
		internal static void Stop(MonoBehaviour owner)
		{
			foreach (Coroutine co in _running.ToArray())
				if (co._owner == (object)owner)
					End(co, false);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			_timers.Add(new Timer { Owner = owner, Method = method, Due = Time.time + delay, Rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			_timers.RemoveAll(t => t.Owner == (object)owner && (method == null || t.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return _timers.Exists(t => t.Owner == (object)owner && t.Method == method);
		}

		/// <summary>Calls each timer that is due, earliest first, at most once per frame.</summary>
		internal static void RunInvokes()
		{
			List<Timer> due = _timers.FindAll(t => t.Due <= Time.time);
			due.Sort((a, b) => a.Due.CompareTo(b.Due));
			foreach (Timer t in due)
			{
				if (!_timers.Contains(t)) continue;
				if (t.Owner._destroyed) { _timers.Remove(t); continue; }
				if (t.Rate > 0f) t.Due += t.Rate; else _timers.Remove(t);
				MethodInfo m = Lifecycle.FindMethod(t.Owner.GetType(), t.Method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.Method + " couldn't be called.");
				else Lifecycle.Call(t.Owner, m, null);
			}
		}
	}
}
