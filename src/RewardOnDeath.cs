/*
 * Gives a chance of dropping a weighted random pickup when the owning object dies to the player.
 * Health pickups are left out while the player's health is full. Rewards come from PoolingManager
 * and are queued to go back after _RewardLifetime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardOnDeath : MonoBehaviour
{
	[System.Serializable]
	private class WeightedReward
	{
		public GameObject RewardPreFab;
		public bool IsHealth;
		public float Weight = 1.0f;
	}
	
	[SerializeField]
	private List<WeightedReward> _Rewards;
	
	[SerializeField]
	private float _ChanceOfAnyReward = 0.5f;
	
	[SerializeField]
	private float _RewardLifetime = 30.0f;
	
	public void AddCoinValueToRewards(int inCoinValueToAdd)
	{
		foreach (WeightedReward reward in _Rewards)
		{
			// This changes the component on the prefab itself, so the added value applies to
			// instances created from it afterwards.
			PlayerOrAxeTarget pickupTarget = reward.RewardPreFab.GetComponent<PlayerOrAxeTarget>();
			if (pickupTarget)
			{
				pickupTarget.AddToCoinValue(inCoinValueToAdd);
			}
		}
	}
	
	private float GetWeightTotal(bool inIsPlayerHealthFull)
	{
		float total = 0.0f;
		foreach(WeightedReward reward in _Rewards)
		{
			if (!inIsPlayerHealthFull || !reward.IsHealth)
			{
				total += reward.Weight;
			}
		}
		return total;
	}
	
	private GameObject GetRewardPreFab(bool inIsPlayerHealthFull)
	{
		float total = GetWeightTotal(inIsPlayerHealthFull);
		// This is a weighted pick. With a health reward of weight 1, another reward of weight 3,
		// and health not full, the total is 4. A roll of 2.5 passes the first reward (running
		// total 1) and picks the second (running total 4). With full health the total is 3, and
		// the health reward is skipped.
		float indexToReward = Random.Range(0.0f, total);
		float runningTotal = 0.0f;
		foreach(WeightedReward reward in _Rewards)
		{
			if (!inIsPlayerHealthFull || !reward.IsHealth)
			{
				runningTotal += reward.Weight;
				if (runningTotal >= indexToReward)
				{
					return reward.RewardPreFab;
				}
			}
		}
		
		return null;
	}
	
	
	
	public void HandleDying(bool inWasKilledByPlayer)
	{
		if (inWasKilledByPlayer && Random.Range(0.0f, 1.0f) < _ChanceOfAnyReward)
		{
			Player player = MaxAxeGame.Instance.Player;
			GameObject rewardPreFab = GetRewardPreFab(player.IsHealthFull);
			if (rewardPreFab)
			{
				Coin coin = rewardPreFab.GetComponent<Coin>();
				// When a dice token comes up but the dice game is still locked, the whole drop is
				// retried. That rerolls both the chance of any reward and the choice of reward.
				if (coin && coin.CoinType == CoinType.DiceToken && !PersistentPlayerData.Instance.HasUnlockedDiceGame)
				{
					HandleDying(inWasKilledByPlayer);
					return;
				}

				Vector3 position = gameObject.transform.position;
				position.y = MaxAxeGame.Instance.PickupHeight;
				GameObject spawned = null;
				Quaternion spawnRot = PlatformInfoManager.Instance.IsPlatformSlow ? Quaternion.identity : MaxAxeGame.Instance.Player.transform.rotation;
				// The reward prefab needs a pool. Without one, GetObjectFromPool returns null.
				spawned = PoolingManager.Instance.GetObjectFromPool(rewardPreFab, position, spawnRot);
				PoolingManager.Instance.ReturnObjectToPool(spawned, _RewardLifetime);
				
				PlayerOrAxeTarget pickupTarget = spawned.GetComponent<PlayerOrAxeTarget>();
				if (pickupTarget != null)
				{
					// The pickup cannot be hit by an axe for the first half second after it
					// spawns.
					pickupTarget.FirstTimeAxeable = Time.time + 0.5f;
				}

			}
		}
	}
}
