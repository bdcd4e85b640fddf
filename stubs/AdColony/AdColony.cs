// Stand-in for the AdColony Unity plugin: no rewarded video is ever available unless a test makes one available.
using System;

public static class AdColony
{
	// Set by the game with plain assignment.
	public static Action OnVideoStarted;
	public static Action OnVideoFinished;
	public static Action<bool, string, int> OnV4VCResult;

	static bool _IsV4VCAvailable;
	static string _CurrencyName;
	static int _Amount;

	public static void Configure(string inAppVersion, string inAppId, string[] inZoneIds) { }

	public static bool IsV4VCAvailable(string inZoneId) { return _IsV4VCAvailable; }

	/// <summary>With a video available it plays to its end: started, finished, then the reward result.
	/// With none, nothing happens.</summary>
	public static void ShowV4VC(bool inShowPopups, string inZoneId)
	{
		if (!_IsV4VCAvailable)
			return;
		if (OnVideoStarted != null) OnVideoStarted();
		if (OnVideoFinished != null) OnVideoFinished();
		if (OnV4VCResult != null) OnV4VCResult(true, _CurrencyName, _Amount);
	}

	/// <summary>Test hook: only a test calls this. With true, IsV4VCAvailable answers true and ShowV4VC plays
	/// a video rewarding inAmount of inCurrencyName; false puts it back.</summary>
	public static void TestMakeV4VCAvailable(bool inAvailable, string inCurrencyName = "Coins", int inAmount = 1)
	{
		_IsV4VCAvailable = inAvailable;
		_CurrencyName = inCurrencyName;
		_Amount = inAmount;
	}
}
