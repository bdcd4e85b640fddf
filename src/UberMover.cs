/*
 * Moves an enemy through a CharacterController once the player comes within its vision radius,
 * then takes the player as victim unless one is already set. Each frame runs one of three modes.
 * The chase mode first works through queued waypoints, then heads for a predicted victim position.
 * The straight mode runs forward until it is far enough behind the player, then switches to
 * chasing. The flee mode backs away in a fixed random direction. Chase and flee steer through
 * MoveTowards, which caps speed, acceleration and turning and holds the height recorded on enable.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Behavior/Uber Mover")]
public class UberMover : MonoBehaviour, IDamageListener {
	#region editor attributes
	[SerializeField] private string _WalkAnimationName = string.Empty;
	[SerializeField] private string _HurtAnimationName = string.Empty;

	[SerializeField] private float _MoveTowardVictimMaxSpeed= 3f;
	[SerializeField] private float _MoveTowardVictimMaxAcceleration= 6f;

	[SerializeField] private float _MoveStraightSpeed = 5f;
	[SerializeField] private float _MoveStraightDistancePastPlayerToFollow = 5f;

	[SerializeField] private float _VisionRadius = 3f;
	[SerializeField] UberMoveType _UberMoveType;
	[SerializeField] private float _MaxOrientationDegreesPerSecond = 90f;
	[SerializeField] private float _CheatOrientationTowardsPlayerRatio = 0.8f;
	[SerializeField] private float _MaxSpeedFromPlayerAfterHookingMultiplier = 1.4f;

	[SerializeField] private Animation _InternalAnimation;

	/// <summary>
	/// World positions visited in order before chasing the victim; AddWayPoint appends to it.
	/// </summary>
	[SerializeField] private Queue<Vector3> _WaypointsPreMovement = new Queue<Vector3>();
	#endregion

	public float MoveTowardVictimMaxSpeed {
		get { return _MoveTowardVictimMaxSpeed; }
	}

	public float MoveTowardVictimMaxAcceleration { 
		get { return _MoveTowardVictimMaxAcceleration; }
	}

	public float VisionRadius {
		get { return _VisionRadius; }
	}

	#region properties
	public GameObject Victim {
		get { return _Victim; }
	}

	/// <summary>
	/// Caches the victim's Transform and Player so per-frame movement avoids component lookups.
	/// </summary>
	public void SetVictim(GameObject inVictim) {
		_Victim = inVictim;
		if (_Victim != null) {
			_VictimTransform = inVictim.GetComponent<Transform>();
			_VictimPlayer = inVictim.GetComponent<Player>();
		} else {
			_VictimTransform = null;
		}
	}

	[SerializeField] GameObject _Victim;
	PlayerOrAxeTarget _MeAsTarget;
	Player _VictimPlayer;

	Transform _VictimTransform;
	float _InitialHeight;

	bool _HasSeenPlayer;

	private Vector3 _Velocity;

	private bool _HasWaypoint;
	private Vector3 _CurrentWaypoint;

	private Vector3 _FleeDirection;

	private CharacterController _CharacterController;
	private Transform _Transform;
	#endregion

	/// <summary>
	/// A zero value or Default leaves the serialized setting alone. The multipliers are always
	/// applied in place and compound: speed 3 with SpeedMultiplier 1.5 becomes 4.5, and a second
	/// call makes it 6.75.
	/// </summary>
	public void UpdateFromVariationSpawner(VariationSpawner inSpawner) {
		if (inSpawner.Victim != null) {
			SetVictim(inSpawner.Victim);
		}

		if (inSpawner.VisionRadius > 0) {
			_VisionRadius = inSpawner.VisionRadius;
		}

		if (inSpawner.UberMoveType != UberMoveType.Default) {
			_UberMoveType = inSpawner.UberMoveType;
		}

		if (inSpawner.MaxSpeedFromPlayerAfterHookingMultiplier > 0) {
			_MaxSpeedFromPlayerAfterHookingMultiplier = inSpawner.MaxSpeedFromPlayerAfterHookingMultiplier;
		}

		this._MoveTowardVictimMaxSpeed *= inSpawner.SpeedMultiplier;
		this._MoveTowardVictimMaxAcceleration *= inSpawner.AcceleratioMultiplier;
		this._MaxOrientationDegreesPerSecond *= inSpawner.MaxOrientationDegreesPerSecondMultiplier;
	}

	/// <summary>
	/// Components are looked up only on the first enable. Each enable then resets sighting and
	/// victim, so a victim set before enabling is dropped. The cast throws if the collider is not a
	/// CharacterController.
	/// </summary>
	void OnEnable() {
		if (_MeAsTarget == null) {
			_MeAsTarget = GetComponent<PlayerOrAxeTarget>();
			_CharacterController = (CharacterController)collider;
			_Transform = transform;
		}

		_HasSeenPlayer = false;
		_InitialHeight = _Transform.localPosition.y;
		_FleeDirection = Vector3.zero;
		_Victim = null;
		_VictimPlayer = null;
		_VictimTransform = null;
	}

	#region public methods
	/// <summary>
	/// Sets the direction of travel via the muzzle velocity.
	/// </summary>
	/// <param name="inMuzzleVelocity">In muzzle velocity.</param>
	public void InitializeProjectile(Vector3 inMuzzleVelocity, GameObject inVictim) {
		// This starting velocity is then bent toward the target by the acceleration cap in
		// MoveTowards; the straight mode ignores it.
		_Velocity = inMuzzleVelocity;
		SetVictim(inVictim);
	}

	public void AddWayPoint(Vector3 inWaypoint) {
		_WaypointsPreMovement.Enqueue(inWaypoint);
	}
	#endregion

	void Update () {
		// A zero deltaTime, as when paused, would divide by zero where MoveTowards turns distance
		// into speed.
		if (Time.deltaTime <= 0) {
			return;
		}
		if (_MeAsTarget.IsFrozen) return;
		if (MaxAxeGame.Instance.Player == null) return;

		// Player might not be in vicinity and not be detected yet.
		if (!_HasSeenPlayer) {
			// Squared distances skip a square root: with radius 3 the player is seen inside 9
			// squared units.
			float squaredDistanceToPlayer = (_Transform.position - MaxAxeGame.Instance.Player.transform.position).sqrMagnitude;
			if (squaredDistanceToPlayer < _VisionRadius * _VisionRadius) {
				SeePlayer();
			}
		}

		// I see you!
		if (_HasSeenPlayer) {
			if (_Victim == null) {
				SetVictim(MaxAxeGame.Instance.Player.gameObject);
			}
			switch (_UberMoveType) {
				case UberMoveType.MoveTowardsVictim:
				UpdateMoveTowardsVictim();
				break;
				case UberMoveType.MoveStraightThenTowardsVictim:
				UpdateMoveStraightThenTowardsVictim();
				break;
				case UberMoveType.MoveAwayFromVictim:
				UpdateMoveAwayFromVictim();
				break;
			}
		}	
	}

	private void UpdateMoveStraightThenTowardsVictim() {
		// Moves along its own facing at a fixed speed, bypassing _Velocity and the acceleration
		// cap.
		Vector3 delta = _Transform.forward * (_MoveStraightSpeed * Time.deltaTime);
		_CharacterController.Move(delta);

		Vector3 selfPos = _Transform.position;
		Vector3 victimPos = _VictimTransform.position;
		Vector3 selfToVictimPosDelta = victimPos - selfPos;

		// The dot product is how far the victim is ahead of this mover along the victim's facing.
		// With the player at z 0 facing +z and this mover at z -6, dot is 6, which reaches the
		// default 5 and starts the chase.
		float dot = Vector3.Dot(selfToVictimPosDelta, _VictimTransform.forward);
		// HACK this only works if the player is moving directly forward!
		if (dot >= _MoveStraightDistancePastPlayerToFollow) {
			_UberMoveType = UberMoveType.MoveTowardsVictim;

			// After switching, top chase speed follows the player's walk speed: walk 4 times 1.4
			// gives 5.6.
			if (_MaxSpeedFromPlayerAfterHookingMultiplier > 0) {
				_MoveTowardVictimMaxSpeed = MaxAxeGame.Instance.Player.WalkSpeed * _MaxSpeedFromPlayerAfterHookingMultiplier;
			}
		}
	}

	void UpdateMoveTowardsVictim() {
		// The frame that takes a waypoint off the queue does not move; movement starts on the next
		// frame.
		if (!_HasWaypoint && _WaypointsPreMovement.Count > 0) {
			_HasWaypoint = true;
			_CurrentWaypoint = _WaypointsPreMovement.Dequeue();
		} else if (_HasWaypoint) {
			MoveTowardsWaypoint();
		} else {
			MoveTowardsVictim();
		}
	}

	void UpdateMoveAwayFromVictim() {
		Vector3 selfPos = _Transform.position;
		if (_FleeDirection == Vector3.zero) {
			// Chosen once per enable because OnEnable zeroes it: mostly toward negative z, tilted
			// slightly left or right with equal odds.
			_FleeDirection = Random.value < 0.5 ? new Vector3(-0.5f, 0, -5) : new Vector3(0.5f, 0, -5);
		}
		// The target is always one flee vector ahead of the current position, so the mover never
		// arrives and keeps fleeing.
		MoveTowards(selfPos + _FleeDirection, _FleeDirection);
	}

	void MoveTowardsWaypoint() {
		Vector3 waypointPos = _CurrentWaypoint;
		Vector3 selfPos = _Transform.position;
		Vector3 pathDelta = waypointPos - selfPos;
		// Height is ignored, and arrival within 1 unit is judged on the distance measured before
		// this frame's move.
		pathDelta.y = 0f;

		MoveTowards(waypointPos, pathDelta);

		float mag = pathDelta.magnitude;
		if (mag < 1f) {
			// reached waypoint. go to next one.
			if (_WaypointsPreMovement.Count > 0) {
				_CurrentWaypoint = _WaypointsPreMovement.Dequeue();
			} else {
				_HasWaypoint = false;
			}
		}
	}

	void MoveTowardsVictim() {
		Vector3 victimPos = _VictimTransform.position;
		Vector3 victimVelocity = _VictimPlayer != null ? _VictimPlayer.Velocity : Vector3.zero;
		Vector3 selfPos = _Transform.position;
		Vector3 selfToVictimPosDelta = victimPos - selfPos;
		selfToVictimPosDelta.y = 0f;

		// Very naive estimation of where to go next.
		float bestGuessSecondsImAway = Mathf.Abs(selfToVictimPosDelta.x) / _MoveTowardVictimMaxSpeed;
		Vector3 estimatedTargetPos = victimPos + bestGuessSecondsImAway * victimVelocity;

		MoveTowards(estimatedTargetPos, selfToVictimPosDelta);
	}

	void MoveTowards(Vector3 inTargetPos, Vector3 inTargetDelta) {
		Vector3 selfPos = _Transform.position;
		Vector3 selfToTargetPosDelta = inTargetPos - selfPos;

		// Very naive estimation of where to go next.
		selfToTargetPosDelta.y = 0;
		// The speed that would arrive in one frame; taking the minimum with max speed stops
		// overshoot. For example, 0.05 units at dt 0.02 gives 2.5, below the default 3.
		float magnitude = selfToTargetPosDelta.magnitude / Time.deltaTime;
		Vector3 idealVelocity = selfToTargetPosDelta.normalized * Mathf.Min(_MoveTowardVictimMaxSpeed, magnitude);

		// move towards idealVelocity with a constant accel
		Vector3 deltaVel = idealVelocity - _Velocity;
		float deltaMag = deltaVel.magnitude;
		float maxDelta = _MoveTowardVictimMaxAcceleration * Time.deltaTime;
		// Velocity changes by at most acceleration times dt per frame, for example 6 × 0.02 =
		// 0.12.
		if (deltaMag > maxDelta) {
			_Velocity += deltaVel * (maxDelta / deltaMag);
		} else {
			_Velocity = idealVelocity;
		}

		_Velocity.y = 0f;

		_CharacterController.Move(_Velocity * Time.deltaTime);
		Vector3 localPos = _Transform.localPosition;
		// Restores the height recorded in OnEnable after Move, so collisions cannot leave the
		// mover above or below it.
		localPos.y = _InitialHeight;
		_Transform.localPosition = localPos;

		if (_MaxOrientationDegreesPerSecond > 0) {
			Vector3 currentPosition = _Transform.position;
			Vector3 deltaPosition = currentPosition - selfPos;
			// Skips turning when the mover barely moved, since LookRotation needs a non-zero
			// direction.
			if (deltaPosition.sqrMagnitude > 0.000001f) {
				Quaternion aRot = Quaternion.LookRotation(deltaPosition);
				Quaternion bRot = Quaternion.LookRotation(inTargetDelta);
				// Blends the actual heading with the target heading; at 0.8 it faces mostly the
				// target. The turn is capped per frame, for example 90 × 0.02 = 1.8 degrees.
				Quaternion lerped = Quaternion.Lerp(aRot, bRot, _CheatOrientationTowardsPlayerRatio);

				_Transform.rotation = _Transform.rotation.RotateTowardsSafe(lerped, _MaxOrientationDegreesPerSecond * Time.deltaTime);
			}
		}
	}

	void SeePlayer() {
		_HasSeenPlayer = true;
		if (_InternalAnimation != null) {
			_InternalAnimation.CrossFade(_WalkAnimationName);
		}
	}

	public void HandleDamaged() {
		if (!string.IsNullOrEmpty(_HurtAnimationName)) {
			// Needs _InternalAnimation to be assigned whenever a hurt clip name is set. The hurt
			// clip fades in over 0.05 s, and walking is queued to resume after it.
			_InternalAnimation.CrossFade(_HurtAnimationName, 0.05f);
			_InternalAnimation.CrossFadeQueued(_WalkAnimationName);
		}
	}

	public void HandleKilled() {
		;
	}
}
