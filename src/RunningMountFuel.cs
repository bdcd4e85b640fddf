/*
 * Pickup that adds life seconds to the mount, scaled by the player's MammothFoodIncrease value.
 */
using UnityEngine;

class RunningMountFuel : RunningMountPickup
{
    [SerializeField] private float _LifeSecondsToAdd = 1.0f;
    
    public override void HandlePickedUp( RunningMount inMount )
    {
        inMount.IncLifeSeconds( _LifeSecondsToAdd * MaxAxeGame.Instance.Player.MammothFoodIncrease);
    }
}
