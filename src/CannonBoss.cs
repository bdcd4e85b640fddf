/*
 * Runs a cannon boss fight. At Start it registers itself as the kill listener on each cannon's
 * Monster component and counts the cannons. When the player's z reaches the standing point, the
 * player goes idle and a coroutine fires the cannons in a fixed repeating pattern. When the kill
 * count reaches zero, the boss is marked defeated, the player resumes and the gate's renderer is
 * hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Boss/Cannon Boss")]
public class CannonBoss : MonoBehaviour, ITargetKilledListener
{
	private enum State
	{
		Unstarted,
		Started,
		Defeated
	}
	
	[SerializeField]
	private List<Cannon> _Cannons;
	
	[SerializeField]
	private Transform _MaxStandingPoint;
	
	private int _CannonsToKill = 0;
	
	private State _BossState = State.Unstarted;
	
	[SerializeField]
	private GameObject _Gate;
	
	// Use this for initialization
	void Start ()
	{
		foreach(Cannon c in _Cannons)
		{
			Monster m = c.GetComponent<Monster>();
			if (m == null)
			{
				Debug.LogError("Cannon without Monster script");
			}
			else
			{
				m.MonsterKilledListener = this;
			}
			// Every listed cannon is counted, including one without a Monster component.
			_CannonsToKill++;
		}
	}
	
	void StartEncounter()
	{
		MaxAxeGame.Instance.Player.GoIdle();
		_BossState = State.Started;
		
		StartCoroutine(RunBossRoutine());
	}
	
	void FireCannon(int inCannonIndex)
	{
		// Indices outside the list or pointing to missing cannons are skipped, so the pattern runs
		// with fewer than four cannons.
		if (_Cannons.Count > inCannonIndex && _Cannons[inCannonIndex] != null)
		{
			_Cannons[inCannonIndex].FireProjectile();
		}
	}
	
	System.Collections.IEnumerator RunBossRoutine()
	{
		// One cycle takes 12 seconds: four single shots, then cannons 0 and 1 together, then 2 and
		// 3. The state is checked only at the top of each cycle.
		while (_BossState == State.Started)
		{
			FireCannon(0);
			yield return new WaitForSeconds(2);
			FireCannon(1);
			yield return new WaitForSeconds(2);
			FireCannon(2);
			yield return new WaitForSeconds(2);
			FireCannon(3);
			yield return new WaitForSeconds(2);
			FireCannon(0);
			FireCannon(1);
			yield return new WaitForSeconds(2);
			FireCannon(2);
			FireCannon(3);
			yield return new WaitForSeconds(2);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Only the Unstarted state checks position, so the encounter starts once.
		if (_BossState == State.Unstarted)
		{
			if (MaxAxeGame.Instance.Player.transform.position.z <= _MaxStandingPoint.position.z)
			{
				StartEncounter();
			}
		}
	}

	#region ITargetKilledListener implementation
	public void HandleTargetKilled (PlayerOrAxeTarget inTarget)
	{
		// Only targets carrying a Cannon component lower the count.
		Cannon cannon = inTarget.GetComponent<Cannon>();
		if (cannon != null)
		{
			_CannonsToKill--;
		}
		
		if (_CannonsToKill == 0)
		{
			HandleDefeated();
		}
	}
	
	private void HandleDefeated()
	{
		_BossState = State.Defeated;
		MaxAxeGame.Instance.Player.StopIdle();
		_Gate.renderer.enabled = false;
	}
	#endregion
}
