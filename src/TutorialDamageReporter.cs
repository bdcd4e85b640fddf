/*
 * Registers itself as the kill listener on every tracked target and counts kills; when the count
 * equals the number of tracked targets, it passes the seconds between the first and last kill to
 * the tutorial's multi-shot check.
 */
using UnityEngine;
using System.Collections.Generic;

/** Reports to the tutorial how quickly all tracked targets were killed. */
public class TutorialDamageReporter : MonoBehaviour, ITargetKilledListener
{
	Tutorial _Tutorial;
	
	[SerializeField]
	List<PlayerOrAxeTarget> _TrackedTargets;
	float _TimeOfFirstTargetKilled = 0.0f;
	float _TimeOfLastTargetKilled = 0.0f;
	int _TargetsKilled = 0;
	
	private void Start()
	{
		_Tutorial = FindObjectOfType(typeof(Tutorial)) as Tutorial;
		foreach(PlayerOrAxeTarget playerTarget in _TrackedTargets)
		{
			playerTarget.MonsterKilledListener = this;
		}
	}
	
	public void HandleTargetKilled(PlayerOrAxeTarget inTarget)
	{
		if(_TargetsKilled == 0)
		{
			_TimeOfFirstTargetKilled = Time.timeSinceLevelLoad;
		}
		_TargetsKilled++;
		if(_TargetsKilled == _TrackedTargets.Count)
		{
			_TimeOfLastTargetKilled = Time.timeSinceLevelLoad;
			// With a single tracked target, the first and last kill times are the same, so 0 is
			// passed.
			_Tutorial.HandleAllTrackedTargetsKilled(_TimeOfLastTargetKilled - _TimeOfFirstTargetKilled);
		}
	}
}
