/*
 * Drives flourishes with a legacy Animation component. The clip crossfades with Run queued after
 * it, and Return is scheduled for the clip length plus the configured delay.
 */
using UnityEngine;

public class PlayerMannequinLegacy : PlayerMannequin
{
    [SerializeField]
    private Animation _Animation;

    private float _FlourishAnimationDelay = 0f;

    void Update()
    {
    }

    protected override void PlayFlourishAnimation(string inName)
    {
        AnimationClip flourishClip = _Animation.GetClip(inName);
        if(flourishClip == null)
        {
            Debug.LogError("Player mannequin cannot play missing animation: " + inName);
            return;
        }
        // A missing clip returns early and keeps the previously recorded length.
        _FlourishAnimationDelay = flourishClip.length;
        _Animation.CrossFade(inName);
        _Animation.CrossFadeQueued("Run");
    }

    protected override void ResetFlourishAnimation()
    {
        Invoke("Return", _FlourishAnimationDelay + _DelayBetweenFlourishEndAndPushIn);
    }
}
