/*
 * A damageable target that counts as a projectile. When a living player destroys it, it adds to
 * that player's permanent record and notifies the mission system.
 */
using UnityEngine;

[AddComponentMenu("Target/Projectile")]
public class Projectile : PlayerOrAxeTarget {
	
	public ProjectileType ProjectileType
	{
		get { return _ProjectileType; }
	}
	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		base.TakeDamage(inDamage, inFromPlayer, inCombo);	
		// Health is read after base.TakeDamage, so this check sees the value after the damage.
		// Kills by a dead or missing player are not counted.
		if (Health <= 0 && inFromPlayer != null && !inFromPlayer.IsDead)
		{
			inFromPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(this.ProjectileType, MiniGameType.MaxWalk));
			MissionEventHandler.Instance.HandleProjectileKilled(this);
		}
	}
	
	public override bool TryToGetCleavedBy(ref CleaveCapabilities ioCleaveCapabilities)
	{
		return ioCleaveCapabilities.TryToCleaveProjectile();
	}
	
	public override bool IsComboTarget() { return true; }
	
	public override void HandleHitByPlayer(Player inPlayer)
	{
		// Missions are notified before the base hit handling runs.
		MissionEventHandler.Instance.HandleHitByProjectile(this);
		base.HandleHitByPlayer(inPlayer);
	}
	
	[SerializeField]
	private ProjectileType 	_ProjectileType;
}
