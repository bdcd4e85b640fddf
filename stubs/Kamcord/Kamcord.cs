// Stand-in for the Kamcord gameplay-recording SDK: enabled; each call is recorded, no video is made.
using System.Collections.Generic;

/// <summary>
/// Only the frame rate set through SetVideoFPS persists between calls. ResetStandIn, which the real
/// SDK does not have, empties TestLog and puts the frame rate back to 30.
/// </summary>
public static class Kamcord
{
	/// <summary>Stand-in only: one line per call, in order, e.g. "StartRecording".</summary>
	public static readonly List<string> TestLog = new List<string>();

	static uint _VideoFPS = 30;

	public static bool IsEnabled() { return true; }

	public static string GetDisabledReason() { return string.Empty; }

	public static uint VideoFPS() { return _VideoFPS; }

	public static void SetVideoFPS(uint inFPS)
	{
		_VideoFPS = inFPS;
		TestLog.Add("SetVideoFPS " + inFPS);
	}

	public static void StartRecording() { TestLog.Add("StartRecording"); }
	public static void Pause() { TestLog.Add("Pause"); }
	public static void Resume() { TestLog.Add("Resume"); }
	public static void StopRecording() { TestLog.Add("StopRecording"); }
	public static void ShowView() { TestLog.Add("ShowView"); }

	public static void SetFacebookAppID(string inAppId) { TestLog.Add("SetFacebookAppID " + inAppId); }
	public static void SetLevelAndScore(string inLevel, double inScore) { TestLog.Add("SetLevelAndScore " + inLevel + " " + inScore); }
	public static void SetVideoTitle(string inTitle) { TestLog.Add("SetVideoTitle " + inTitle); }
	public static void SetTwitterDescription(string inText) { TestLog.Add("SetTwitterDescription " + inText); }
	public static void SetFacebookDescription(string inText) { TestLog.Add("SetFacebookDescription " + inText); }
	public static void SetDefaultEmailBody(string inText) { TestLog.Add("SetDefaultEmailBody " + inText); }
	public static void SetYouTubeSettings(string inDescription, string inTags) { TestLog.Add("SetYouTubeSettings " + inDescription + " " + inTags); }

	internal static void ResetStandIn()
	{
		TestLog.Clear();
		_VideoFPS = 30;
	}
}
