/*
 * Gives a pooled game object health that axes, the player and mounts can remove, and pays gold,
 * score and dice tokens when a player finishes it. Hits arrive through HandleHitByAxe,
 * HandleHitByPlayer or HandleHitByMount and funnel into TakeDamage. A lethal hit calls Die, which
 * runs FinishDying at once or after a delay; FinishDying spawns a carcass and returns the object
 * to the pool. OnEnable restores what death changed so the object can be reused. Freezing, damage
 * flashes and lost health all pick the shown material through UpdateMaterial, which falls back to
 * the material cached in Start.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OffsetGameObject
{
	public Vector3 _Offset;
	public GameObject _GameObject;
}

public class PlayerOrAxeTarget : MonoBehaviour
{
	#region FIELDS
	
	[SerializeField]
	private string _UniqueName = string.Empty;
	
	/// <summary>
	/// OnEnable resets Health to this value, and damage-state materials and particles are indexed
	/// by how much of it is lost, minus one.
	/// </summary>
	[SerializeField]
	private int _MaxHealth = 1;
	
	[SerializeField]
	protected bool _DoesHaveDamagedAnim = true;
	
	[SerializeField]
	protected bool _ShouldDestroyOnPlayerCollision = true;
	
	[SerializeField]
	protected MonoBehaviour _DamageListener;
	
	[SerializeField]
	private SkinnedMeshRenderer _SkinnedMeshRenderer;
	
	[SerializeField]
	private bool _ShouldDestroyProjectileOnImpact;
	
	private bool _WasKilledByPlayer;
	
	[SerializeField]
	private Vector3 _CarcassOffset = new Vector3(0,0,0);

	// Time between reaching no health and actually dying (for animation purposes)
	[SerializeField]
	private float _DelayBetweenNoHealthAndDeath;

	private float _TimeToKnockBack = 1.0f;
	
	private float _KnockbackArcHeight = 2.0f;
	
	private Material _OriginalMaterial;

	/// <summary>
	/// Entry i is shown after i + 1 health points are lost. With _MaxHealth 3, Health 2 picks entry
	/// 0 and Health 1 picks entry 1; at full health the index is -1, so the original material is
	/// used.
	/// </summary>
	[SerializeField]
	private List< Material > _DamageStateMaterials;

	[SerializeField]
	private List< ElementType > _VulnerableToElementTypes;

	[SerializeField]
	protected int _Damage = 1;
	
	[SerializeField]
	protected GameObject _CarcassPrefab;
	
	[SerializeField]
	private Material _FrozenMaterial;
	
	[SerializeField]
	private Material _DamageFlashMaterial;
	
	[SerializeField]
	private float _DamageFlashTime = 0.3f;
	
	/// <summary>
	/// Seconds of freeze left; Update counts it down, and IsFrozen is true while it is above zero.
	/// </summary>
	private float _FrozenForDuration;
	
	[SerializeField]
	private AudioSource _HitNotKilledAudioSource;
	
	private bool _IsAlive = true;

	#endregion

	#region PROPERTIES
	
	public int Health { get; protected set; }
	
	public int Damage { get { return _Damage; } }
	
	public bool IsFrozen { get { return _FrozenForDuration > 0; } }
	
	public bool IsAlive { get { return _IsAlive; } }
	
	public MonoBehaviour DamageListener
	{
		set
		{
			_DamageListener = value;
		}
	}
	
	public string UniqueName
	{
		get
		{
			return _UniqueName;
		}
	}
	
	public ITargetKilledListener MonsterKilledListener { get; set; }
	
	public int CoinValue { get { return _CoinValue; } }
	
	#endregion

	#region FUNCTIONS

	public virtual void Start()
	{
		// We can actually cache this in Start because we don't get edited at runtime
		if( _SkinnedMeshRenderer != null )
		{
			_OriginalMaterial = _SkinnedMeshRenderer.sharedMaterial;
		}
		else if ( renderer != null )
		{
			_OriginalMaterial = renderer.sharedMaterial;
		}
	}
	
	private float ZToKnockTo;
	private float StartZ;
	/// <summary>
	/// Time.time when the current knockback began; zero means no knockback is running, which is
	/// what Update checks.
	/// </summary>
	private float _TimeOfKnockBack;
	
	/// <summary>
	/// lerp runs from 0 to 1 over _TimeToKnockBack. Z moves linearly toward the target while Y
	/// follows half a sine wave, so with the default arc height of 2 the object is about 2 units up
	/// at lerp 0.5 and near 0 at both ends. Y is set absolutely, not added to the starting height,
	/// and the move only happens through a CharacterController.
	/// </summary>
	private void UpdateKnockBack()
	{
		float lerp = ( Time.time - _TimeOfKnockBack ) / _TimeToKnockBack;
		float newZ = Mathf.Lerp( StartZ, ZToKnockTo, lerp );
		float newY = Mathf.Sin( lerp * 3.14f ) * _KnockbackArcHeight;
		Vector3 newPosition = new Vector3( transform.position.x, newY, newZ );
		CharacterController controller = GetComponent< CharacterController >();
		if( controller )
		{
			controller.Move( newPosition - transform.position );
		}
		if( lerp >= 1 )
		{
			_TimeOfKnockBack = 0;
		}
	}
	
	private void Update()
	{
		if( _FrozenForDuration > 0 )
		{
			_FrozenForDuration -= Time.deltaTime;
			if( _FrozenForDuration < 0 )
			{
				Unfreeze();
			}
		}
		if( _TimeOfKnockBack > 0 )
		{
			UpdateKnockBack();
		}
	}
	
	public virtual bool IsComboTarget()
	{
		return false;
	}

	public void AddToCoinValue( int inCoinValueToAdd )
	{
		_CoinValue += inCoinValueToAdd;
	}
	
	/// <summary>
	/// This replaces any freeze time left rather than adding to it. Setting the duration before
	/// UpdateMaterial makes IsFrozen true there, so the frozen material is chosen; HandleFrozen
	/// goes to any component on this object that defines it.
	/// </summary>
	public void Freeze( float inForDuration )
	{
		_FrozenForDuration = inForDuration;
		UpdateMaterial();
		this.SendMessage( "HandleFrozen", null, SendMessageOptions.DontRequireReceiver );
	}
	
	private void Unfreeze()
	{
		UpdateMaterial();
		this.SendMessage( "HandleUnfrozen", null, SendMessageOptions.DontRequireReceiver );
	}
	
	public virtual bool TryToGetCleavedBy( ref CleaveCapabilities ioCleaveCapabilities )
	{
		return false;
	}
	
	/// <summary>
	/// Runs even when the target was already dead. A dead target that accepts the cleave leaves the
	/// axe alone. Otherwise AxeDies always pools the axe, AxeLivesIfTargetDies pools it only if
	/// this hit left the target alive, and any other fate leaves the axe untouched.
	/// </summary>
	private void AssignAxeFate( Axe inAxe )
	{
		if( Health <= 0 && TryToGetCleavedBy( ref inAxe.CleaveCapabilities ) )
		{
			return;
		}
		switch( _AxeFate )
		{
		case EAxeFate.AxeDies:
			PoolingManager.Instance.ReturnObjectToPool( inAxe.gameObject );
			break;
		case EAxeFate.AxeLivesIfTargetDies:
			if( Health > 0 )
			{
				PoolingManager.Instance.ReturnObjectToPool( inAxe.gameObject );
			}
			break;
		}
	}
	
	private MonoBehaviour _MovementBehaviorToReEnable;
	
	private void ReEnableMovementBehavior()
	{
		if( _MovementBehaviorToReEnable )
		{
			_MovementBehaviorToReEnable.enabled = true;
		}
	}
	
	/// <summary>
	/// Example: at z 10, inMeters 3 gives a target z of 7, reached after _TimeToKnockBack. Only the
	/// first enabled behaviour among MovesTowardsVictim, RunStraight and ZigZag, in that order, is
	/// switched off and later re-enabled by a delayed call; with none enabled, the object is still
	/// knocked back.
	/// </summary>
	public virtual void KnockBack( float inMeters )
	{
		_TimeOfKnockBack = Time.time;
		ZToKnockTo = transform.position.z - inMeters;
		StartZ = transform.position.z;
		
		// A behaviour already switched off by a running knockback stays stored; only its timer restarts.
		if( IsInvoking( "ReEnableMovementBehavior" ) )
		{
			CancelInvoke( "ReEnableMovementBehavior" );
			Invoke( "ReEnableMovementBehavior", _TimeToKnockBack );
			return;
		}
		
		// Disable movement behaviors
		_MovementBehaviorToReEnable = GetComponent< MovesTowardsVictim >();
		if( _MovementBehaviorToReEnable && _MovementBehaviorToReEnable.enabled ) {
			_MovementBehaviorToReEnable.enabled = false;
			Invoke( "ReEnableMovementBehavior", _TimeToKnockBack );
			return;
		}
		else
		{
			_MovementBehaviorToReEnable = GetComponent< RunStraight >();
			if( _MovementBehaviorToReEnable && _MovementBehaviorToReEnable.enabled ) {
				_MovementBehaviorToReEnable.enabled = false;
				Invoke( "ReEnableMovementBehavior", _TimeToKnockBack );
				return;
			}
			else
			{
				_MovementBehaviorToReEnable = GetComponent< ZigZag >();
				if( _MovementBehaviorToReEnable && _MovementBehaviorToReEnable.enabled ) {
					_MovementBehaviorToReEnable.enabled = false;
					Invoke( "ReEnableMovementBehavior", _TimeToKnockBack );
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing once Health is zero, which also covers targets made invulnerable. A lethal hit
	/// clamps Health to 0, pays gold, score and dice tokens only when a player is given, and calls
	/// Die even without a player. Score goes to the combo when one is passed, and otherwise
	/// straight to the player.
	/// </summary>
	public virtual void TakeDamage( int inDamage, Player inFromPlayer, Combo inCombo )
	{
		if( Health > 0 )
		{
			Health -= inDamage;
			if( Health <= 0 )
			{
				Health = 0;
				if( inFromPlayer != null )
				{
					if( _CoinValue > 0 )
					{
						inFromPlayer.ReceiveCurrency( CurrencyType.Gold, _CoinValue, true );
					}
					if( _ScoreValue > 0 )
					{
						if( inCombo != null )
						{
							_PlaceInAxeCombo = inCombo.Count;
							inCombo.ReceiveScore( _ScoreValue );
						}
						else
						{
							inFromPlayer.ReceiveScoreOutsideOfCombo( _ScoreValue, true );
						}
					}
					if( _DiceTokenValue > 0 )
					{
						inFromPlayer.ReceiveDiceTokens( _DiceTokenValue, true );
					}
				}
				Die( inFromPlayer );
			}
			else
			{
				PlayDamageMaterial();
				if( _DamageListener != null )
				{
					( ( IDamageListener )( object )_DamageListener ).HandleDamaged();
				}
				PlayDamageParticle();
				if( _HitNotKilledAudioSource )
				{
					_HitNotKilledAudioSource.Play();
				}
			}
		}
	}
	
	[SerializeField]
	private List< OffsetGameObject > _DamageStateParticlePrefabs;
	
	/// <summary>
	/// The flash material shows for _DamageFlashTime, then the delayed UpdateMaterial restores the
	/// frozen or damage-state material; without a flash material, the damage state is shown at
	/// once.
	/// </summary>
	private void PlayDamageMaterial()
	{
		if( _DamageFlashMaterial )
		{
			SetMaterial( _DamageFlashMaterial );
			Invoke( "UpdateMaterial", _DamageFlashTime );
		}
		else
		{
			UpdateMaterial();
		}
	}
	
	private void PlayDamageParticle()
	{
		// Example: _MaxHealth 4 and Health 2 give index 1, the particle for two lost points. The
		// clone is parented to the target so it moves with it.
		int damageParticleIndex = _MaxHealth - Health - 1;
		if( damageParticleIndex >= 0 && damageParticleIndex < _DamageStateParticlePrefabs.Count )
		{
			OffsetGameObject damageParticleData = _DamageStateParticlePrefabs[ damageParticleIndex ];
			if( damageParticleData._GameObject != null )
			{
				GameObject particleClone = ( GameObject )Instantiate( damageParticleData._GameObject, transform.position + transform.rotation * damageParticleData._Offset, transform.rotation );
				particleClone.transform.parent = transform;
			}
		}
	}
	
	/// <summary>
	/// Keeps the prefab's tilt around X and Z but takes the target's yaw. Pitch example: the first
	/// place in a combo plays at 1.0 and the fifth at 1 + 4 / 16 = 1.25; a place of 0 means no
	/// combo and keeps the default pitch.
	/// </summary>
	public void SpawnCarcass()
	{
		if( _CarcassPrefab != null )
		{
			Vector3 newRot = _CarcassPrefab.transform.rotation.eulerAngles;
			newRot.y = transform.rotation.eulerAngles.y;
			Vector3 spawnPosition = transform.position + _CarcassOffset;
			GameObject spawnedCarcass = PoolingManager.Instance.SpawnTemporaryObject( _CarcassPrefab, spawnPosition, Quaternion.Euler( newRot ), 10f ) as GameObject;
			if( _PlaceInAxeCombo > 0 )
			{
				AudioSource audio = spawnedCarcass.audio;
				if( audio != null )
				{
					audio.pitch = 1 + ( _PlaceInAxeCombo - 1 ) / 16f;
				}
			}
		}
	}
	
	// These functions are meant to be overridden in subclasses
	
	public virtual bool IsMonster()
	{
		return false;
	}
	
	public void BecomeInvulnerable()
	{
		Health = 0;
	}
	
	[SerializeField]
	private EAxeFate _AxeFate;
	
	[SerializeField]
	private bool _ShouldDieOnCollisionWithAnything;
	
	[SerializeField]
	private bool _ShouldHurtBushes;
	
	[SerializeField]
	private bool _ShouldHurtSlimes;
	
	/// <summary>
	/// Axe hits are ignored until Time.time passes this value; OnDisable resets it to 0 for the
	/// next use from the pool.
	/// </summary>
	[HideInInspector]
	public float FirstTimeAxeable;

	/// <summary>
	/// The target joins the axe's combo before TakeDamage, so the combo count read there is taken
	/// after this target was added.
	/// </summary>
	public virtual void HandleHitByAxe( Axe inAxe )
	{
		if( Time.time > FirstTimeAxeable )
		{
			if( Health > 0 ) {
				if( IsComboTarget() )
				{
					inAxe.Combo.AddTarget( this );
				}
				int damage = inAxe.GetDamage( this, _VulnerableToElementTypes );
				TakeDamage( damage, inAxe.Player, inAxe.Combo );
			}
			AssignAxeFate( inAxe );
		}
	}
	
	private void SetMaterial( Material inMaterial )
	{
		if( _SkinnedMeshRenderer != null )
		{
			_SkinnedMeshRenderer.sharedMaterial = inMaterial;
		}
		else
		{
			renderer.sharedMaterial = inMaterial;
		}
	}
	
	/// <summary>
	/// The frozen material wins over damage states when one exists; an out-of-range or null
	/// damage-state entry falls back to the material cached in Start.
	/// </summary>
	public void UpdateMaterial()
	{
		Material materialToUse = _OriginalMaterial;
		if( IsFrozen && _FrozenMaterial != null )
		{
			materialToUse = _FrozenMaterial;
		}
		else
		{
			int damageMaterialIndex = _MaxHealth - Health - 1;
			if( damageMaterialIndex >= 0 && damageMaterialIndex < _DamageStateMaterials.Count )
			{
				materialToUse = _DamageStateMaterials[ damageMaterialIndex ];
				if( materialToUse == null ) 
				{
					materialToUse = _OriginalMaterial;
				}
			}
		}
		SetMaterial( materialToUse );
	}
	
	[SerializeField]
	protected int _GoldToStealOnPlayerHit;
	
	[SerializeField]
	private MonoBehaviour _BehaviorToDisableOnPlayerHit;
	
	[SerializeField]
	private MonoBehaviour _BehaviorToEnableOnPlayerHit;

	/// <summary>
	/// Always calls HandleGoldStolen and deals _Damage when it is positive, but the target's own
	/// coin value is paid only through a kill in TakeDamage. When the collision combo is active, it
	/// gets this target and is passed to that kill, so the kill's score lands in the combo.
	/// </summary>
	public virtual void HandleHitByPlayer( Player inPlayer )
	{
		if( _BehaviorToDisableOnPlayerHit )
		{
			_BehaviorToDisableOnPlayerHit.enabled = false;
		}
		if( _BehaviorToEnableOnPlayerHit )
		{
			_BehaviorToEnableOnPlayerHit.enabled = true;
		}
		inPlayer.HandleGoldStolen( _GoldToStealOnPlayerHit );
		// When this hit kills, TakeDamage pays score and dice tokens.
		bool isPaidByKill = _ShouldDestroyOnPlayerCollision && Health > 0;
		Combo collisionCombo = null;
		if( inPlayer.IsLocalCollisionComboActive )
		{
			collisionCombo = inPlayer.LocalCollisionCombo;
			collisionCombo.AddTarget( this );
			_PlaceInAxeCombo = collisionCombo.Count;
			if( !isPaidByKill )
			{
				collisionCombo.ReceiveScore( _ScoreValue );
			}
		}
		else if( !isPaidByKill )
		{
			inPlayer.ReceiveScoreOutsideOfCombo( _ScoreValue, true );
		}
		if( _DiceTokenValue > 0 && !isPaidByKill )
		{
			inPlayer.ReceiveDiceTokens( _DiceTokenValue, true );
		}
		if( _Damage > 0 )
		{
			inPlayer.TakeDamage( _Damage, this );
			if( inPlayer.IsDead )
			{
				MissionEventHandler.Instance.HandleKilledByTarget( this );
			}
		}
		if( _ShouldDestroyOnPlayerCollision )
		{
			// 9001 takes the lethal branch of TakeDamage for any target with less health than
			// that; it does nothing if Health is already zero.
			TakeDamage( 9001, inPlayer, collisionCombo );
		}
	}
	
	public virtual void HandleHitByMount( RunningMount inMount )
	{
		TakeDamage( 100, inMount.Player, null );
	}
	
	[SerializeField]
	private List< MonoBehaviour > _BehaviorsToDisableOnDeath;
	
	[SerializeField]
	private int _CoinValue;
	
	[SerializeField]
	private int _ScoreValue;
	
	[SerializeField]
	private int _DiceTokenValue;

	/// <summary>
	/// Restores a pooled object for reuse. The collider is re-enabled only when a death delay is
	/// set, because only the delayed path of Die disables it.
	/// </summary>
	public virtual void OnEnable()
	{
		_IsAlive = true;
		_WasKilledByPlayer = false;
		this.Health = _MaxHealth;
		if( _DelayBetweenNoHealthAndDeath != 0 && collider != null )
		{
			collider.enabled = true;
		}
		if( _HitNotKilledAudioSource )
		{
			_HitNotKilledAudioSource.enabled = true;
		}
		for( int i = 0, count = _BehaviorsToDisableOnDeath.Count; i < count; i++ )
		{
			_BehaviorsToDisableOnDeath[ i ].enabled = true;
		}
	}
	
	public virtual void OnDisable()
	{
		FirstTimeAxeable = 0;
	}
	
	/// <summary>
	/// The listener is told before _IsAlive changes. With no delay, FinishDying runs at once and
	/// pools the object before the behaviours below are disabled. With a delay, the collider goes
	/// off so no further hits land, and FinishDying is invoked later.
	/// </summary>
	protected void Die( Player inPlayer )
	{
		if( _IsAlive )
		{
			if( MonsterKilledListener != null )
			{
				MonsterKilledListener.HandleTargetKilled( this );
			}
			_IsAlive = false;
			_WasKilledByPlayer = inPlayer != null;
			if( _Magnet != null )
			{
				_Magnet.RemoveAttractedObject( this, _IndexInMagnetArray );
				_Magnet = null;
			}
			if( _DelayBetweenNoHealthAndDeath == 0 )
			{
				FinishDying();
			}
			else
			{
				collider.enabled = false;
				if( _DamageListener != null )
				{
		            ( ( IDamageListener )( object )_DamageListener ).HandleKilled();
				}
				Invoke( "FinishDying", _DelayBetweenNoHealthAndDeath );
			}
			for( int i = 0, count = _BehaviorsToDisableOnDeath.Count; i < count; i++ )
			{
				_BehaviorsToDisableOnDeath[ i ].enabled = false;
			}
		}
	}
	
	protected void FinishDying()
	{
		this.SendMessage( "HandleDying", _WasKilledByPlayer, SendMessageOptions.DontRequireReceiver );
		SpawnCarcass();
		PoolingManager.Instance.ReturnObjectToPool( gameObject );
	}
	
	public void OnControllerColliderHit( ControllerColliderHit inHit )
	{
		if( _ShouldDieOnCollisionWithAnything )
		{
			// The object is pooled without dying, but bushes are still hurt.
			PoolingManager.Instance.ReturnObjectToPool( gameObject );
		}
		
		GameObject otherGO = inHit.gameObject;
		PlayerOrAxeTarget otherPAT = otherGO.GetComponent< PlayerOrAxeTarget >();
		
		if( _ShouldHurtBushes && otherPAT is Bush )
		{
			otherPAT.TakeDamage( _Damage, null, null );
		}

		Projectile projectileScript = gameObject.GetComponent<Projectile>();
		// A projectile hitting such a target kills itself with no player, so no rewards are given. One that
		// was just pooled above does not die again.
		if( !_ShouldDieOnCollisionWithAnything && projectileScript != null && otherPAT != null && otherPAT._ShouldDestroyProjectileOnImpact )
		{
			TakeDamage( 99999, null, null );
		}
	}
	
	/// <summary>
	/// Only monsters whose type is Slime are hurt, and with no player, so no rewards are paid;
	/// IsMonster is checked before the cast to Monster.
	/// </summary>
	public virtual void OnTriggerEnter( Collider inHit )
	{
		if( _ShouldHurtSlimes )
		{
			GameObject otherGO = inHit.gameObject;
			PlayerOrAxeTarget otherPAT = otherGO.GetComponent< PlayerOrAxeTarget >();
			
			if( otherPAT != null && otherPAT.IsMonster() && ( ( Monster )otherPAT ).MonsterType == MonsterType.Slime )
			{
				otherPAT.TakeDamage( _Damage, null, null );
			}
		}
	}
	
	public void SetMagneter( Magnet inMagnet, int inAtIndex )
	{
		_Magnet = inMagnet;
		_IndexInMagnetArray = inAtIndex;
	}
	
	private Magnet _Magnet;
	
	private int _IndexInMagnetArray;
	
	private int _PlaceInAxeCombo;
	
	public bool HasMagneter { get { return _Magnet != null; } }
	
	#endregion
}
