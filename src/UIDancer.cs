/*
 * While enabled, wobbles its transform about the local origin with cosine offsets on x and y and a
 * cosine roll. After DisableSoon, it instead moves the transform back to the origin at
 * RecenterSpeed units per second and then disables itself. Enable and Disable switch the component
 * and cancel any pending recentering.
 */
using UnityEngine;

public class UIDancer : MonoBehaviour
{
    private bool _IsRecentering;

    public Vector2 Amplitude = new Vector2(10f, 10f);
    public Vector2 Frequency = new Vector2(20f, 40f);
    public Vector2 Phase = new Vector2(0f, 0f);
    public float RollAmplitude = 0.50f;
    public float RollFrequency = 30f;
    public float RecenterSpeed = 50f;

    public void DisableSoon()
    {
        _IsRecentering = true;
    }

    public void Enable()
    {
        enabled = true;
        _IsRecentering = false;
    }

    public void Disable()
    {
        enabled = false;
        _IsRecentering = false;
    }

    private void Update()
    {
        if (_IsRecentering)
        { 
            UpdateRecentering();
        }
        else
        { 
            UpdateDancing();
        }
    }

    private void UpdateRecentering()
    {
        Vector3 mypos = transform.localPosition;
        // MoveTowards lands exactly on zero on its final step, so the equality test below does end
        // the recentering. The rotation keeps its last roll angle.
        mypos = Vector3.MoveTowards(mypos, Vector3.zero, RecenterSpeed * Time.deltaTime);
        transform.localPosition = mypos;

        if (mypos == Vector3.zero)
        { 
            _IsRecentering = false;
            Disable();
        }
    }

    private void UpdateDancing()
    {
        // Uses real time since startup, so the motion ignores Time.timeScale. The pose depends
        // only on the clock, not on earlier frames.
        float time = Time.realtimeSinceStartup;
        Vector3 mypos = new Vector3(Amplitude.x * Mathf.Cos((time + Phase.x) * Frequency.x),
                                    Amplitude.y * Mathf.Cos((time + Phase.y) * Frequency.y),
                                    0f);

        transform.localPosition = mypos;

        //roll
        Vector3 vec = Vector3.zero;
        vec.z = RollAmplitude * Mathf.Cos(time * RollFrequency);
        transform.localEulerAngles = vec;
    }
}
