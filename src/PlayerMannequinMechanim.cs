/*
 * Drives flourishes through the Animator integer Flourish. The entry's TransitionNumber selects
 * the flourish and 0 ends it, then Return waits for the next or current state's length plus the
 * delay.
 */
using UnityEngine;

public class PlayerMannequinMechanim : PlayerMannequin
{
    [SerializeField]
    private Animator _Animator;

    protected override void PlayFlourishAnimation(string inName)
    {
        Flourish flourish = GetFlourish(inName);
        _Animator.SetInteger("Flourish", flourish.TransitionNumber);
    }

    protected override void ResetFlourishAnimation()
    {
        _Animator.SetInteger("Flourish", 0);
        AnimatorStateInfo len = _Animator.IsInTransition(0) ? _Animator.GetNextAnimatorStateInfo(0) : _Animator.GetCurrentAnimatorStateInfo(0);
        Invoke("Return", len.length + _DelayBetweenFlourishEndAndPushIn);
    }
}
