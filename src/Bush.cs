using UnityEngine;


/// <summary>
/// Counts toward bush records and missions when destroyed, and drops from its RewardTable unless
/// destroyed by an emerald combo.
/// </summary>
[AddComponentMenu("Target/Bush")]
public class Bush : PlayerOrAxeTarget
{
	// Used to avoid attaining rewards for destroyed bushes
	// from emerald redemption
	private bool _OverrideHandleDying = false;
	
	[SerializeField]
	private	BushType _BushType;
	[SerializeField]
	private RewardTable _RewardTable;
	
	public BushType BushType { get { return _BushType; } }
	
	
	public override bool TryToGetCleavedBy(ref CleaveCapabilities ioCleaveCapabilities)
	{
		return ioCleaveCapabilities.TryToCleaveBush();
	}
	
	public void HandleDestroyedFromEmeraldCombo(GameObject inRewardPrefab)
	{
		// Must be set before the damage below, so HandleDying skips its own count and reward. This
		// method counts the bush and spawns the given reward itself.
		_OverrideHandleDying = true;
		// Calls the base directly so this class's TakeDamage override does not count the bush a
		// second time.
		base.TakeDamage(999, null, null);
		
		PersistentPlayerData.Instance.IncrementBushesDestroyed();
		
		// Spawn the reward object
		Vector3 pos = transform.position;
		if(inRewardPrefab.GetComponent<Monster>() == null)
		{
			pos = new Vector3(pos.x, 1.0f, pos.z);
		}
		
		MaxAxeGame.Instance.Player.PermaRecord.IncrementValue(TypeHasher.GetHash(this.BushType, MiniGameType.MaxWalk));
		
		MissionEventHandler.Instance.HandleBushHit(this);

		GameObject rewardObj = null;
		// Get game object from the pool
		var rotation = MaxAxeGame.Instance.Player.transform.rotation;
		// Pooled rewards go back to the pool after 15 seconds. Others are parented to the bush's
		// parent.
		if (PoolingManager.Instance.IsPrefabInPoolingTable(inRewardPrefab.gameObject) == true)
		{
			rewardObj = PoolingManager.Instance.GetObjectFromPool(inRewardPrefab.gameObject, pos, rotation);

			// Return object back to the pool after 15f seconds.
			PoolingManager.Instance.ReturnObjectToPool(rewardObj, 15.0f);
		}
		else
		{
			rewardObj = (GameObject)GameObject.Instantiate(inRewardPrefab.gameObject, pos, rotation);
			rewardObj.transform.parent = this.transform.parent;
		}
	}

	// Take damage, but don't count it - it has to be destroyed 
	// to count towards missions
	// Emeralds can destroy from range, so we need to count these
	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		base.TakeDamage(inDamage, inFromPlayer, inCombo);
		// Only a kill by a living player is counted here; sourceless damage is left to the caller
		// to count.
		if(Health<=0 && inFromPlayer!=null && inFromPlayer.IsDead == false)
		{
			inFromPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(this.BushType, MiniGameType.MaxWalk));
			
			MissionEventHandler.Instance.HandleBushHit(this);
		}
	}
		
	public void HandleDying(bool inWasKilledByPlayer)
	{
		// In some cases, we want to kill the bush without counting it or giving a reward
		if(_OverrideHandleDying == false )
		{
			PersistentPlayerData.Instance.IncrementBushesDestroyed();
			
			if(_RewardTable)
			{
				_RewardTable.HandleDying(gameObject);
			}
		}
	}
}
