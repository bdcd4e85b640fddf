/*
 * Plays this object's Animation component once the player comes within the vision radius.
 * HandleFrozen sets every animation state's speed to zero. HandleUnfrozen sets the speed back to
 * one, but only after the player has been seen. Each frame, Update can also turn the object to
 * face the direction its position moved since the last change.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class MovesFromAnimatedCurve : MonoBehaviour
{
    [SerializeField]
    private float _VisionRadius = 3.0f;
    [SerializeField]
    private bool _ShouldOrientToMovement = true;

    private Animation _Animation;
    /// <summary>
    /// Set once by SeePlayer and never cleared; it gates both starting playback and restoring speed
    /// on unfreeze.
    /// </summary>
    private bool _HasSeenPlayer;
    private PlayerOrAxeTarget _MeAsTarget;
    /// <summary>
    /// Last position at which a change was seen; the difference from it gives the facing direction.
    /// </summary>
    private Vector3 _PreviousPosition;

    void Start()
    {
        _Animation = this.animation;
        _MeAsTarget = GetComponent<PlayerOrAxeTarget>();  
        _PreviousPosition = transform.position;
    }

    void HandleFrozen()
    {
        foreach (AnimationState state in _Animation)
            state.speed = 0.0f;
    }
    
    void HandleUnfrozen()
    {
        // Before the player is seen no speed is restored, so a frozen, unseen object keeps zero
        // speed.
        if (_HasSeenPlayer)
        {
            foreach (AnimationState state in _Animation)
                state.speed = 1.0f;
        }
    }

    void Update()
    {
        if (!_MeAsTarget.IsFrozen && !_HasSeenPlayer)
        {
            // Squared distances avoid a square root; a radius of 3 gives a threshold of 9.
            var dist = (transform.position - (Vector3)MaxAxeGame.Instance.Player.transform.position).sqrMagnitude;
            if (dist < _VisionRadius * _VisionRadius)
            {
                SeePlayer();
            }
        }

        if (_ShouldOrientToMovement)
        {
            var currentPosition = transform.position;
            // Turning only when the position changed keeps LookRotation away from a zero vector.
            if (currentPosition != _PreviousPosition)
            {
                transform.rotation = Quaternion.LookRotation(currentPosition - _PreviousPosition);
                _PreviousPosition = currentPosition;
            }
        }
    }

    private void SeePlayer()
    {
        _HasSeenPlayer = true;
        this.animation.Play();
    }
}
