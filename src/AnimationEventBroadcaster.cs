/*
 * Fires named events when the Animator's layer-0 state passes set normalized times, and forwards
 * root motion; both go to one listener. Awake prepares the event lookup. Update keeps the state
 * hash, next event index and loop count across frames, so each event fires once per loop of the
 * state.
 */
using UnityEngine;

public class AnimationEventBroadcaster : MonoBehaviour
{
    Animator _Animator;
    
    [SerializeField]
    RootMotionListener _Listener;

    [SerializeField]
    AnimationEventCollection _AnimationEventCollection;

    int _LastFrameStateNameHash = 0;
    float _LastFrameTime = 0;
    /// <summary>
    /// Counts the whole loops of the state already handled. It is added to each event's time
    /// because normalized time keeps growing past 1 while a state loops.
    /// </summary>
    float _LoopCountToCheck = 0;
    int _NextFrameEventIndexToCheck = 0;
    
    private void Awake() 
    {
        _Animator = GetComponent<Animator>();
        
        if (_AnimationEventCollection != null)
        {
            _AnimationEventCollection.InitInGame();
        }
    }

    void OnAnimatorMove()
    {
        _Listener.HandleRootMotion(_Animator.deltaPosition);
    }

    void Update()
    {
        if (_AnimationEventCollection != null)
        {
            AnimatorStateInfo stateInfo = _Animator.GetCurrentAnimatorStateInfo(0);
            int currentStateNameHash = stateInfo.nameHash;
            float currentTime = stateInfo.normalizedTime;

            if (_LastFrameStateNameHash != currentStateNameHash)
            {
                _LastFrameStateNameHash = currentStateNameHash;
                _LastFrameTime = 0;
                _LoopCountToCheck = 0;
                _NextFrameEventIndexToCheck = 0;
            }

            // Time moving backwards within the same state means the state restarted, so matching
            // begins again from the first event.
            if (currentTime < _LastFrameTime)
            {
                _LoopCountToCheck = 0;
                _NextFrameEventIndexToCheck = 0;
            }

            AnimationEventCollection.AnimatorEventStruct[] events = _AnimationEventCollection.GetEventsforState(currentStateNameHash);
            if (events != null)
            {
                AnimationEventCollection.AnimatorEventStruct eventToTest = events[_NextFrameEventIndexToCheck];
                // Events are taken in array order, so they must be sorted by time. Example: with
                // events at 0.3 and 0.8 and a time of 1.4, this fires 0.3 and 0.8, wraps to loop
                // 1, fires 1.3, then stops at 1.8.
                while (currentTime >= eventToTest.NormalizedTime + _LoopCountToCheck)
                {
                    _Listener.SendMessage(eventToTest.Name);
                    _NextFrameEventIndexToCheck++;
                    if (_NextFrameEventIndexToCheck >= events.Length)
                    {
                        _LoopCountToCheck++;
                        _NextFrameEventIndexToCheck = 0;
                    }
                    eventToTest = events[_NextFrameEventIndexToCheck];
                }
            }

            _LastFrameStateNameHash = stateInfo.nameHash;
            _LastFrameTime = stateInfo.normalizedTime;
        }
    }
}
