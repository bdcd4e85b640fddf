/*
 * Measures real elapsed time between named checkpoints and reports them longest first, in
 * milliseconds. Call UpdateStartTime before the first MarkDuration, because each mark measures
 * from the previous mark or start call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

// logs durations between successive calls to MarkDuration
class SequenceProfiler
{
    float _StartTime;
    Dictionary<string, float> _Durations = new Dictionary<string, float>();

    public void UpdateStartTime()
    {
        _StartTime = Time.realtimeSinceStartup;
    }

    public void MarkDuration(string inName)
    {
        // Marking the same name again overwrites its earlier duration.
        _Durations[inName] = Time.realtimeSinceStartup - _StartTime;
        _StartTime = Time.realtimeSinceStartup;
    }

    public string GetLog()
    {
        List<KeyValuePair<string, float>> entryList = new List<KeyValuePair<string,float>>();
        StringBuilder sb = new StringBuilder();
        foreach(KeyValuePair<string, float> kvp in _Durations)
        {
            entryList.Add(kvp);
        }
        entryList.Sort(CompareDurationPairs);
        foreach(KeyValuePair<string, float> p in entryList)
        {
            // Durations are stored in seconds. For example, 0.0125 is printed as 12.5 ms.
            sb.AppendFormat("{0}: {1} ms\n", p.Key, p.Value * 1000.0f);
        }
        return sb.ToString();
    }

    protected static int CompareDurationPairs(KeyValuePair<string, float> inA, KeyValuePair<string, float> inB)
    {
        // Returns a negative value when the first pair is longer, so sorting gives descending
        // order.
        if(inA.Value > inB.Value)
            return -1;
        else if(inA.Value < inB.Value)
            return 1;
        else
            return 0;
    }
}
