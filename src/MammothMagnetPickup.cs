using UnityEngine;

public class MammothMagnetPickup : RunningMountPickup
{
    [SerializeField]
    private float _MammothPowerUpDuration = 5f;

    /// <summary>
    /// Base duration is scaled by the player's magnet factor, e.g. 5 s × 1.5 gives 7.5 s.
    /// </summary>
    public override void HandlePickedUp(RunningMount inMount)
    {
        // The duration of the power up should compensate for shorter runs
        inMount.TurnOnMagnets(_MammothPowerUpDuration * MaxAxeGame.Instance.Player.MammothMagenetIncrease);
    }
}
