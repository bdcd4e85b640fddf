using UnityEngine;

/// <summary>
/// Blows up when it dies, spawning its explosion (a DamageArea) where it stood. An explosion
/// reaching another crate sets it off after a delay through TakeDamageFromExplodingCrate. The
/// death crate is the same class whose explosion also hurts the player.
/// </summary>
[AddComponentMenu("Target/Exploding Crate")]
public class ExplodingCrate : PlayerOrAxeTarget
{
	[SerializeField]
	private GameObject _ExplosionPrefab;

	[SerializeField]
	private float _ExplosionLifetime = 3f;

	/// <summary>
	/// Taken from the explosion's DamageArea, so one prefab setting decides both the damage to the
	/// player and which kind of crate missions count.
	/// </summary>
	public bool DoesHurtPlayer
	{
		get { return _ExplosionPrefab != null && _ExplosionPrefab.GetComponent<DamageArea>().ShouldHurtPlayer; }
	}

	private CrateType CrateKind
	{
		get { return DoesHurtPlayer ? CrateType.DeathCrate : CrateType.ExplodingCrate; }
	}

	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		bool wasAlive = Health > 0;
		base.TakeDamage(inDamage, inFromPlayer, inCombo);
		// Counted once, on the blow that kills, and only for a living player.
		if (wasAlive && Health <= 0 && inFromPlayer != null && !inFromPlayer.IsDead)
		{
			inFromPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(CrateKind, MiniGameType.MaxWalk));
			MissionEventHandler.Instance.HandleExplodingCrateKilled(this);
			PersistentPlayerData.Instance.RecordBoomShroom();
		}
	}

	/// <summary>
	/// Invoked by a nearby explosion; the chain is credited to the player.
	/// </summary>
	public void TakeDamageFromExplodingCrate()
	{
		if (IsAlive)
		{
			TakeDamage(9001, MaxAxeGame.Instance.Player, null);
		}
	}

	public void HandleDying(bool inWasKilledByPlayer)
	{
		if (_ExplosionPrefab != null)
		{
			PoolingManager.Instance.SpawnTemporaryObject(_ExplosionPrefab, transform.position, _ExplosionLifetime);
		}
	}
}
