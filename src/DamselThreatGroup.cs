using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Links a damsel to her threats. The player coming into range alerts them, and killing every
/// threat while she lives spawns a reward.
/// </summary>
public class DamselThreatGroup : MonoBehaviour, ITargetKilledListener
{
	[SerializeField]
	private	List<GameObject>		_Threats;
	
	[SerializeField]
	private Damsel					_Damsel;
	
	[SerializeField]
	private GameObject					_RewardPrefab;
	
	[SerializeField]
	private	Vector3						_RewardOffset			= new Vector3(1.0f, 0.0f, 0.0f);
	
	[SerializeField]
	private float						_VisionRadius			= 10.0f;

	[SerializeField]
	private GameObject					_TargetToKillOnVision;
	
	private int							_MonstersKilledCount;
	private bool						_HasSeenPlayer;
	private bool						_HasLinkedAllThreats;
	
	
	/// <summary>
	/// A threat behind a VariationSpawner is polled every 0.2 seconds until it spawns, and the list
	/// entry is replaced with the spawned object. Update does nothing until every threat is linked.
	/// </summary>
	private IEnumerator Start()
	{
		for(int i = 0, c = _Threats.Count; i < c; ++i)
		{
			GameObject			go = _Threats[i];
			
			if(go != null)
			{
				// VariationSpawner handling
				VariationSpawner	variationSpawner = go.GetComponent<VariationSpawner>();
				
				if(variationSpawner != null)
				{
					// Wait for the variation spawner to spawn its variation
					while(variationSpawner.SpawnedObject == null)
					{
						yield return new WaitForSeconds(0.2f);
					}

					go = variationSpawner.SpawnedObject;
					_Threats[i] = go;
				}
				
				PlayerOrAxeTarget	pat = go.GetComponent<PlayerOrAxeTarget>();
				// Each non-null threat must carry a PlayerOrAxeTarget.
				pat.MonsterKilledListener = this;
			}
		}
		
		_HasLinkedAllThreats = true;
	}
	
	private void Update()
	{
		// Trigger a threat
		if(_HasLinkedAllThreats == true && _HasSeenPlayer == false)
		{
			GameObject	player = MaxAxeGame.Instance.Player.gameObject;
			float		dist = (transform.position - player.transform.position).sqrMagnitude;
			
			// Squared comparison; the default radius of 10 triggers within a squared distance of
			// 100. This fires only once.
			if(dist < _VisionRadius * _VisionRadius)
			{
				_HasSeenPlayer = true;
				TriggerThreat();
			}
		}
	}

	// Begin ITargetKilledListener implementation
	public void HandleTargetKilled( PlayerOrAxeTarget inDeadTarget )
	{
		// when all threats are killed and damsel is alive, spawn a coin or heart
		if(++_MonstersKilledCount == _Threats.Count && _Damsel != null && _RewardPrefab != null && _Damsel.Health > 0)
		{
			// Get game object from the pool
			GameObject rewardObj = PoolingManager.Instance.GetObjectFromPool(_RewardPrefab.gameObject, _Damsel.transform.position + _RewardOffset, Quaternion.identity);

			// Return object back to the pool after 10f seconds.
			PoolingManager.Instance.ReturnObjectToPool(rewardObj, 10.0f);
			
			_Damsel.ExpressGratitude();
			
			MissionEventHandler.Instance.HandleDamselSaved(_Damsel.Theme);
		}
	}

	// End ITargetKilledListener implementation
	public void TriggerThreat()
	{
		// Not really done - we want the threats to sense the player and react themselves
		foreach(GameObject go in _Threats)
		{
			if(go != null)
			{
				go.SendMessage("SeePlayer", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if(_Damsel != null)
		{
			_Damsel.ExpressWarning();
		}

		// Only works for accidentially getting the player's attention
		// and not really for monetization
		if( _TargetToKillOnVision )
		{
			// Each child target is destroyed with no player source, so its kill is not credited to
			// the player.
			foreach( Transform child in _TargetToKillOnVision.transform )
			{
				PlayerOrAxeTarget target = child.GetComponent<PlayerOrAxeTarget>(); 
				if( target )
				{
					target.TakeDamage( 9999, null, null );
				}
			}	
		}
	}

	public void ReplaceThreat(GameObject inOldThreat, GameObject inNewThreat)
	{
		// Replaces every matching entry. The new threat is not registered as a kill listener here.
		for(int i=0, c=_Threats.Count; i<c; ++i)
		{
			if(_Threats[i] == inOldThreat)
			{
				_Threats[i] = inNewThreat;
			}
		}
	}

}
