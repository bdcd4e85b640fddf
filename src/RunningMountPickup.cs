/*
 * Base class for pickups that a running mount can collect. A subclass supplies HandlePickedUp; the
 * shared code shows the localized callout, plays the optional sound and damages the pickup.
 */
using UnityEngine;

public abstract class RunningMountPickup : PlayerOrAxeTarget
{
    [SerializeField]
    private string _CalloutKey;
    [SerializeField]
    private AudioClip _CalloutAudio;
    [SerializeField]
    private Color _CalloutColor = Color.white;
    [SerializeField]
    private Transform _Shadow;
    
    public override void OnEnable()
    {
        base.OnEnable();
        if (_Shadow != null)
        {
            // Only pickups placed at a local height of 1.5 or more move their shadow to world y 0;
            // lower pickups keep their shadow where it is.
            if (transform.localPosition.y >= 1.5f)
                _Shadow.position = new Vector3(_Shadow.position.x, 0, _Shadow.position.z);
        }
    }

    public override void HandleHitByMount(RunningMount inMount)
    {
        // A mount with less than 0.1 seconds of life left ignores the pickup entirely, with no
        // callout and no damage.
        if (inMount.GetLifeSecondsLeft() >= .1f)
        {
            HandlePickedUp(inMount);
        
            var callout = LM.Localize(_CalloutKey);
            MaxAxeGame.Instance.HUD.ComboDisplay.SetString(callout, 1.0f, _CalloutColor);
            if (_CalloutAudio != null)
            {
                UIAudioManager.Instance.PlayComboAudio(_CalloutAudio, 100f);
            }

            // The 100 damage is credited to the mount's player.
            TakeDamage(100, inMount.Player, null);
        }
    }

    public abstract void HandlePickedUp(RunningMount inMount);
}
