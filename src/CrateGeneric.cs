using UnityEngine;

/// <summary>
/// A plain breakable crate: counts toward crate missions when a player breaks it and drops from
/// its RewardTable when it dies.
/// </summary>
[AddComponentMenu("Target/Crate")]
public class CrateGeneric : PlayerOrAxeTarget
{
	[SerializeField]
	private RewardTable _RewardTable;

	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		bool wasAlive = Health > 0;
		base.TakeDamage(inDamage, inFromPlayer, inCombo);
		if (wasAlive && Health <= 0 && inFromPlayer != null && !inFromPlayer.IsDead)
		{
			inFromPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(CrateType.CrateGeneric, MiniGameType.MaxWalk));
			MissionEventHandler.Instance.HandleGenericCrateKilled(this);
		}
	}

	public void HandleDying(bool inWasKilledByPlayer)
	{
		if (_RewardTable)
		{
			_RewardTable.HandleDying(gameObject);
		}
	}
}
