/*
 * Drives a damsel target whose speech bubble follows a timed state machine. Update alternates
 * Silent and CryingForHelp until ExpressWarning switches it to WantsToWarn. From there it passes
 * through SilentBeforeWarning into Warning, which holds. ExpressGratitude jumps to Gratitude,
 * which Update never leaves. Any target touching the damsel is destroyed, and the damsel is hurt
 * by those that carry damage. Her death costs the player health.
 */
using UnityEngine;

public enum DamselStatus
{
	/// <summary>
	/// Invalid is -1; the remaining values run 0 through 5.
	/// </summary>
	Invalid = -1,
	Silent,
	CryingForHelp,
	WantsToWarn,
	SilentBeforeWarning,
	Warning,
	Gratitude,
}

[AddComponentMenu("Behavior/Damsel")] 
public class Damsel : PlayerOrAxeTarget, IDamageListener
{
	[SerializeField]
	private	Theme			_Theme;
	[SerializeField]
	private GameObject 		_SpeechBubble;
	[SerializeField]
	private Texture			_HelpBubble;
	[SerializeField]
	private Texture			_WarnBubble;
	[SerializeField]
	private Texture			_ThankBubble;
	[SerializeField]
	private Animation		_Animation;
	[SerializeField]
	private float			_DurationBetweenCries = 0.5f;
	[SerializeField]
	private float			_DurationOfHelpCry = 1.0f;
	[SerializeField]
	private float			_DelayBeforeExpressingWarning = 1.0f;
	// NOTE - used to go negative gold, but eliminated because new players
	// are trying to save up.
	[SerializeField]
	private int 			_HealthPenaltyOnDeath = 1;
	
	public Theme Theme { get { return _Theme; } }
	
	/// <summary>
	/// In seconds since level load; it starts at 0, so the first Update after load begins crying.
	/// </summary>
	private float			_TimeOfNextCryChange;
	private	DamselStatus	_DamselStatus;

	
	public override void Start()
	{
		base.Start();
		_DamselStatus = DamselStatus.Silent;
	}
	
	void Update()
	{
		float timeSinceLevelLoad = Time.timeSinceLevelLoad;
		
		if( timeSinceLevelLoad > _TimeOfNextCryChange )
		{
			// Warning and Gratitude have no case, so once reached they stay.
			switch( _DamselStatus )
			{
			case DamselStatus.Silent:
				_TimeOfNextCryChange = timeSinceLevelLoad + _DurationOfHelpCry;
				_DamselStatus = DamselStatus.CryingForHelp;
				// The help texture is set only on entering CryingForHelp; returning to Silent
				// leaves it showing.
				_SpeechBubble.renderer.material.mainTexture = _HelpBubble;
				break;

			case DamselStatus.CryingForHelp:
				_TimeOfNextCryChange = timeSinceLevelLoad + _DurationBetweenCries;
				_DamselStatus = DamselStatus.Silent;
				break;
		
			case DamselStatus.WantsToWarn:
				// If the timer has already passed, this runs on the next frame, and the warning is
				// then delayed from that moment.
				_TimeOfNextCryChange = timeSinceLevelLoad + _DelayBeforeExpressingWarning;
				_DamselStatus = DamselStatus.SilentBeforeWarning;
				break;

			case DamselStatus.SilentBeforeWarning:
				// A time so far off that Warning is never left by Update.
				_TimeOfNextCryChange = 1e+16f;
				_DamselStatus = DamselStatus.Warning;
				break;
			}
		}
	}

	public void HandleDying(bool inWasKilledByPlayer)
	{
		// With the default penalty of 1, the player loses one health, with the damsel passed as
		// the source.
		if(_HealthPenaltyOnDeath > 0)
		{
			MaxAxeGame.Instance.Player.TakeDamage(_HealthPenaltyOnDeath, this);
		}
	}

	public void ExpressGratitude()
	{
		_DamselStatus = DamselStatus.Gratitude;
		_Animation.CrossFade( "Kiss" );
		_SpeechBubble.renderer.material.mainTexture = _ThankBubble;
		
		BecomeInvulnerable();
	}
	
	public void ExpressWarning()
	{
		_DamselStatus = DamselStatus.WantsToWarn;
		_SpeechBubble.renderer.material.mainTexture = _WarnBubble;
	}

	public override void OnTriggerEnter(Collider inOtherCollider)
	{
		PlayerOrAxeTarget target = (inOtherCollider).gameObject.GetComponent<PlayerOrAxeTarget>();
		if(target != null)
		{
			// Player is hitting damsel
			target.TakeDamage(9999, null, null);

			// Now see if we ran into a monster - not a coin/bush/crate, etc
			if(target.Damage > 0)
			{
				TakeDamage(target.Damage, null, null);
			}
		}
	}

	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		// Damage that carries a Player is ignored entirely; only playerless damage can kill her.
		if(inFromPlayer == null)
		{
			base.TakeDamage(inDamage, inFromPlayer, inCombo); 
			if(Health<=0)
			{
				// Hides the bubble once health reaches zero.
				_SpeechBubble.SetActive(false);
			}
		}
	}

	// Not used
	public override void HandleHitByPlayer(Player inPlayer) { }
	
	public void HandleDamaged()
	{ 
	}
	
	public void HandleKilled()
	{
		// Only the killed callback animates; HandleDamaged does nothing.
		_Animation.CrossFade( "Death" );
	}
}
