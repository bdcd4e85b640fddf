/*
 * A damageable rock target. On a kill by a living player it adds to that player's permanent record
 * and notifies missions. On death it counts the rock and hands the drop to its RewardTable.
 */
using UnityEngine;

[AddComponentMenu("Target/Rock")]
public class Rock : PlayerOrAxeTarget {
	
	public RockType RockType
	{
		get { return _RockType; }
	}
	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		base.TakeDamage(inDamage, inFromPlayer, inCombo);
		if (Health <= 0 && inFromPlayer != null && !inFromPlayer.IsDead)
		{
			inFromPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(this.RockType, MiniGameType.MaxWalk));
			MissionEventHandler.Instance.HandleRockDestroyed(this);
		}
	}

	public void HandleDying(bool inWasKilledByPlayer)
	{
		// The count is raised before the reward table runs, so the tier choice already includes
		// this rock. The count rises whether or not a player destroyed it.
		PersistentPlayerData.Instance.IncrementRocksDestroyed();
		if (_RewardTable)
		{
			_RewardTable.HandleDying(this.gameObject);
		}
	}
	
	[SerializeField]
	private RockType		_RockType;
	
	[SerializeField]
	private RewardTable		_RewardTable;
}
