/*
 * A target that reports itself as a monster and a combo target and is cleaved only as the cleave
 * capabilities allow for monsters. A killing blow from a living player counts the kill in that
 * player's permanent record, keyed by a hash of the monster type with MaxWalk, and tells the
 * mission handler. A gold thief that hits the player adds the inherited steal amount to its death
 * reward.
 */
using UnityEngine;

[AddComponentMenu("Target/Monster")]
public class Monster : PlayerOrAxeTarget {
  [SerializeField] private MonsterType _MonsterType;
  public MonsterType MonsterType { get { return _MonsterType; } }

	public override void Start() {
    base.Start();

    // When both a capsule collider and a character controller sit on this object, they are kept
    // from colliding with each other and the controller's own collision detection is turned off.
    CapsuleCollider playerCollider = GetComponent<CapsuleCollider>();
    CharacterController controller = GetComponent<CharacterController>();
    if ( playerCollider != null && controller != null ) {
      Physics.IgnoreCollision( playerCollider, controller );
      controller.detectCollisions = false;
    }
  }

	public override void TakeDamage( int inDamage, Player inFromPlayer, Combo inCombo ) {
		base.TakeDamage( inDamage, inFromPlayer, inCombo  );

		// Health is read after the base class has applied damage; a dead or missing player gets no
		// credit.
		if ( Health <= 0 && inFromPlayer != null && !inFromPlayer.IsDead ) {
			inFromPlayer.PermaRecord.IncrementValue( TypeHasher.GetHash( MonsterType, MiniGameType.MaxWalk ) );

			MissionEventHandler.Instance.HandleMonsterKill( this, inFromPlayer.MiniGameType );
		}
	}

	public override bool TryToGetCleavedBy( ref CleaveCapabilities ioCleaveCapabilities ) {
		return ioCleaveCapabilities.TryToCleaveMonster();
	}

	public override bool IsComboTarget() { return true; }

	public override void HandleHitByPlayer( Player inPlayer ) {
	  MissionEventHandler.Instance.HandleHitByMonster( this );

		if ( _MonsterType == MonsterType.GoldThief ) {
			RewardOnDeath rewardOnDeath = GetComponent<RewardOnDeath>();
			// Unity's bool conversion is false for a missing or destroyed component, so thieves
			// without a RewardOnDeath add nothing.
			if ( (bool)rewardOnDeath ) {
				rewardOnDeath.AddCoinValueToRewards( _GoldToStealOnPlayerHit );
			}
		}

		base.HandleHitByPlayer( inPlayer );
	}
  
  public override bool IsMonster() { return true; }
} // Monster
