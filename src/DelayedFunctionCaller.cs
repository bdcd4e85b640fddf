/*
 * Runs an action once, after a delay or straight away, by creating a temporary GameObject. Its
 * component's Start coroutine waits, calls the action, then destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelayedFunctionCaller : MonoBehaviour
{
    Action _ToCallAtStart;
    float _Delay;
    public static void CallNextFrame(Action inToCall)
    {
        var go = new GameObject();
        var caller = go.AddComponent<DelayedFunctionCaller>();
        caller._ToCallAtStart = inToCall;
        caller._Delay = 0.0f;
    }

    public static void CallAfterDelay(float inDelay, Action inToCall)
    {
        var go = new GameObject();
        var caller = go.AddComponent<DelayedFunctionCaller>();
        caller._ToCallAtStart = inToCall;
        caller._Delay = inDelay;
    }

    /// <summary>
    /// With zero delay the action runs inside Start without waiting; a null action is skipped, but
    /// the object is still destroyed.
    /// </summary>
    IEnumerator Start ()
    {
        if (_Delay > 0.0f)
            yield return new WaitForSeconds(_Delay);
        if (_ToCallAtStart != null)
            _ToCallAtStart();
        Destroy(gameObject);
    }
}
