// Stand-in for the Flurry Android Unity plugin (FlurryAndroid, FlurryAndroidManager): each call is recorded, nothing else happens.
using System;
using System.Collections.Generic;

public enum FlurryAdPlacement { FullScreen }

/// <summary>The plugin's answers, as static events; the stand-in never raises them.</summary>
public static class FlurryAndroidManager
{
	public static event Action<string> spaceDidReceiveAdEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	public static event Action<string> onVideoCompletedEvent;
	public static event Action<string> onRenderFailedEvent;
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> onAdOpenedEvent;
}

public static class FlurryAndroid
{
	/// <summary>Stand-in only: one line per call, in order, e.g. "logEvent Start {Level=3}".</summary>
	public static readonly List<string> TestLog = new List<string>();

	public static void onStartSession(string inApiKey, bool inEnableAds, bool inTestAds)
	{
		TestLog.Add("onStartSession " + inApiKey + " " + inEnableAds + " " + inTestAds);
	}

	public static void setUserID(string inUserId) { TestLog.Add("setUserID " + inUserId); }

	public static void logEvent(string inEventName, bool inTimed) { TestLog.Add("logEvent " + inEventName); }

	public static void logEvent(string inEventName, Dictionary<string, string> inParameters, bool inTimed)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in inParameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		TestLog.Add("logEvent " + inEventName + " {" + string.Join(", ", pairs) + "}");
	}

	public static void fetchAdsForSpace(string inSpace, FlurryAdPlacement inPlacement) { TestLog.Add("fetchAdsForSpace " + inSpace); }

	public static void displayAd(string inSpace, FlurryAdPlacement inPlacement) { TestLog.Add("displayAd " + inSpace); }
}
