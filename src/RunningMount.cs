/*
 * Drives a rideable mount through a small state machine. It first runs along its starting forward
 * direction until the player is close enough, then hands control to the player's StartMounting.
 * While Mounted it advances a path base each frame and adds a sideways and vertical offset from
 * tilt and jump input, split into fixed-size substeps. Tar, solid obstacles, power-up timers and a
 * draining life timer all feed that loop. Tumbling, the end-of-life skid and bucking ultimately
 * lead to Die. StartRunningToPlayer must run before the running, mounted or tumbling updates,
 * because it captures the frame vectors, rotation and shadow scale they read.
 */
using UnityEngine;
using System.Collections;

public class RunningMount : MonoBehaviour 
{
	/// <summary>
	/// Update has no case for WaitingToBeMounted, and the WaitingForPlayer and Dying updates are
	/// empty, so nothing moves the mount in those states.
	/// </summary>
	enum RunningMountState
	{
		WaitingForPlayer,
		RunningToPlayer,
		WaitingToBeMounted,
		Mounted,
		Dying,
		Tumbling
	}

	[SerializeField]	private Animation _Animation;
	[SerializeField]	private Transform _MountPoint;

	/// <summary>
	/// Sideways distance reached at full tilt; _DesiredX stays within plus or minus this value.
	/// </summary>
	[SerializeField]	private float _DodgeOffset = 4.0f;

	/// <summary>
	/// Target sideways offset set from tilt input, which the horizontal substep steers toward.
	/// </summary>
	private float _DesiredX = 0.0f;
	
	/// <summary>
	/// StartRunningToPlayer sets the approach speed to the player's WalkSpeed times this value.
	/// </summary>
	[SerializeField]	private float _InitialRunningSpeedMultiplier = 4.0f;
	/// <summary>
	/// Compared against the player's distance ahead of the path base, measured along
	/// OriginalForward.
	/// </summary>
	[SerializeField]	private float _DistanceFromPlayerToStartMounting = 2.5f;

	[SerializeField]	private float _RunningSpeedAcceleration = 0.5f;
	[SerializeField]	private float _RunningSpeedMax = 10.0f;

	/// <summary>
	/// Forward speed in units per second, shared by the approach, mounted, tumbling and skid code
	/// paths.
	/// </summary>
	private float _RunningSpeed = 1.0f;

	[SerializeField]	private float _MaxHorizontalSpeed = 24.0f;
	[SerializeField]	private float _HorizontalAcceleration = 24.0f;

	/// <summary>
	/// Degrees of yaw at full horizontal speed, and of pitch at takeoff vertical speed.
	/// </summary>
	[SerializeField]	private float _MaxYawOffset = 10.0f;
	[SerializeField]	private float _MaxPitchOffset = 20.0f;
	[SerializeField]	private float _PitchCorrectionSpeedAfterJump = 40.0f;

	[SerializeField]	private Transform _ShadowTransform;
	[SerializeField]	private float _JumpImpactShakeDuration = 0.3f;
	[SerializeField]	private float _JumpImpactShakeMagnitude = 0.2f;

	private bool _StartedBucking;

	[SerializeField]	private float _HorizontalVelocityMatchThreshold = 0.2f;
	[SerializeField]	private float _MaxTiltAngle = 15.0f;

	[SerializeField]	private float _MaxJumpHeight = 4.0f;
	[SerializeField]	private float _Gravity = -9.0f;
	[SerializeField]	private float _BlendDurationFromJumpToRun = 0.3f;
	[SerializeField]	private float _HeightToStartRunningAfterJump = 0.5f;

	/// <summary>
	/// Upper bound on each physics substep; the frame time is divided into equal steps no longer
	/// than this.
	/// </summary>
	[SerializeField]	private float _DesiredTimeStepDuration = 0.01f;

	[SerializeField]	private float _StartLifeSeconds = 30.0f;
	[SerializeField]	private float _MaxLifeSeconds = 60.0f;

	[SerializeField]	private float _TarRunningSpeed = 2.0f;
	[SerializeField]	private float _TarDeceleration = 3.0f;
	
	[SerializeField]	private AudioClip _MammothRunMusic;
	[SerializeField]	private RunningMountTrailParticles _IceTrailParticles;
	[SerializeField]	private RunningMountTrailParticles _TarTrailParticles;
	[SerializeField]	private RunningMountTrailParticles _ShoeTrailParticles;
	[SerializeField]	private RunningMountTrailParticles _BrakingTrailParticles;
	[SerializeField]	private GameObject _MammothMagnetPrefab;

	[SerializeField]	private GameObject _MammothBoot_FL;
	[SerializeField]	private GameObject _MammothBoot_FR;
	[SerializeField]	private GameObject _MammothBoot_RL;
	[SerializeField]	private GameObject _MammothBoot_RR;

	[SerializeField]	private UIPlaySound _MammothTarRunSound;
	[SerializeField]	private UIPlaySound _MammothSkidSound;
	[SerializeField]	private UIPlaySound _MammothTrumpetSound;
	[SerializeField]	private UIPlaySound _MammothWhistleTrumpetSound;
	
	private bool _TrumpetPlayed = false;
	private bool _SkidPlayed = false;

	/// <summary>
	/// Copied into Health in Start.
	/// </summary>
	public int MaxHealth = 6;

	[SerializeField]	private float _InstructionDuration = 5.0f;
	[SerializeField]	private float _WrapUpDisplayDuration = 3.0f;

	[SerializeField]	private GameObject _ImpactWallEffect;

	[Header("Tumble")]
	[SerializeField]	private float _TumbleDuration = 2.0f;
	[SerializeField]	private float _TumbleInstantVelocityFraction = 0.5f;
	[SerializeField]	private float _TumbleDeceleration = 0.5f;
	[SerializeField]	private float _TumbleImpactShakeDuration = 0.5f;
	[SerializeField]	private float _TumbleImpactShakeMagnitude = 0.3f;
	[SerializeField]	private float _TumbleReturnToRunDuration = 0.3f;

	/// <summary>
	/// Radius of the sphere in which trees and cliffs are returned to the pool when the mount hits
	/// a solid obstacle.
	/// </summary>
	[SerializeField]	private float _TumbleNukeObstacleRadius = 5.0f;

	[Header("Dismount")]
	[SerializeField]	private GameObject _DismountBounceEffectPrefab;
	[SerializeField]	private GameObject _DismountLandEffectPrefab;

	public float DismountDuration = 2.0f;
	[SerializeField]	private float _DismountInvulnerabilityDuration = 4.0f;

	public Transform MountPoint { get { return _MountPoint; } }
	public Player Player { get { return _Player; } }

	public GameObject DismountBounceEffectPrefab { get { return _DismountBounceEffectPrefab; } }
	public GameObject DismountLandEffectPrefab { get { return _DismountLandEffectPrefab; } }
	public float DismountInvulnerabilityDuration { get { return _DismountInvulnerabilityDuration; } }

	public AudioClip DismountAudioClip;

	/// <summary>
	/// Height above zero counts as airborne; landing sets this back to true.
	/// </summary>
	bool _IsOnGround = true;

	RunningMountState _State;

	Player _Player;

	/// <summary>
	/// Moves only along OriginalForward; the rendered position is this plus the rotated offset.
	/// </summary>
	Vector3 _PathBase = Vector3.zero;

	/// <summary>
	/// Offset in the mount's starting local frame: x is sideways dodge, y is jump height, z stays
	/// zero.
	/// </summary>
	Vector3 _OffsetFromBase = Vector3.zero;
	
	float _HorizontalVelocity;
	float _VerticalVelocity;
	
	Vector3 _OriginalEulerAngles;
	Quaternion _OriginalRotation;
	Vector3 _OriginalShadowScale;

	/// <summary>
	/// Launch speed that peaks exactly at _MaxJumpHeight: sqrt(-2 * -9 * 4) = sqrt(72), about 8.49
	/// with the defaults.
	/// </summary>
	float _JumpImpulse;

	float _CurrentPitchOffset;

	MountHUD _MountHUD;

	float _LifeSeconds;

	float _TumbleEndTime;

	/// <summary>
	/// Number of tar triggers currently overlapped, so overlapping pits keep tar active until the
	/// last one is exited.
	/// </summary>
	int _TouchingTarPitCount;
	bool _IsCurrentlyAffectedByTar;
	bool _IsImmuneToTar;

	/// <summary>
	/// Reciprocals of the total timer lengths, used to turn the remaining time into a 0 to 1 HUD
	/// meter.
	/// </summary>
	float _BootTimeRemaining;
	float _InvTotalBootTime;

	float _MagnetTimeRemaining;
	float _InvTotalMagnetTime;

	RunningMountTrailParticles _CurrentTrailParticles;

	/// <summary>
	/// Distance at the last mission report; reports go out in chunks of more than 5 units.
	/// </summary>
	float _DistanceTravelled;
	float _LastEventCheckDistanceTravelled;

	public int Health { get; private set; }
	public Vector3 PathBase {get {return _PathBase;}}
	public Vector3 OriginalEulerAngles { get {return _OriginalEulerAngles;}}
	public Vector3 OriginalForward { get; private set;}
	public Vector3 OriginalRight { get; private set;}
	
	public float RunningSpeed { get{return _RunningSpeed;} }

	MammothTutorialTrigger _TutorialTrigger;

	// Use this for initialization
	void Start () 
	{
		_MammothWhistleTrumpetSound.Play();
		
		Health = MaxHealth;
		_LifeSeconds = _StartLifeSeconds;
		
		// A positive cheat value replaces the configured starting life.
		if ( CheatManager.Instance.MammothStartLifeSeconds > 0.0f )
		{
			_LifeSeconds = CheatManager.Instance.MammothStartLifeSeconds;
		}

		// Resets power-ups to off. SetImmuneToTar also re-evaluates tar status and the trail
		// before the ice trail is chosen.
		TurnOffMagnets();
		UnEquipBoots();
		SetImmuneToTar( false );
		SwitchToTrailParticles( _IceTrailParticles );
	}
	
	// Update is called once per frame
	void Update () 
	{
		// State updates run only while the game HUD exists. The tutorial jump check below runs
		// regardless.
		if( NGUIGameHUD.Instance )
		{
			switch( _State )
			{
			case RunningMountState.WaitingForPlayer:	UpdateWaitingForPlayer();		break;
			case RunningMountState.RunningToPlayer:		UpdateRunningTowardsPlayer();	break;
			case RunningMountState.Mounted:				UpdateMounted();				break;
			case RunningMountState.Dying:				UpdateDying();					break;
			case RunningMountState.Tumbling:			UpdateTumbling();				break;
			}
		}
		
		// A click forces a jump only while a tutorial trigger is waiting for one.
		if( Input.GetMouseButtonDown(0) && _TutorialTrigger != null && _TutorialTrigger.IsWaitingForJump )
		{
			HandleJump();
		}
	}
	
	public void IncLifeSeconds( float inDelta )
	{
		// Clamped to the maximum; for example 58 + 5 gives 60.
		_LifeSeconds = Mathf.Min( _LifeSeconds + inDelta, _MaxLifeSeconds );
	}
	
	public void HandleTiltInput()
	{
		// Once life is nearly gone the tilt is ignored, so the last _DesiredX stays in place
		// through the skid.
		if( _LifeSeconds >= 0.1f )
		{
			HandleInputTiltAngle( TiltController.Instance.TiltAngle );
		}
	}
	
	public void HandleJump()
	{
		// A jump confirms the waiting tutorial step and drops the trigger, so WantsJump turns
		// false.
		if( _TutorialTrigger && _TutorialTrigger.IsWaitingForJump )
		{
			_TutorialTrigger.HandleTutorialConfirm(0, null);
			_TutorialTrigger = null;
		}
		
		// Jumps start only from the ground with life left; a mid-air request is ignored.
		if( _IsOnGround && _LifeSeconds >= 0.1f )
		{
			_JumpImpulse = Mathf.Sqrt( -2.0f * _Gravity * _MaxJumpHeight );
			_VerticalVelocity = _JumpImpulse;
			
			_Animation.CrossFade( "InAir", 0.1f);
			
			_IsOnGround = false;
			
			// _IsOnGround is already false here, so the trail stops while airborne.
			UpdateTrailParticles();
		}
	}
	
	void UpdateWaitingForPlayer()
	{
	}
	
	void UpdateDying()
	{
	}
	
	/// <summary>
	/// Moves the mount straight along its starting forward direction. It then projects the vector
	/// to the player onto that direction. Once the player is less than the mounting distance ahead,
	/// including when the player is behind, a living player starts mounting and a dead one causes
	/// this mount to be destroyed.
	/// </summary>
	void UpdateRunningTowardsPlayer()
	{
		_PathBase += OriginalForward * _RunningSpeed * Time.deltaTime;

		transform.position = _PathBase;

		Vector3 dirToPlayer = _Player.transform.position - _PathBase;

		float distanceAlongPath = Vector3.Dot( OriginalForward, dirToPlayer );

		if( distanceAlongPath < _DistanceFromPlayerToStartMounting )
		{
			if( !_Player.IsDead )
			{
				_Player.StartMounting( this );
			}
			else
			{
				Destroy( gameObject );
			}
		}
	}
	
	/// <summary>
	/// Semi-implicit Euler step: velocity is updated first, then height. Crossing
	/// _HeightToStartRunningAfterJump on the way down starts the run or tar blend before touchdown.
	/// Dropping below zero clamps to the ground. The first grounded step after a jump shakes the
	/// camera and restores the trail.
	/// </summary>
	void UpdateVerticalMountStep( float inTimeStep )
	{
		_VerticalVelocity += _Gravity * inTimeStep;
		
		float desiredYOffset = _OffsetFromBase.y + _VerticalVelocity * inTimeStep;
		
		if( _OffsetFromBase.y > _HeightToStartRunningAfterJump && desiredYOffset < _HeightToStartRunningAfterJump )
		{
			if( _IsCurrentlyAffectedByTar && !_IsImmuneToTar )
			{
				_Animation.CrossFade( "Walk_in_Tar", _BlendDurationFromJumpToRun);
			}
			else
			{
				_Animation.CrossFade( "Run", _BlendDurationFromJumpToRun);
			}
		}
		
		_OffsetFromBase.y = desiredYOffset;
		
		if( _OffsetFromBase.y < 0.0f )
		{
			_OffsetFromBase.y = 0.0f;
			_VerticalVelocity = 0.0f;
			
			if( !_IsOnGround )
			{
				_IsOnGround = true;

    			MaxAxeGame.Instance.CameraDolly.Shake( _JumpImpactShakeDuration, _JumpImpactShakeMagnitude );
				
				UpdateTrailParticles();
			}
		}
		else
		{
			_IsOnGround = false;
		}
	}
	
	/// <summary>
	/// Forward speed changes only on the ground, so a jump keeps its launch speed. Off tar, speed
	/// moves toward the maximum from either side, for example back up after a tumble. In tar it
	/// only falls toward the tar speed and never rises.
	/// </summary>
	void UpdateRunningForwardVelocity( float inTimeStep )
	{
		if( _IsOnGround )
		{
			if( !_IsCurrentlyAffectedByTar )
			{
				_Animation.CrossFade( "Run", 0.1f);

				if( _RunningSpeed < _RunningSpeedMax )
				{
					_RunningSpeed = Mathf.Min( _RunningSpeed + _RunningSpeedAcceleration * inTimeStep, _RunningSpeedMax );
				}
				else if( _RunningSpeed > _RunningSpeedMax )
				{
					_RunningSpeed = Mathf.Max( _RunningSpeed - _RunningSpeedAcceleration * inTimeStep, _RunningSpeedMax );
				}
			}
			else
			{
				if( _RunningSpeed > _TarRunningSpeed )
				{
					_RunningSpeed = Mathf.Max( _RunningSpeed - _TarDeceleration * inTimeStep, _TarRunningSpeed );
				}
			}
		}
	}
	
	/// <summary>
	/// Steers the sideways offset toward _DesiredX with a fixed acceleration. accelDist is the
	/// stopping distance v*v / (2a); for example v = 12 and a = 24 gives 3. Inside that distance,
	/// when moving toward the target, it brakes. Otherwise it accelerates toward the target.
	/// </summary>
	void UpdateHorizontalMountStep( float inTimeStep )
	{
		UpdateRunningForwardVelocity( inTimeStep );
		RunForward( inTimeStep );

		float instantAccel = _HorizontalAcceleration * inTimeStep;
		float accelDist = (_HorizontalVelocity * _HorizontalVelocity)  / (_HorizontalAcceleration * 2.0f);

		float offsetToX = _DesiredX - _OffsetFromBase.x;

		float distToDesiredX = Mathf.Abs( offsetToX );

		float instantVelocityChange = Mathf.Abs(instantAccel);

		// Snaps onto the target when not moving away from it, when the remaining gap is smaller
		// than this step could cover, and when the per-step velocity change is under the match
		// threshold.
		if( offsetToX * _HorizontalVelocity >= 0.0f && instantVelocityChange * inTimeStep > distToDesiredX && instantVelocityChange < _HorizontalVelocityMatchThreshold )
		{
			_OffsetFromBase.x = _DesiredX;
			_HorizontalVelocity = 0.0f;
		}
		else if( offsetToX < 0.0f )
		{
			if( distToDesiredX < accelDist && _HorizontalVelocity < 0.0f )
			{
				_HorizontalVelocity = Mathf.Min( 0.0f, _HorizontalVelocity + instantAccel );
			}
			else
			{
				// newChange is the velocity that would land exactly on the target this step,
				// limited to the maximum speed. Taking the Max of it and the accelerated velocity
				// keeps the step from overshooting.
				float newChange = Mathf.Max( offsetToX / inTimeStep, -_MaxHorizontalSpeed );
				
				_HorizontalVelocity = Mathf.Max( newChange, _HorizontalVelocity - instantAccel );
			}
			
			_OffsetFromBase.x += _HorizontalVelocity * inTimeStep;
		}
		else if( offsetToX > 0.0f )
		{
			if( distToDesiredX < accelDist && _HorizontalVelocity > 0.0f )
			{
				_HorizontalVelocity = Mathf.Max( 0.0f, _HorizontalVelocity - instantAccel );
			}
			else
			{
				// Mirror of the negative case: Min keeps the positive velocity from carrying past
				// the target.
				float newChange = Mathf.Min( offsetToX / inTimeStep, _MaxHorizontalSpeed );
				
				_HorizontalVelocity = Mathf.Min( newChange, _HorizontalVelocity + instantAccel );
			}
			
			_OffsetFromBase.x += _HorizontalVelocity * inTimeStep;
		}
	}
	
	/// <summary>
	/// Adds this step's travel to the running total. Each time it exceeds the last report by more
	/// than 5, it sends the rounded difference to missions and the permanent record. For example, a
	/// report at 10 and a current total of 15.2 sends 5.
	/// </summary>
	void RunForward( float inTimeStep )
	{
		float distTraveledThisFrame = _RunningSpeed * inTimeStep;
		_DistanceTravelled += distTraveledThisFrame;

		if( _DistanceTravelled > (_LastEventCheckDistanceTravelled + 5.0f) )
		{
			int numFives = Mathf.RoundToInt( _DistanceTravelled - _LastEventCheckDistanceTravelled );

			// convert from meters to whole number mission values
			MissionEventHandler.Instance.HandleDistanceUpdate( numFives, MiniGameType.RunningMount );
			_Player.PermaRecord.IncrementValue( TypeHasher.GetHash( MiscType.Distance, MiniGameType.RunningMount ), numFives );

			_LastEventCheckDistanceTravelled = _DistanceTravelled;
		}
		
		// Advanced after the report, so the path base and the distance total use the same step
		// length.
		_PathBase += OriginalForward * distTraveledThisFrame;
	}
	
	void UpdateMounted()
	{
		// For example, a 0.033 s frame with 0.01 s steps gives ceil(3.3) = 4 substeps of 0.00825 s
		// each.
		float normalTimeStep = Time.deltaTime;
		
		float numTimeStepsThisFrame = Mathf.Ceil( normalTimeStep / _DesiredTimeStepDuration );
		
		float desiredTimeStep = normalTimeStep / numTimeStepsThisFrame;
		
		for( int i = ( int )numTimeStepsThisFrame; --i >= 0; )
		{
			// Horizontal runs before vertical in each substep, so forward speed uses the ground
			// state from the previous substep.
			UpdateHorizontalMountStep( desiredTimeStep );
			UpdateVerticalMountStep( desiredTimeStep );
		}
		
		// Pose, shadow, life and power-ups are updated once per frame, after all substeps.
		UpdateMountedPositionAfterPhysicsSim();
		UpdateShadowPosition();
		UpdateLife();
		UpdatePowerUps();
	}
	
	void UpdateLife()
	{
		float normalTimeStep = Time.deltaTime;
		
		float numTimeStepsThisFrame = Mathf.Ceil( normalTimeStep / _DesiredTimeStepDuration );
		
		float desiredTimeStep = normalTimeStep / numTimeStepsThisFrame;
		
		if( !CheatManager.Instance.IsMammothInfinite )
		{
			// Life drains by the whole frame time, not per substep.
			_LifeSeconds -= Time.deltaTime;
		}
			
		if( _MountHUD != null )
		{
			_MountHUD.LifeSeconds = _LifeSeconds;
		}
		
		// Once life is out, this runs every frame. Braking uses the substep length computed above
		// as its time step.
		if( _LifeSeconds <= 0.0f )
		{
			SlideToDismount( desiredTimeStep );
		}
	}
	
	void UpdateMountedPositionAfterPhysicsSim()
	{
		// Yaw scales with sideways speed; for example 12 of 24 gives 5 degrees with a 10 degree
		// maximum.
		float targetYawOffset = _HorizontalVelocity * _MaxYawOffset / _MaxHorizontalSpeed;
		
		if( _IsOnGround )
		{
			if( _CurrentPitchOffset > 0.0f )
			{
				// On the ground, positive pitch winds back toward level at the correction speed
				// per second.
				_CurrentPitchOffset -= Mathf.Max( _PitchCorrectionSpeedAfterJump * Time.deltaTime );
			}
		}
		else
		{
			// In the air, pitch runs from -MaxPitchOffset at takeoff to +MaxPitchOffset when
			// falling at takeoff speed.
			_CurrentPitchOffset = -_VerticalVelocity * _MaxPitchOffset / _JumpImpulse;
		}
		
		// Rotating the offset by the starting rotation keeps dodge and jump relative to the path's
		// original orientation.
		transform.position = _PathBase + _OriginalRotation * _OffsetFromBase;
		
		Vector3 newRotVec = _OriginalEulerAngles;
		
		newRotVec.y += targetYawOffset;
		newRotVec.x += _CurrentPitchOffset;
		
		transform.eulerAngles = newRotVec;
	}
	
	void UpdateShadowPosition()
	{
		Vector3 shadowOffset = _OffsetFromBase;
		
		// Shrinks the shadow with height: 1 on the ground and 0.2 at the maximum jump height.
		// Height 2 of 4 gives 0.6. Lerp clamps the fraction.
		float scaleAmt = Mathf.Lerp( 1.0f, 0.2f, shadowOffset.y / _MaxJumpHeight );
		
		_ShadowTransform.localScale = scaleAmt * _OriginalShadowScale;
		
		// The shadow follows the sideways offset but stays at ground level.
		shadowOffset.y = 0.0f;
		
		_ShadowTransform.position = _PathBase + _OriginalRotation * shadowOffset;
		
		_ShadowTransform.eulerAngles = _OriginalEulerAngles;
	}
	
	public void OnTriggerEnter( Collider inOtherCollider )
	{
		// A tutorial trigger is remembered. A player or axe target takes priority and returns
		// before any obstacle handling.
		MammothTutorialTrigger tutorialTrigger = inOtherCollider.gameObject.GetComponent<MammothTutorialTrigger>();
		
		if( tutorialTrigger )
		{
			_TutorialTrigger = tutorialTrigger;
		}
		
		PlayerOrAxeTarget playerOrStatic = inOtherCollider.gameObject.GetComponent<PlayerOrAxeTarget>();
		
		if( playerOrStatic != null )
		{
			playerOrStatic.HandleHitByMount( this );
			return;
		}

		RunningMountObstacle obstacle = inOtherCollider.gameObject.GetComponent<RunningMountObstacle>();

		if( obstacle != null )
		{
			HandleHitObstacle( obstacle );
			return;
		}
	}
	
	public void OnTriggerExit(Collider inOtherCollider)
	{
		RunningMountObstacle obstacle = inOtherCollider.gameObject.GetComponent<RunningMountObstacle>();

		// Only tar exits matter. They are skipped under the invulnerability cheat, matching the
		// skipped increments in HandleHitObstacle, so the pit count stays balanced.
		if( obstacle != null && !CheatManager.Instance.IsMammothInvulnerable && obstacle.ObstacleType == RunningMountObstacleType.Tar )
		{
			HandleUnhitTar( obstacle );
		}
	}
	
	public void StartRunningToPlayer( Player inPlayer )
	{
		// Captures the starting position, direction vectors, rotation and shadow scale that every
		// later update reads.
		UIAudioManager.Instance.FadeOutMusic( 0.5f );

		_PathBase = transform.position;
		
		_OffsetFromBase = Vector3.zero;
		
		_State = RunningMountState.RunningToPlayer;

		_RunningSpeed = inPlayer.WalkSpeed * _InitialRunningSpeedMultiplier;

		_Player = inPlayer;
		
		OriginalForward = transform.forward;
		OriginalRight = transform.right;
		
		_OriginalRotation = transform.rotation;
		
		_OriginalEulerAngles = _OriginalRotation.eulerAngles;
		
		_OriginalShadowScale = _ShadowTransform.localScale; 
		
		// Computed here as well, so pitch has a divisor before the first jump.
		_JumpImpulse = Mathf.Sqrt( -2.0f * _Gravity * _MaxJumpHeight );
		
		_Animation.Play( "Run" );
	}
	
	public void HandleMounted()
	{
		_State = RunningMountState.Mounted;
		
		SetMountHUD(NGUIGameHUD.Instance.MountHUD);

		// First-time riders get a popup. The tilt icon stays up until HandleTutorialConfirm hides
		// it; otherwise a timed message is shown.
		if( !PersistentPlayerData.Instance.HasSeenMammothTutorial )
		{
			PopupParams popupParams = TutorialTextManager.Instance.GetPopupParams( "MammothStart" );

			SharedUI.Instance.ShowNGUIPopupDialog( popupParams, HandleTutorialConfirm );

			NGUIGameHUD.Instance.ShowTiltDeviceIcon(10000.0f);
		}
		else
		{
			NGUIGameHUD.Instance.NonModalMessage.ShowMessage( LM.Localize( "MammothInstructions" ), _InstructionDuration );
			NGUIGameHUD.Instance.ShowTiltDeviceIcon(_InstructionDuration);
		}
		
		UIAudioManager.Instance.PlayMusic( _MammothRunMusic, PersistentPlayerData.Instance.MusicLevel, 0.0f );
	}

	public void HandleTutorialConfirm( int inChoiceIndex, NGUIPopupMenu inPopup )
	{
		// Unpauses only if the clock is paused, then hides the tilt icon and the popup.
		if( GameClock.Instance.IsPaused )
		{
			GameClock.Instance.IsPaused = false;
		}

		if( NGUIGameHUD.Instance )
		{
			NGUIGameHUD.Instance.HideTiltDeviceIcon();
		}

		inPopup.Hide();
	}

	public void HandleInputTiltAngle( float inTheta )
	{
		float minThetaDead = 0.0f;
		float maxThetaRad = _MaxTiltAngle * Mathf.Deg2Rad;
		
		// With the dead zone at zero, every angle passes this check.
		if( ( inTheta >= minThetaDead || inTheta <= -minThetaDead) )
		{
			inTheta -= minThetaDead * Mathf.Sign( inTheta );
		
			// Tilt in radians is normalized against the maximum and the sign is flipped. With a 15
			// degree maximum (0.2618 rad), 0.1309 rad gives t = 0.5 and _DesiredX = -2.
			float t = Mathf.Clamp( inTheta / ( maxThetaRad - minThetaDead ), -1.0f, 1.0f );
		
			_DesiredX = -_DodgeOffset * t;
		}
	}
	
	public void HandleHitObstacle(RunningMountObstacle inObstacle)
	{
		// Under the invulnerability cheat, obstacles have no effect. Types other than tar, cliff
		// and tree are ignored.
		if( !CheatManager.Instance.IsMammothInvulnerable )
		{
			switch( inObstacle.ObstacleType )
			{
				case RunningMountObstacleType.Tar:	HandleHitTar( inObstacle );		break;

				case RunningMountObstacleType.Cliff:
				case RunningMountObstacleType.Tree: HandleHitSolid( inObstacle );	break;
			}
		}
	}

	void UpdateTarStatus()
	{
		// Tar applies only while touching at least one pit without boots. The animation and sound
		// fire only when this state changes.
		bool shouldThisBeEnabled = ( _TouchingTarPitCount > 0 && !_IsImmuneToTar );

		if( shouldThisBeEnabled && !_IsCurrentlyAffectedByTar )
		{
			_IsCurrentlyAffectedByTar = true;
			_Animation.CrossFade( "Walk_in_Tar", 0.4f );
			
			_MammothTarRunSound.Play();
		}
		else if( !shouldThisBeEnabled && _IsCurrentlyAffectedByTar )
		{
			_Animation.CrossFade( "Run", 0.4f );
			_IsCurrentlyAffectedByTar = false;
		}
	}

	void HandleHitTar( RunningMountObstacle inSolidObstacle )
	{
		_TouchingTarPitCount++;
		
		UpdateTarStatus();
		
		UpdateTrailParticles();
	}
	
	void HandleUnhitTar( RunningMountObstacle inSolidObstacle )
	{
		_TouchingTarPitCount--;
		
		UpdateTarStatus();
		
		UpdateTrailParticles();
	}
	
	void HandleHitSolid( RunningMountObstacle inSolidObstacle )
	{
		// One effect spawns at the mount's position, the other at ground height below it.
		Vector3 normalHeight = transform.position;

		PoolingManager.Instance.SpawnTemporaryObject( _ImpactWallEffect, normalHeight, Quaternion.identity, 3f );

		normalHeight.y = 0.0f;

		PoolingManager.Instance.SpawnTemporaryObject( inSolidObstacle.ImpactEffect, normalHeight, Quaternion.identity, 3f );
		
		NukeAllObjectsInRange();
		
		// A hit while already tumbling spawns effects and clears nearby obstacles but does not
		// restart the tumble timer.
		if( _State != RunningMountState.Tumbling )
		{
			StartTumbling();
		}
	}

	void NukeAllObjectsInRange()
	{
		// Only cliffs and trees inside the radius are returned to the pool; tar pits stay.
		Collider[] allCollidersInRange = Physics.OverlapSphere( transform.position, _TumbleNukeObstacleRadius );

		for( int i = allCollidersInRange.Length; --i >= 0; )
		{
			Collider col = allCollidersInRange[i];
			
			RunningMountObstacle nearbyObstacle = col.GetComponent<RunningMountObstacle>();
			
			if( nearbyObstacle != null )
			{
				switch( nearbyObstacle.ObstacleType )
				{
					case RunningMountObstacleType.Cliff:
					case RunningMountObstacleType.Tree:
					{
						PoolingManager.Instance.ReturnObjectToPool( nearbyObstacle.BaseGameObject );
					}
					break;
				}
			}
		}
	}
	
	void StartTumbling()
	{
		_Animation.Play( "Damage" );
		MaxAxeGame.Instance.CameraDolly.Shake( _TumbleImpactShakeDuration, _TumbleImpactShakeMagnitude );
		// Speed is cut at once; for example 10 * 0.5 = 5. It then decays linearly in
		// UpdateTumbling.
		_RunningSpeed = _RunningSpeed * _TumbleInstantVelocityFraction;
		
		// Tumble end time is measured on the level-load clock.
		_TumbleEndTime = Time.timeSinceLevelLoad + _TumbleDuration;
		
		_State = RunningMountState.Tumbling;
		
		UpdateTrailParticles();
	}
	
	/// <summary>
	/// No sideways or vertical simulation runs while tumbling; the offset keeps its last values.
	/// Life and power-up timers keep draining.
	/// </summary>
	void UpdateTumbling()
	{
		_RunningSpeed = Mathf.Max( _RunningSpeed - Time.deltaTime * _TumbleDeceleration, 0.0f );

		RunForward( Time.deltaTime );
		
		transform.position = _PathBase;
		
		if( Time.timeSinceLevelLoad >= _TumbleEndTime )
		{
			EndTumbling();
		}
		
		// Overwrites the position set above, adding the held offset to the new path base.
		UpdateMountedPositionAfterPhysicsSim();
		UpdateShadowPosition();
		
		UpdateLife();
		UpdatePowerUps();
	}
	
	void EndTumbling()
	{
		// Returning to Mounted lets the forward update accelerate speed back toward the maximum.
		_Animation.CrossFade( "Run", _TumbleReturnToRunDuration );
		
		_State = RunningMountState.Mounted;

		UpdateTrailParticles();
	}

	void UpdateTrailParticles()
	{
		// Priority order: no trail while tumbling or airborne, then boots, then tar, then ice.
		if( _State == RunningMountState.Tumbling || !_IsOnGround )
		{
			StopCurrentTrailParticles();
		}
		else if( _IsImmuneToTar )
		{
			SwitchToTrailParticles( _ShoeTrailParticles );
		}
		else if( _IsCurrentlyAffectedByTar )
		{
			SwitchToTrailParticles( _TarTrailParticles );
		}
		else
		{
			SwitchToTrailParticles( _IceTrailParticles );
		}
	}

	void StopCurrentTrailParticles()
	{
		if( _CurrentTrailParticles != null )
		{
			_CurrentTrailParticles.StopSpawning();
		}

		_CurrentTrailParticles = null;
	}

	void SwitchToTrailParticles( RunningMountTrailParticles inRunningMountTrailParticles )
	{
		// A repeat request for the same trail does nothing, so an active effect is not restarted.
		if( _CurrentTrailParticles != inRunningMountTrailParticles )
		{
			StopCurrentTrailParticles();

			_CurrentTrailParticles = inRunningMountTrailParticles;
			_CurrentTrailParticles.StartSpawning();
		}
	}
	
	/// <summary>
	/// Runs every frame once life is out. It clears the power-up timers and skids down at the tar
	/// deceleration rate. The skid sound and trumpet play once each. The trail stops at 5.5 speed
	/// and the bucking coroutine starts once speed reaches zero.
	/// </summary>
	void SlideToDismount( float inTimeStep )
	{
		_Animation.CrossFade( "HardStop", 0.01f );

		_BootTimeRemaining = 0.0f;
		_MagnetTimeRemaining = 0.0f;
		
		StopCurrentTrailParticles();

		if( _RunningSpeed > 0.0f )
		{
			if( !_SkidPlayed )
			{
				_SkidPlayed = true;
				_MammothSkidSound.Play();
			}
			
			// Speed can go below zero here; the checks below treat anything at or under zero as
			// stopped.
			_RunningSpeed -= _TarDeceleration * inTimeStep;
			
			_BrakingTrailParticles.StartSpawning();
			_CurrentTrailParticles = _BrakingTrailParticles;
		}
		
		const float desiredBuckingStartSpeed = 5.5f;
		
		if( _RunningSpeed <= desiredBuckingStartSpeed )
		{
			StopCurrentTrailParticles();
			
			if( !_TrumpetPlayed )
			{
				_TrumpetPlayed = true;
				_MammothTrumpetSound.Play();
			}
		}
		
		if( _RunningSpeed <= 0.0f )
		{
			StopCurrentTrailParticles();

			StartCoroutine( WaitForBucking( 1.3f ) );
		}
	}
	
	/// <summary>
	/// Plays the bucking animation for the given time before dismounting.
	/// </summary>
	IEnumerator WaitForBucking( float waitTime )
	{
		_Animation.CrossFade( "Bucking", 0.05f );
		yield return new WaitForSeconds( waitTime );

		Die();
	}

	public void Die()
	{
		// The flag makes every call after the first do nothing.
		if( !_StartedBucking )
		{
			_StartedBucking = true;
			
			DismountPlayer();
		
			NGUIGameHUD.Instance.NonModalMessage.ShowMessage( string.Format( LM.Localize( "MammothWrapup" ), _DistanceTravelled ), _WrapUpDisplayDuration );
			
			// Distance is sent in whole units of 5, truncated; for example 123.7 sends 24.
			Analytics.Instance.SendEvent( "Running Mount Game Over", 
				"DistanceOver5", "Level", PersistentPlayerData.Instance.PlayerLevelNum, (int)( _DistanceTravelled / 5.0f ));
			
			( ( MammothStreamingContext )( ProceduralStreamingManager.Instance.ProcStreamCtx ) ).HasMammothDied = true;
				
			_State = RunningMountState.Dying;

			// The object is destroyed after 3 seconds, leaving time for the wrap-up message.
			Destroy( gameObject, 3.0f );
			_MountHUD.Deactivate();
		}
	}

	public void DismountPlayer()
	{
		_Player.Dismount();
		// Adds this ride's distance to the player's running mammoth total.
		_Player.MammothDistance += _DistanceTravelled;
	}

	public float GetLifeSecondsLeft()
	{
		return _LifeSeconds;
	}

	public bool WantsJump
	{
		get{ return _TutorialTrigger && _TutorialTrigger.IsWaitingForJump; }
	}

	void UpdatePowerUps()
	{
		// Each timer counts down by frame time and feeds the HUD as a 0 to 1 fraction. At or below
		// zero, the meter is zeroed and the power-up is removed.
		if( _MagnetTimeRemaining > 0.0f )
		{
			_MagnetTimeRemaining -= Time.deltaTime;
			
			if( _MagnetTimeRemaining <= 0.0f )
			{
				_MountHUD.MagnetValue = 0.0f;
				TurnOffMagnets();
			}
			else
			{
				_MountHUD.MagnetValue = _MagnetTimeRemaining * _InvTotalMagnetTime;
			}
		}
		
		if( _BootTimeRemaining > 0.0f )
		{
			_BootTimeRemaining -= Time.deltaTime;
			
			if( _BootTimeRemaining <= 0.0f )
			{
				_MountHUD.BootValue = 0.0f;
				UnEquipBoots();
			}
			else
			{
				_MountHUD.BootValue = _BootTimeRemaining * _InvTotalBootTime;
			}
		}
	}
	
	public void TurnOnMagnets( float inMagnetTime )
	{
		// New time adds to any remaining time, and the reciprocal is taken from the new total. For
		// example, 3 remaining plus 10 gives 13, so the meter restarts full.
		_MagnetTimeRemaining += inMagnetTime;
		
		_MammothMagnetPrefab.SetActive( true );
		
		_InvTotalMagnetTime = 1.0f / _MagnetTimeRemaining;
		
		_MountHUD.RestartMagnetMeter();
	}
	
	public void TurnOffMagnets()
	{
		_MagnetTimeRemaining = 0.0f;
		_MammothMagnetPrefab.SetActive( false );
	}
	
	public void EquipBoots( float inBootTime )
	{
		// Same stacking as magnets: remaining time plus new time sets the full-meter reference.
		_BootTimeRemaining += inBootTime;
		
		SetImmuneToTar( true );
		
		_InvTotalBootTime = 1.0f / _BootTimeRemaining;
		
		_MountHUD.RestartBootMeter();
	}
	
	public void UnEquipBoots()
	{
		_BootTimeRemaining = 0.0f;

		SetImmuneToTar( false );
	}

	void SetImmuneToTar( bool inIsImmune )
	{
		// Shows or hides all four boots, then re-evaluates tar slowdown and the trail for the new
		// immunity.
		_IsImmuneToTar = inIsImmune;
		
		_MammothBoot_FL.SetActive( inIsImmune );
		_MammothBoot_FR.SetActive( inIsImmune );
		_MammothBoot_RL.SetActive( inIsImmune );
		_MammothBoot_RR.SetActive( inIsImmune );
		
		UpdateTarStatus();
		UpdateTrailParticles();
	}
	
	public void SetMountHUD(MountHUD inMountHUD)
	{
		_MountHUD = inMountHUD;
		if(_MountHUD != null)
		{
			// The HUD is activated with the configured starting life, not the current life.
			_MountHUD.ActivateForMount( this, _StartLifeSeconds );
		}
	}
}
