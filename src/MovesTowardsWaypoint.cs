/*
 * Moves a CharacterController through queued waypoints with the same bounded-acceleration
 * steering, spinning about its up axis the whole time. Start dequeues the first waypoint, so at
 * least one must be queued before Start runs. On reaching the last waypoint, or on any controller
 * collision, the component disables itself and enables _BehaviorToEnableOnFinalWaypoint.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Behavior/Moves Towards Waypoint")]
public class MovesTowardsWaypoint : MonoBehaviour
{
    [SerializeField]
    private MonoBehaviour _BehaviorToEnableOnFinalWaypoint;
    [SerializeField]
    private float _MaxSpeed = 3.0f;
    [SerializeField]
    private float _MaxAcceleration = 6.0f;
    [SerializeField]
    private float _SpinRate = 720.0f;
    [SerializeField]
    private Queue<Vector3> _Waypoints = new Queue<Vector3>();
    private Vector3 _CurrentWaypoint;
    private Vector3 _Velocity;
    private float _InitialHeight;

    public float MaxSpeed { get { return _MaxSpeed; } }
    public float MaxAcceleration { get { return _MaxAcceleration; } }

    void Start()
    {
        _InitialHeight = transform.localPosition.y;
        // Queue.Dequeue throws InvalidOperationException when the queue is empty.
        _CurrentWaypoint = _Waypoints.Dequeue();
    }

    public void AddWayPoint(Vector3 inWaypoint)
    {
        _Waypoints.Enqueue(inWaypoint);
    }

    void Update()
    {    
        MoveTowardsWaypoint();
    }

    private void MoveTowardsWaypoint()
    {
        var targetPosition = _CurrentWaypoint;
        var myPosition = transform.position;
        var targetDelta = targetPosition - myPosition;
        targetDelta.y = 0.0f;

        MoveTowards(targetPosition, targetDelta);

        var dist = targetDelta.magnitude;
        // The spin does not depend on motion; 720°/s is two full turns per second.
        transform.Rotate(Vector3.up, Time.deltaTime * _SpinRate);
        if (dist < 1.0f)
        {
            if (_Waypoints.Count > 0)
            {
                _CurrentWaypoint = _Waypoints.Dequeue();
            }
            else
            {
                if(_BehaviorToEnableOnFinalWaypoint)
                {
                    _BehaviorToEnableOnFinalWaypoint.enabled = true;
                }               
                // Disabling the component stops Update, so no further movement happens.
                enabled = false;
            }
        }
    }

    public void OnControllerColliderHit(ControllerColliderHit inHit)
    {        
        // The first collision ends the path early.
        enabled = false;

        // Enabled here without a null check, so the behavior must be assigned whenever collisions
        // can occur.
        _BehaviorToEnableOnFinalWaypoint.enabled = true;
    }

    private void MoveTowards(Vector3 inTargetPos, Vector3 inTargetDelta)
    {
        var myPosition = transform.position;
        var targetDelta = inTargetPos - myPosition;
        targetDelta.y = 0.0f;

        // With a zero deltaTime the division gives infinity, and Min then picks _MaxSpeed.
        var desiredVelocity = targetDelta / Time.deltaTime;
        var targetVelocity = (targetDelta).normalized * Mathf.Min(_MaxSpeed, desiredVelocity.magnitude);
        var targetVelocityDelta = targetVelocity - _Velocity;
        float targetVelocityDeltaMag = targetVelocityDelta.magnitude;
        var maximumVelocityApplicable = _MaxAcceleration * Time.deltaTime;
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
    }
}
