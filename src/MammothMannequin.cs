using System;
using UnityEngine;

/// <summary>
/// The mammoth on the main-menu stage. Buying a mammoth item plays the flourish clip named after
/// the item, then hands control back to the shop. It carries no equipment, so it is not a
/// PlayerMannequin.
/// </summary>
[RequireComponent(typeof(Animation))]
public class MammothMannequin : MonoBehaviour
{
    [SerializeField]
    private string _IdleAnimation = "Idle";

    [SerializeField]
    private float _DelayBetweenFlourishEndAndPushIn = 0.25f;

    private Action _FlourishFinished;

    /// <summary>
    /// The callback always fires, after the clip's length plus the push-in delay; a missing clip
    /// just skips the animation, since the shop stays hidden until the callback runs.
    /// </summary>
    public void PlayBuyFlourish(string inFlourishName, Action inOnFinished)
    {
        _FlourishFinished = inOnFinished;
        float flourishLength = 0f;
        Animation mammothAnimation = animation;
        if (mammothAnimation != null)
        {
            AnimationClip flourishClip = mammothAnimation.GetClip(inFlourishName);
            if (flourishClip != null)
            {
                flourishLength = flourishClip.length;
                mammothAnimation.CrossFade(inFlourishName);
                if (mammothAnimation.GetClip(_IdleAnimation) != null)
                {
                    mammothAnimation.CrossFadeQueued(_IdleAnimation);
                }
            }
        }
        Invoke("FinishFlourish", flourishLength + _DelayBetweenFlourishEndAndPushIn);
    }

    private void FinishFlourish()
    {
        // Cleared first, so the callback runs at most once per flourish.
        Action finished = _FlourishFinished;
        _FlourishFinished = null;
        if (finished != null)
        {
            finished();
        }
    }
}
