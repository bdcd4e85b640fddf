using System.Text;
using UnityEngine;

/// <summary>
/// The game's analytics front: every event is logged, and handed to the platform's analytics
/// provider once one is running. Event arguments are alternating key/value pairs.
/// </summary>
public class Analytics
{
    private static Analytics _Instance = null;
    public static Analytics Instance {
        get {
            if (_Instance == null) {
                _Instance = new Analytics();
            }
            return _Instance;
        }
    }

    private AnalyticsProvider _Provider = null;

    private static readonly float[] _TimeBinEdges = { 10f, 30f, 60f, 120f, 300f, 600f, 1200f };
    private static readonly string[] _TimeBinNames = { "0-10s", "10-30s", "30-60s", "1-2m", "2-5m", "5-10m", "10-20m", "20m+" };

    private static readonly float[] _SmallBinEdges = { 1f, 10f, 25f, 50f, 100f, 250f, 500f, 1000f };
    private static readonly string[] _SmallBinNames = { "0", "1-9", "10-24", "25-49", "50-99", "100-249", "250-499", "500-999", "1000+" };

    private static readonly float[] _HugeBinEdges = { 1000f, 5000f, 10000f, 50000f, 100000f, 500000f, 1000000f };
    private static readonly string[] _HugeBinNames = { "0-1K", "1K-5K", "5K-10K", "10K-50K", "50K-100K", "100K-500K", "500K-1M", "1M+" };

    private Analytics()
    {
    }

    /// <summary>
    /// Loader calls this once the game's data is loaded, so this is where the provider starts:
    /// Flurry on Android. Events sent before it are only logged.
    /// </summary>
    public void SetUserId(string inUserId)
    {
        if (_Provider == null && Application.platform == RuntimePlatform.Android)
        {
            _Provider = NORVEVOFlurry.Instance;
        }

        Debug.Log("Analytics user id: " + inUserId);
        if (_Provider != null)
        {
            _Provider.SetUserId(inUserId);
        }
    }

    public void SendEvent(string inEventName)
    {
        Debug.Log("Analytics event: " + inEventName);
        if (_Provider != null)
        {
            _Provider.SendEvent(inEventName);
        }
    }

    public void SendEvent(string inEventName, params object[] inArgs)
    {
        Debug.Log("Analytics event: " + inEventName + " " + DescribeArgs(inArgs));
        if (_Provider != null)
        {
            _Provider.SendEvent(inEventName, inArgs);
        }
    }

    public void SendIAPEvent(string inIAPId, int inLevelNum, string inFormattedPrice)
    {
        Debug.Log("Analytics IAP event: " + inIAPId + " level " + inLevelNum + " price " + inFormattedPrice);
        if (_Provider != null)
        {
            _Provider.SendIAPEvent(inIAPId, inLevelNum, inFormattedPrice);
        }
    }

    /// <summary>
    /// Seconds as a range, e.g. 45 gives "30-60s".
    /// </summary>
    public static string GetBinnedTime(float inSeconds)
    {
        return GetBin(inSeconds, _TimeBinEdges, _TimeBinNames);
    }

    /// <summary>
    /// Counts up to about a thousand, e.g. 37 gives "25-49".
    /// </summary>
    public static string GetBinnedSmallValue(float inValue)
    {
        return GetBin(inValue, _SmallBinEdges, _SmallBinNames);
    }

    /// <summary>
    /// Large amounts such as scores, e.g. 7500 gives "5K-10K".
    /// </summary>
    public static string GetBinnedHugeValue(float inValue)
    {
        return GetBin(inValue, _HugeBinEdges, _HugeBinNames);
    }

    /// <summary>
    /// inNames has one more entry than inEdges: a value below inEdges[i] (and not below the edge
    /// before it) gets inNames[i], and a value at or past the last edge gets the last name.
    /// </summary>
    private static string GetBin(float inValue, float[] inEdges, string[] inNames)
    {
        for (int i = 0; i < inEdges.Length; ++i)
        {
            if (inValue < inEdges[i])
            {
                return inNames[i];
            }
        }
        return inNames[inNames.Length - 1];
    }

    private static string DescribeArgs(object[] inArgs)
    {
        StringBuilder builder = new StringBuilder();
        if (inArgs != null)
        {
            for (int i = 0; i < inArgs.Length; i += 2)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(inArgs[i]);
                builder.Append('=');
                builder.Append(i + 1 < inArgs.Length ? inArgs[i + 1] : null);
            }
        }
        return builder.ToString();
    }
}
