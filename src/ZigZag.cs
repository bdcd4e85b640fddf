/*
 * Moves an enemy forward in zig-zags between two x limits, pausing for a random time at each turn.
 * Start picks the first heading from the side of _MiddleSplit it starts on. Update moves it,
 * switches to Hesitating at a limit and schedules the opposite turn by method name with Invoke.
 * Once the player is within the vision radius, it disables itself and enables another configured
 * behavior.
 */
using UnityEngine;

[AddComponentMenu("Behavior/Zig Zag")]
public class ZigZag : MonoBehaviour {
	#region editor attributes
	[SerializeField] private Animation _Animation;

	[SerializeField] private string _WalkAnimationName = string.Empty;
	[SerializeField] private string _HurtAnimationName = string.Empty;

	[SerializeField] private float _MinDegrees = 45f;
	[SerializeField] private float _MaxDegrees = 65f;
	[SerializeField] private float _VelocityMin = 3f;
	[SerializeField] private float _VelocityMax = 3f;

	[SerializeField] private float _HesitationMin = 0.8f;
	[SerializeField] private float _HesitationMax = 1f;

	[SerializeField] private float _RightSideBumper = -5.3f;
	[SerializeField] private float _LeftSideBumper = 4f;

	[SerializeField] private float _VisionRadius = 3f;
	#endregion

	[SerializeField] float _MiddleSplit;
	float _Velocity;

	[SerializeField]
	private MonoBehaviour _BehaviorToTransitionToEnableOnSight;

	State _State;

	void Start() {
		if (_Animation != null) {
			_Animation.CrossFade(_WalkAnimationName);
		}

		// GoRight yaws by a negative angle, so forward gains negative x and heads toward
		// _RightSideBumper at -5.3; GoLeft heads toward +4.
		if (transform.localPosition.x >= _MiddleSplit) {
			GoRight();
		} else {
			GoLeft();
		}
	}

	public void HandleDamaged() {
		if (!string.IsNullOrEmpty(_HurtAnimationName)) {
			_Animation.CrossFade(_HurtAnimationName, 0.05f);
			_Animation.CrossFadeQueued(_WalkAnimationName);
		}
	}

	void GoLeft() {
		_State = State.GoingLeft;
		// Random yaw between 45 and 65 degrees, plus a fresh random speed for each leg.
		float degrees = Random.Range(_MinDegrees, _MaxDegrees);
		transform.rotation = Quaternion.Euler(new Vector3(0f, degrees, 0f));

		_Velocity = Random.Range(_VelocityMin, _VelocityMax);
	}

	void GoRight() {
		_State = State.GoingRight;
		float degrees = Random.Range(_MinDegrees, _MaxDegrees);
		transform.rotation = Quaternion.Euler(new Vector3(0f, -degrees, 0f));

		_Velocity = Random.Range(_VelocityMin, _VelocityMax);
	}

	void TransitionToBehavior() {
		this.enabled = false;

		// If no behavior is assigned, this component just stops.
		if (_BehaviorToTransitionToEnableOnSight) {
			_BehaviorToTransitionToEnableOnSight.enabled = true;
		}
	}

	void Update () {
		if (_State != State.Hesitating) {
			// Translate works in local space, so it moves along the current diagonal facing.
			Vector3 delta = Vector3.forward * (_Velocity * Time.deltaTime);
			transform.Translate(delta);
		}

		if (_State == State.GoingLeft) {
			if (transform.position.x >= _LeftSideBumper) {
				_State = State.Hesitating;
				// Hesitating stops both movement and these checks, so only one turn is scheduled.
				// Invoke calls the method by its name as a string, so renaming GoRight or GoLeft
				// breaks it without a compile error.
				Invoke("GoRight", Random.Range(_HesitationMin, _HesitationMax));
			}
		}

		if (_State == State.GoingRight) {
			if (transform.position.x <= _RightSideBumper) {
				_State = State.Hesitating;
				Invoke("GoLeft", Random.Range(_HesitationMin, _HesitationMax));
			}
		}

		// Checked every frame, including while hesitating.
		if (Vector3.Distance(transform.position, MaxAxeGame.Instance.Player.transform.position) <= _VisionRadius) {
			TransitionToBehavior();
		}
	}

	enum State {
		GoingLeft,
		GoingRight,
		Hesitating,
	}
}
