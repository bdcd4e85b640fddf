/*
 * Registers itself as the kill listener on each target in its list. When one of them dies, it
 * sends a TrackedTargetKilled message carrying this tracker's ID to every listener object and
 * counts the kill.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TargetTracker : MonoBehaviour, ITargetKilledListener 
{
	[SerializeField] private List<PlayerOrAxeTarget> _TargetList;
	[SerializeField] private List<GameObject> _Listeners;
	[SerializeField] private string _TrackerID = "TargetTracker";
	
	private int _TargetsKilled = 0;
	
	private void Start()
	{
		foreach (PlayerOrAxeTarget target in _TargetList)
		{
			target.MonsterKilledListener = this;
		}
	}
	
	public void HandleTargetKilled(PlayerOrAxeTarget inDeadTarget)
	{
		// Kills of targets not in the list are ignored, and DontRequireReceiver lets listeners
		// without a matching method be skipped.
		if (_TargetList.Contains(inDeadTarget))
		{
			foreach(GameObject listener in _Listeners)
			{
				listener.SendMessage("TrackedTargetKilled", _TrackerID, SendMessageOptions.DontRequireReceiver);
			}
			++_TargetsKilled;
		}
	}
}
