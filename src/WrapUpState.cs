/*
 * Base class for a screen step that slides in, runs and slides out, driven by calling Update each
 * frame. StartSlidingIn and StartSlidingOut set the sub-state, record the start time, play a slide
 * sound and call a subclass hook. When sliding in completes, StartDoing is called. When sliding
 * out completes, HandleEnd runs and then the finish callback. Subclasses override the Handle and
 * Update hooks, and SlidePositionOffset exposes the current horizontal offset.
 */
using UnityEngine;

[System.Serializable]
public class WrapUpState
{
    /// <summary>
    /// The setter is public but the getter is protected, so only subclasses can read and invoke the
    /// finish callback.
    /// </summary>
    public System.Action OnFinish { protected get; set; }
    /// <summary>
    /// Starts in SlidingIn with a start time of 0, so calling Update before StartSlidingIn measures
    /// from level load.
    /// </summary>
    private SubState _SubState = SubState.SlidingIn;
    protected Vector2 _Offset = Vector2.zero;

    private float _SlideDuration = 0.3f;
    protected float _TimeSubStateStarted = 0f;

    private System.Action _OnSlidingOutFinish;

    public float SlidePositionOffset { get; private set; }

    public virtual bool ShouldAllowNavigation()
    {
        return true;
    }

    public void Update()
    {
        switch(_SubState)
        {
            case SubState.SlidingIn:
                UpdateSlidingIn();
                break;
            case SubState.Doing:
                UpdateDoing();
                break;
            case SubState.SlidingOut:
                UpdateSlidingOut();
                break;
        }        
    }

    public void StartSlidingIn()
    {
        _SubState = SubState.SlidingIn;
        _TimeSubStateStarted = Time.timeSinceLevelLoad;

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.StatSlideInClip);

        HandleStartSlidingIn();
    }

    public void StartSlidingOut()
    {
        StartSlidingOut(null);
    }

    public void StartSlidingOut(System.Action inOnFinish)
    { 
        _OnSlidingOutFinish = inOnFinish;

        _SubState = SubState.SlidingOut;
        _TimeSubStateStarted = Time.timeSinceLevelLoad;

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.StatSlideOutClip);

        HandleStartSlidingOut();
    }

    protected virtual void HandleStartSlidingIn()
    { 
    }

    protected virtual void HandleStartSlidingOut()
    { 
    }

    protected virtual void HandleStartDoing()
    { 
    }

    protected virtual void UpdateDoing()
    {
    }

    protected virtual void UpdateSlidingOut()
    {
        // Progress runs from 0 to 1 over 0.3 s, shaped by the shared bounce curve. The offset
        // moves from 0 toward -640, so the panel leaves to the left.
        float diff = Mathf.Clamp01((Time.timeSinceLevelLoad - _TimeSubStateStarted) / _SlideDuration);
        float factor = SharedUI.Instance.SlideBounceCurve.Evaluate(diff);

        _Offset.x = -factor * 640f;
        SlidePositionOffset = _Offset.x;

        // The sub-state stays SlidingOut, so HandleEnd and the callback run again on every Update
        // after progress reaches 1.
        if (diff >= 1f)
        {
            HandleEnd();
            if (_OnSlidingOutFinish != null)
            {
                _OnSlidingOutFinish();
            }
        }
    }

    protected virtual void UpdateSlidingIn()
    {
        float diff = Mathf.Clamp01((Time.timeSinceLevelLoad - _TimeSubStateStarted) / _SlideDuration);
        float factor = SharedUI.Instance.SlideBounceCurve.Evaluate(diff);

        // The offset goes from 640, off to the right, to 0. For example, a curve value of 0.5
        // gives 320.
        _Offset.x = (1f - factor) * 640f;

        // With no elapsed time, the offset is forced to 640, so the panel starts fully off-screen
        // whatever the curve returns at 0.
        if (diff > 0f)
        {
            SlidePositionOffset = _Offset.x;
        }
        else
        {
            SlidePositionOffset = 640f;
        }

        if (diff >= 1f)
        {
            // Switches to Doing on the same frame that progress reaches 1.
            StartDoing();
        }
    }

    protected void StartDoing()
    {
        _SubState = SubState.Doing;
        _TimeSubStateStarted = Time.timeSinceLevelLoad;
        HandleStartDoing();
    }

    protected virtual void HandleEnd()
    { 
    }

    public virtual string GetStatString()
    {
        return "";
    }

    public virtual void DoGUI()
    {
    }

    protected void DrawDidStat(string inLabel, string inValue)
    {
    }

    private enum SubState
    {
        SlidingIn,
        Doing,
        SlidingOut
    }
}
