/*
 * Steers a CharacterController through queued waypoints and then toward a victim, using a velocity
 * whose change per frame is limited by an acceleration. Update waits until the player is within
 * the vision radius and then picks a target. MoveTowards computes a capped target velocity, moves
 * the velocity toward it, moves and pins height, then turns toward a blend of travel and target
 * directions. InitializeProjectile can seed the velocity and victim. The damage callbacks only
 * change animations.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Behavior/Moves Towards Victim")]
public class MovesTowardsVictim : MonoBehaviour, IDamageListener
{
    /// <summary>
    /// Read-only views of the serialized settings for other components.
    /// </summary>
    public Animation Animation { get { return _Animation; } }
    public string WalkAnimationName { get { return _WalkAnimationName; } }
    public string HurtAnimationName { get { return _HurtAnimationName; } }
    public float MaxSpeed { get { return _MaxSpeed; } }
    public float MaxAcceleration { get { return _MaxAcceleration; } }
    public float VisionRadius { get { return _VisionRadius; } }
    public float MaxOrientationDegreesPerSecond { get { return _MaxOrientationDegreesPerSecond; } }
    public float CheatOrientationTowardsPlayerRatio { get { return _CheatOrientationTowardsPlayerRatio; } }
    public bool BaseMaxSpeedOnPlayer { get { return _BaseMaxSpeedOnPlayer; } }
    public GameObject Victim { get { return _Victim;  } }

    public void SetVictim(GameObject inVictim)
    {
        _Victim = inVictim;
    }

    public void UpdateFromVariationSpawner(VariationSpawner inSpawner)
    {
        if (inSpawner.Victim != null)
        {
            _Victim = inSpawner.Victim;
        }

        if(inSpawner.VisionRadius > 0.0f)
        {
            _VisionRadius = inSpawner.VisionRadius;
        }

        // Both multipliers apply on every call, so repeated calls compound; a multiplier of 0
        // leaves the enemy unable to move.
        _MaxSpeed *= inSpawner.SpeedMultiplier;
        _MaxAcceleration *= inSpawner.AcceleratioMultiplier;
    }

    [SerializeField]
    private Animation _Animation;
    [SerializeField]
    private string _WalkAnimationName = string.Empty;
    [SerializeField]
    private string _HurtAnimationName = string.Empty;
    [SerializeField]
    private float _MaxSpeed = 3.0f;
    [SerializeField]
    private float _MaxAcceleration = 6.0f;
    [SerializeField]
    private float _VisionRadius = 3.0f;
    [SerializeField]
    private float _MaxOrientationDegreesPerSecond = 90.0f;
    [SerializeField]
    private float _CheatOrientationTowardsPlayerRatio = .8f;
    [SerializeField]
    private bool _BaseMaxSpeedOnPlayer;

    private PlayerOrAxeTarget _MeAsTarget;
    [SerializeField]
    private GameObject _Victim;
    private Player _VictimPlayer;
    private float _InitialHeight;
    private bool _HasSeenPlayer;
    /// <summary>
    /// Horizontal velocity kept across frames so that acceleration stays bounded.
    /// </summary>
    private Vector3 _Velocity;
    [SerializeField]
    private Queue<Vector3> _WaypointsPreMovement = new Queue<Vector3>();
    private bool _HasWaypoint = false;
    private Vector3 _CurrentWaypoint;

    public void InitializeProjectile(Vector3 inMuzzleVelocity, GameObject inVictim)
    {
        _Velocity = inMuzzleVelocity;
        _Victim = inVictim;
        // inVictim must be non-null here, since GetComponent is called on it.
        _VictimPlayer = _Victim.GetComponent<Player>();
    }

    public void AddWayPoint(Vector3 inWaypoint)
    {
        _WaypointsPreMovement.Enqueue(inWaypoint);
    }

    void Start()
    {
        _MeAsTarget = GetComponent<PlayerOrAxeTarget>();
        _InitialHeight = transform.localPosition.y;
    }

    void Update()
    {
        // Skipping zero-time frames also keeps MoveTowards from dividing by zero.
        if (Time.deltaTime <= 0.0f)
        {
            return;
        }

        if (!_MeAsTarget.IsFrozen)
        {
            if (!_HasSeenPlayer)
            {
                var dist = (transform.position - (Vector3)MaxAxeGame.Instance.Player.transform.position).sqrMagnitude;
                if (dist < _VisionRadius * _VisionRadius)
                {
                    SeePlayer();
                }
            }

            if (_HasSeenPlayer)
            {
                // _VictimPlayer is only set here or in InitializeProjectile; otherwise the
                // victim's velocity counts as zero.
                if(_Victim == null)
                {
                    _Victim = MaxAxeGame.Instance.Player.gameObject;
                    _VictimPlayer = _Victim.GetComponent<Player>();
                }

                if (!_HasWaypoint && _WaypointsPreMovement.Count > 0)
                {
                    _HasWaypoint = true;
                    _CurrentWaypoint = _WaypointsPreMovement.Dequeue();
                }
                else if (_HasWaypoint)
                {
                    MoveTowardsWaypoint();
                }
                else
                {
                    MoveTowardsVictim();
                }
            }
        }
    }

    private void MoveTowardsWaypoint()
    {
        var targetPosition = _CurrentWaypoint;
        var myPosition = transform.position;
        var targetDelta = targetPosition - myPosition;
        targetDelta.y = 0.0f;

        MoveTowards(targetPosition, targetDelta);

        var dist = targetDelta.magnitude;
        // A waypoint counts as reached within 1 unit horizontally, measured before this frame's
        // move.
        if (dist < 1.0f)
        {
            if (_WaypointsPreMovement.Count > 0)
            {
                _CurrentWaypoint = _WaypointsPreMovement.Dequeue();
            }
            else
            {
                _HasWaypoint = false;
            }
        }
    }

    private void MoveTowardsVictim()
    {
        var victimPosition = _Victim.transform.position;
        var victimVelocity = _VictimPlayer != null ? _VictimPlayer.Velocity : Vector3.zero;
        var myPosition = transform.position;
        var targetDelta = victimPosition - myPosition;
        targetDelta.y = 0.0f;

        // Crossing time uses only the x distance. At 6 units and max speed 3 it is 2 s, so the aim
        // point is the victim plus 2 s of its velocity.
        var distToVictim = Mathf.Abs(targetDelta.x);
        var timeToCross = distToVictim / _MaxSpeed;
        var targetPosition = victimPosition + timeToCross * victimVelocity;
        // Steering goes to the led point, while the delta to the victim's current position is used
        // for facing.
        MoveTowards(targetPosition, targetDelta);
    }

    private void MoveTowards(Vector3 inTargetPos, Vector3 inTargetDelta)
    {
        var myPosition = transform.position;
        var targetDelta = inTargetPos - myPosition;
        targetDelta.y = 0.0f;

        // Capping speed at distance / deltaTime stops overshoot: 0.05 units at dt 0.02 gives 2.5,
        // below a max of 3.
        var desiredVelocity = targetDelta / Time.deltaTime;
        var targetVelocity = (targetDelta).normalized * Mathf.Min(_MaxSpeed, desiredVelocity.magnitude);
        var targetVelocityDelta = targetVelocity - _Velocity;
        float targetVelocityDeltaMag = targetVelocityDelta.magnitude;
        var maximumVelocityApplicable = _MaxAcceleration * Time.deltaTime;
        // Velocity may change by at most acceleration × deltaTime per frame; 6 × 0.02 allows 0.12.
        if (targetVelocityDeltaMag > maximumVelocityApplicable)
        {
            _Velocity += targetVelocityDelta * (maximumVelocityApplicable / targetVelocityDeltaMag);
        }
        else
        {
            _Velocity = targetVelocity;
        }

        _Velocity.y = 0.0f;
        
        ((CharacterController)collider).Move(_Velocity * Time.deltaTime);

        // This clamps us to the correct height
        var curLocalPosition = transform.localPosition;
        curLocalPosition.y = _InitialHeight;
        transform.localPosition = curLocalPosition;       

        if(_MaxOrientationDegreesPerSecond > 0.0f)
        {         
            var delta = transform.position - myPosition;
            // Turning only after an actual move of more than 0.001 units keeps LookRotation off a
            // zero vector.
            if (delta.sqrMagnitude > 0.000001f)
            {
                var moveOrientation = Quaternion.LookRotation(delta);
                var lookOrientation = Quaternion.LookRotation(inTargetDelta);

                // A ratio of 0.8 weights the facing 80% toward the target and 20% toward the
                // direction of travel.
                var targetOrientation = Quaternion.Lerp(moveOrientation, lookOrientation, _CheatOrientationTowardsPlayerRatio);
                transform.rotation = QuaternionExtensions.RotateTowardsSafe(transform.rotation, targetOrientation, _MaxOrientationDegreesPerSecond * Time.deltaTime);
            }
        }
    }

    private void SeePlayer()
    {
        _HasSeenPlayer = true;

        if (_BaseMaxSpeedOnPlayer)
        {
            // Overwrites any speed set by a spawner with 1.4 times the player's walk speed at the
            // moment of sighting.
            _MaxSpeed = (MaxAxeGame.Instance.Player.WalkSpeed * 1.4f);
        }

        if (_Animation != null)
        {
            _Animation.CrossFade(_WalkAnimationName);
        }
    }

    public void HandleDamaged()
    {
        if (!string.IsNullOrEmpty(_HurtAnimationName))
        {
            // Plays the hurt clip, then queues the walk clip to resume after it.
            _Animation.CrossFade(_HurtAnimationName, 0.05f);
            _Animation.CrossFadeQueued(_WalkAnimationName);
        }
    }

    public void HandleKilled()
    {
    }
}
