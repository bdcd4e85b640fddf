/*
 * A ScriptableObject that chooses drop rewards in tiers. The tier depends on how many rocks or
 * bushes the player has destroyed. When an object dies, HandleDying picks the highest tier the
 * player qualifies for, rolls that tier's chance, then makes a weighted pick from its rewards and
 * spawns the result for 15 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardTable : ScriptableObject
{	
	[System.Serializable]
	private class WeightedReward
	{
		public GameObject RewardPreFab;
		public float Weight = 1.0f;
	}
	
	public enum ObjectTypeToTrack
	{
		Rock,
		Bush
	};
	
	[System.Serializable]
	private class RewardsWithRequirement 
	{
		public int NumberOfObjectsDestroyedToQualify;
		public List<WeightedReward> Rewards;
		public float ChanceOfReward = 1.0f;
	}
	
	private float GetWeightTotal()
	{
		float total = 0.0f;
		foreach(WeightedReward reward in _CurrentRewardList.Rewards)
		{
			total += reward.Weight;
		}
		return total;
	}

	private GameObject GetRewardPreFab()
	{
		float total = GetWeightTotal();
		float indexToReward = Random.Range(0.0f, total);
		float runningTotal = 0.0f;
		foreach(WeightedReward reward in _CurrentRewardList.Rewards)
		{
			runningTotal += reward.Weight;
			if (runningTotal >= indexToReward)
			{
				return reward.RewardPreFab;
			}
		}
		
		return null;
	}
	
	private void UpdateCurrentRewardList()
	{
		int objectsDestroyed = 0;
		if (_ObjectTypeToTrack == ObjectTypeToTrack.Bush)
		{
			objectsDestroyed = PersistentPlayerData.Instance.BushesDestroyed;	
		}
		else if (_ObjectTypeToTrack == ObjectTypeToTrack.Rock)
		{
			objectsDestroyed = PersistentPlayerData.Instance.RocksDestroyed;
		}
		
		// The list is scanned from the end, and the first tier whose threshold is met is taken, so
		// tiers must be in ascending order. With thresholds 0, 10 and 50 and a count of 12, the
		// tier with threshold 10 is chosen. If no tier qualifies, the previous choice stays.
		for(int i = _RewardList.Count - 1; i >= 0; i--)
		{
			if (objectsDestroyed >= _RewardList[i].NumberOfObjectsDestroyedToQualify)
			{
				_CurrentRewardList = _RewardList[i];
				break;
			}
		}
	}
	
	public void HandleDying(GameObject inDying)
	{
		UpdateCurrentRewardList();
		
		float random = Random.Range(0.0f, 1.0f);
		// A ChanceOfReward of 1 always passes, because the roll is compared with <=.
		if (random <= _CurrentRewardList.ChanceOfReward)
		{
			GameObject rewardPreFab = GetRewardPreFab();
			
			Coin coin = rewardPreFab.GetComponent<Coin>();
			if (coin && coin.CoinType == CoinType.DiceToken && !PersistentPlayerData.Instance.HasUnlockedDiceGame)
			{
				// A locked dice token gives no drop here, without any reroll.
				return;
			}

			Vector3 position = inDying.transform.position;
			GameObject spawned = null;
			if (rewardPreFab.GetComponent<Monster>() == null)
			{
				// Non-monster rewards are placed at height 1. Monsters keep the dying object's y.
				position = new Vector3(position.x, 1.0f, position.z);
			}
			Quaternion spawnRot = PlatformInfoManager.Instance.IsPlatformSlow ? Quaternion.identity : MaxAxeGame.Instance.Player.transform.rotation;
			spawned = PoolingManager.Instance.SpawnTemporaryObject(rewardPreFab, position, spawnRot, 15.0f);

			PlayerOrAxeTarget pickupTarget = spawned.GetComponent<PlayerOrAxeTarget>();
			if (pickupTarget != null)
			{
				pickupTarget.FirstTimeAxeable = Time.time + 0.5f;
			}
			
		}
	}
	
	[SerializeField]
	private List<RewardsWithRequirement>  _RewardList;
	
	private RewardsWithRequirement _CurrentRewardList;
	
	[SerializeField]
	private ObjectTypeToTrack _ObjectTypeToTrack = ObjectTypeToTrack.Rock;
}
