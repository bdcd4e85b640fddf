using UnityEngine;

public class MammothTarBootsPickup : RunningMountPickup
{
    [SerializeField]
    private float _MammothPowerUpDuration = 5f;

    /// <summary>
    /// Base duration is scaled by the player's boots factor, e.g. 5 s × 2 gives 10 s.
    /// </summary>
    public override void HandlePickedUp(RunningMount inMount)
    {
        // The duration of the power up should compensate for shorter runs
        inMount.EquipBoots(_MammothPowerUpDuration * MaxAxeGame.Instance.Player.MammothBootsIncrease);
    }
}
