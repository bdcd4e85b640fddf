/*
 * Moves an enemy with a CharacterController by turning a root-motion curve into forward steps
 * while an in-place walk clip plays. Each Update first applies movement for the current state and
 * pins the local height. The movement is either the walk curve delta or a hurt knockback. Once the
 * player is within the vision radius, the enemy turns through queued waypoints and then toward the
 * victim, attacking inside the desired range. Attack schedules DoAttackImpact through Invoke, and
 * HandleDamaged and HandleKilled cancel a pending impact. _MovementState is read and written by
 * nearly every method, so state changes here affect movement, steering and attacks together.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Behavior/Moves From Root Motion")]
public class MovesFromRootMotion : RootMotionListener, IDamageListener
{
    [SerializeField]
    private Animation _Animation;
    [SerializeField]
    private float _KnockbackPerSecond = 10.0f;
    [SerializeField]
    private float _KnockbackDuration = 0.5f;

    private AnimationState _WalkAnimationState;
    private AnimationState _AttackAnimationState;
    private AnimationState _HurtAnimationState;
    /// <summary>
    /// Seconds of knockback left, counted down in UpdatePositionFromRootMotion while Hurt.
    /// </summary>
    private float _KnockbackRemaining;

    private MovementState _MovementState = MovementState.Idle;

    [SerializeField]
    private AnimationCurve _RootMotionCurve;
    [SerializeField]
    private float _AnimationForwardVelocity = 1.0f;
    [SerializeField]
    private float _WalkSpeedRatio = 1.0f;
    /// <summary>
    /// Start takes the last curve key's value and time as the distance and duration of one walk
    /// loop.
    /// </summary>
    private float _TotalRootMotionDistance;
    private float _TotalRootMotionDuration;
    /// <summary>
    /// Curve value at the previous frame; each frame moves by the difference from it.
    /// </summary>
    private float _PreviousRootMotionValue;
    /// <summary>
    /// Whole walk loops already counted, used to detect when normalizedTime wraps into a new loop.
    /// </summary>
    private int _PreviousWalkLoopCount;
    /// <summary>
    /// Computed once in Start, so changes to _WalkSpeedRatio made after Start do not affect it.
    /// </summary>
    private float _ForwardSpeed;
    [SerializeField]
    private int _AttackDamage = 1;
    [SerializeField]
    private float _TimeBetweenAttacks = 1.0f;
    [SerializeField]
    private float _AttackCollisionRadius = 2.0f;
    [SerializeField]
    private float _VisionRadius = 3.0f;
    /// <summary>
    /// timeSinceLevelLoad after which MoveTowardsVictim may begin another attack.
    /// </summary>
    private float _NextAttackTime;
    [SerializeField]
    private Transform _AttackTransform;
    [SerializeField]
    private GameObject _AttackEffectPrefab;

    [SerializeField]
    private float _DesiredAttackRange;
    [SerializeField]
    private float _MaxOrientationDegreesPerSecond = 90.0f;

    private PlayerOrAxeTarget _MeAsTarget;
    [SerializeField]
    private GameObject _Victim;
    private Player _VictimPlayer;
    private float _InitialHeight;
    private bool _HasSeenPlayer;
    [SerializeField]
    private Queue<Vector3> _WaypointsPreMovement = new Queue<Vector3>();
    private bool _HasWaypoint;
    private Vector3 _CurrentWaypoint;

    public float VisionRadius { get { return _VisionRadius; } }

    public GameObject Victim { get { return _Victim; } }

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

        if (inSpawner.VisionRadius > 0.0f)
        {
            _VisionRadius = inSpawner.VisionRadius;
        }

        if (inSpawner.SpeedMultiplier != 1.0f)
        {
            // Only has an effect on speed if called before Start, which derives _ForwardSpeed from
            // this ratio.
            _WalkSpeedRatio *= inSpawner.SpeedMultiplier;
        }
    }

    public void AddWayPoint(Vector3 inWaypoint)
    {
        _WaypointsPreMovement.Enqueue(inWaypoint);
    }

    void Start()
    {
        _MeAsTarget = GetComponent<PlayerOrAxeTarget>();
        _InitialHeight = transform.localPosition.y;
        // For example, a velocity of 1 with a ratio of 1.5 gives 1.5 units per second.
        _ForwardSpeed = _AnimationForwardVelocity * _WalkSpeedRatio;
        // These clip names are fixed, so the Animation must contain clips with exactly these
        // names.
        _WalkAnimationState = _Animation["OgreWalkNoTranslation"];
        _AttackAnimationState = _Animation["Attack"];
        _HurtAnimationState = _Animation["OgreHurt"];
        // The curve must have at least one key, or indexing length - 1 fails.
        _TotalRootMotionDistance = _RootMotionCurve[_RootMotionCurve.length - 1].value;
        _TotalRootMotionDuration = _RootMotionCurve[_RootMotionCurve.length - 1].time;
    }

    void Update()
    {
        if(_MovementState == MovementState.Dead)
        {
            return;
        }

        // Root motion and knockback are applied before the zero-time check and regardless of
        // freezing or health.
        UpdatePositionFromRootMotion();

        // With no time elapsing, steering and attack decisions are skipped.
        if (Time.deltaTime <= 0.0f)
        {
            return;
        }


        if (!_MeAsTarget.IsFrozen && _MeAsTarget.Health > 0)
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
                // _VictimPlayer is only set here, so a victim given through SetVictim or a spawner
                // has its velocity treated as zero when leading.
                if (_Victim == null)
                {
                    _Victim = MaxAxeGame.Instance.Player.gameObject;
                    _VictimPlayer = _Victim.GetComponent<Player>();
                }

                // Picking up the first waypoint uses up one frame without steering.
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

    private void SetIsWalking(bool inIsWalking)
    {
        // Entering Walking restarts the walk clip at time 0 and resets loop tracking, so the first
        // delta is measured from curve value 0.
        if(inIsWalking && _MovementState != MovementState.Walking)
        {
            _MovementState = MovementState.Walking;
            _WalkAnimationState.time = 0;
            _PreviousRootMotionValue = 0.0f;
            _PreviousWalkLoopCount = 0;
            _Animation.CrossFade("OgreWalkNoTranslation");
        }
        else if(!inIsWalking && _MovementState != MovementState.Idle)
        {
            // Any non-idle state, including Attacking or Hurt, is switched to Idle here.
            _MovementState = MovementState.Idle;       
            _Animation.CrossFade("Idle");
        }
    }

    private void MoveTowardsWaypoint()
    {
        var targetPosition = _CurrentWaypoint;
        var myPosition = transform.position;
        var targetDelta = targetPosition - myPosition;
        targetDelta.y = 0.0f;

        AimTowards(targetPosition, targetDelta);

        // The arrive radius is one frame of travel plus the distance covered while turning one
        // radian. At speed 1.5, 90°/s (about 1.571 rad/s) and dt 0.016, it is 1.5 × (0.016 +
        // 0.637) ≈ 0.98. A turn rate of zero makes the radius infinite, so every waypoint counts
        // as reached at once.
        var arriveRadius = _ForwardSpeed * (Time.deltaTime + 1.0f / (_MaxOrientationDegreesPerSecond * Mathf.Deg2Rad));
        if(targetDelta.sqrMagnitude <= arriveRadius * arriveRadius)
        {       
            if(_WaypointsPreMovement.Count > 0)
            {
                _CurrentWaypoint = _WaypointsPreMovement.Dequeue();
            }
            else
            {
                _HasWaypoint = false;
            }
        }
    }

    private void DoAttackImpact()
    {
        // Runs 0.72 s after Attack and moves the next attack to one interval after the impact.
        _NextAttackTime = Time.timeSinceLevelLoad + _TimeBetweenAttacks;
        if (_AttackTransform != null)
        {

            var attackPos = _AttackTransform.position;
            if (_AttackEffectPrefab != null)
            {
                GameObject vfxInstance = Instantiate(_AttackEffectPrefab, attackPos, _AttackEffectPrefab.transform.rotation) as GameObject;
                Destroy(vfxInstance, 3.0f);
            }

            // Every collider inside the sphere other than this object's own is checked for
            // something that can take damage.
            var hits = Physics.OverlapSphere(attackPos, _AttackCollisionRadius);
            foreach (var hit in hits)
            {
                var go = hit.gameObject;
                if (go != null && go != gameObject)
                {
                    var player = go.GetComponent<Player>();
                    if (player != null)
                    {
                        // The player is told this enemy's own target component as the source of
                        // the damage.
                        var damageVictim = GetComponent<PlayerOrAxeTarget>();
                        player.TakeDamage(_AttackDamage, damageVictim);
                    }
                    else
                    {                
                        var target = go.GetComponent<PlayerOrAxeTarget>();
                        if(target != null)
                        {
                            target.TakeDamage(_AttackDamage, null, null);
                        }
                    }
                }
            }
        }
       
        // Ends the attack by going Idle, so the next chase frame restarts walking if the victim is
        // out of range.
        SetIsWalking(false);    
    }

    private void MoveTowardsVictim()
    {
        var targetPosition = _Victim.transform.position;
        var myPosition = transform.position;
        var targetDelta = targetPosition - myPosition;
        targetDelta.y = 0.0f;

        // dx^2 to prevent a sqrt call
        var distSq = targetDelta.sqrMagnitude;
        // Inside the desired range the enemy stops and attacks; outside it, it walks.
        if (distSq < _DesiredAttackRange * _DesiredAttackRange)
        {
            AimTowards(targetPosition, targetDelta);
            // Only Walking is stopped, so an Attacking or Hurt state keeps its animation.
            if(_MovementState == MovementState.Walking)
            {
                SetIsWalking(false);
            }

            var currentTime = Time.timeSinceLevelLoad;
            // Attack pushes the time two intervals ahead, and the impact then resets it. With an
            // interval of 1, an attack at t=10 sets 12, and the impact at 10.72 sets 11.72.
            if (currentTime > _NextAttackTime)
            {
                Attack();
            }
        }
        else
        {
            // Only Idle restarts walking, so an attack in progress finishes even if the victim
            // moves away.
            if(_MovementState == MovementState.Idle)
            {
                SetIsWalking(true);
            }

            var victimVelocity = _VictimPlayer != null ? _VictimPlayer.Velocity : Vector3.zero;

            Vector3 aim;
            // AimTowards ignores its position argument, so only the returned aim direction affects
            // turning.
            float timeToTarget = MathfUtils.GetAimToLeadMovingTarget(targetDelta, victimVelocity, _ForwardSpeed, out aim);
            AimTowards(myPosition + aim * timeToTarget, aim);
            
        }
    }

    private void Attack()
    {
        // Restarts the attack clip from its beginning even if it was already playing.
        _AttackAnimationState.time = 0;
        _Animation.CrossFade("Attack");
        _MovementState = MovementState.Attacking;
        _NextAttackTime = Time.timeSinceLevelLoad + _TimeBetweenAttacks * 2.0f;
        // HandleDamaged and HandleKilled cancel this pending call by name.
        Invoke("DoAttackImpact", 0.72f);
    }

    private void AimTowards(Vector3 inTargetPos, Vector3 inTargetDelta)
    {
        if (_MaxOrientationDegreesPerSecond > 0.0f)
        {
            // Turning is capped at rate × deltaTime per frame; 90°/s at 0.02 s allows 1.8°.
            var targetOrientation = Quaternion.LookRotation(inTargetDelta);
            transform.rotation = QuaternionExtensions.RotateTowardsSafe(transform.rotation, targetOrientation, _MaxOrientationDegreesPerSecond * Time.deltaTime);
        }
    }

    private void SeePlayer()
    {
        _HasSeenPlayer = true;
        // Walking starts at once, and root motion then carries the enemy along its forward axis.
        SetIsWalking(true);
    }

    private void UpdatePositionFromRootMotion()
    {
        Vector3 curMovement = Vector3.zero;
        if(_MovementState == MovementState.Walking)
        {
            var curNormalizedTime = _WalkAnimationState.normalizedTime;
            var curAnimLoopCount = (int)curNormalizedTime;

            // normalizedTime keeps growing on a looping clip, so its integer part counts loops. On
            // a wrap, the previous value is re-based to minus the remainder of the old loop. With
            // a total of 2.0, previous 1.9 and new 0.1, previous becomes -0.1 and the delta is
            // 0.2.
            if(curAnimLoopCount > _PreviousWalkLoopCount)
            {
                _PreviousRootMotionValue = -(_TotalRootMotionDistance - _PreviousRootMotionValue);       
                _PreviousWalkLoopCount = curAnimLoopCount;
            }            

            var curRootMotionValue = _RootMotionCurve.Evaluate(curNormalizedTime * _TotalRootMotionDuration);
            var curDelta = curRootMotionValue - _PreviousRootMotionValue;
            curMovement = transform.forward * curDelta;

            _PreviousRootMotionValue = curRootMotionValue;
        }
        else if (_MovementState == MovementState.Hurt)
        {
            if (_KnockbackRemaining > 0)
            {
                // Each knockback step is capped by the time left and pushes backward at
                // _KnockbackPerSecond; 10 per second over 0.016 s gives 0.16 units.
                var curDelta = Time.deltaTime;
                if (curDelta > _KnockbackRemaining)
                {
                    curDelta = _KnockbackRemaining;
                    _KnockbackRemaining = 0;
                }
                else
                {
                    _KnockbackRemaining -= curDelta;
                }
                _KnockbackRemaining -= Time.deltaTime;
                curMovement = -transform.forward * curDelta * _KnockbackPerSecond;
            }
        }
        
        // A zero movement skips the CharacterController.Move call.
        if (curMovement != Vector3.zero)
        {
            ((CharacterController)collider).Move(curMovement);
        }

        // Pins local height every frame so controller moves and collisions cannot change it.
        var curLocalPosition = transform.localPosition;
        curLocalPosition.y = _InitialHeight;
        transform.localPosition = curLocalPosition;
    }

    public void HandleDamaged()
    {
        // Cancels any pending impact and delays the next attack by one interval. DoneBeingHurt is
        // scheduled 0.25 s before the hurt clip ends.
        _MovementState = MovementState.Hurt;
        _Animation.CrossFade("OgreHurt", 0.05f);
        Invoke("DoneBeingHurt", _HurtAnimationState.length - 0.25f);
        CancelInvoke("DoAttackImpact");
        _NextAttackTime = Time.timeSinceLevelLoad + _TimeBetweenAttacks;
        _KnockbackRemaining = _KnockbackDuration;
    }
    
    public void DoneBeingHurt()
    {
        // A death during the hurt window must not be undone, so Dead is excluded. The attack timer
        // is set to now so it may attack immediately.
        if(_MovementState != MovementState.Dead)
        {
            SetIsWalking(true);
            _NextAttackTime = Time.timeSinceLevelLoad;
        }
    }

    public void HandleKilled()
    {
        // Dead makes Update return at once, so neither movement nor height pinning runs afterward.
        _MovementState = MovementState.Dead;
        _Animation.CrossFade("Death");
        CancelInvoke("DoAttackImpact");
    }
}
