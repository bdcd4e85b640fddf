// Stand-in for NGUI (the menu toolkit): EventDelegate, a callable entry in the lists behind onClick, onPress and onFinished.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>Removed from its list after it has run once.</summary>
	public bool oneShot;

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(Callback call) { mCallback = call; }

	/// <summary>Calls the named parameterless method of the target, whatever its visibility.</summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	bool Matches(Callback call) { return mCallback != null && mCallback == call; }

	bool Matches(EventDelegate other)
	{
		if (other.mCallback != null) return Matches(other.mCallback);
		return mCallback == null && mTarget == other.mTarget && mMethodName == other.mMethodName;
	}

	/// <summary>Runs the call; false when there is nothing left to call (no callback, or a destroyed target).</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null)
			{
				m.Invoke(mTarget, null);
				return true;
			}
		}
		return false;
	}

	/// <summary>Runs every entry in order; one-shot entries leave the list. Entries may change the list while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			i++;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	/// <summary>Adds the callback unless the list already holds it; returns the entry.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		foreach (EventDelegate del in list)
		{
			if (del != null && del.Matches(callback)) return del;
		}
		EventDelegate added = new EventDelegate(callback);
		added.oneShot = oneShot;
		list.Add(added);
		return added;
	}

	/// <summary>Adds a copy of the entry unless the list already holds the same call.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		foreach (EventDelegate del in list)
		{
			if (del != null && del.Matches(ev)) return;
		}
		EventDelegate copy = new EventDelegate(ev.mCallback);
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.oneShot = ev.oneShot;
		list.Add(copy);
	}

	/// <summary>Replaces whatever the list held with this one callback.</summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}
}
