// Stand-in helper shared by the SDK stand-ins (no such class in any SDK): answers on the next frame, and a reset for tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Stand-in only. Holds SDK answers that must come after the calling code has returned (as from a real service).</summary>
public static class SdkStandIn
{
	static readonly List<Action> _Pending = new List<Action>();
	static SdkStandInRunner _Runner;

	/// <summary>Runs inAction during the next frame.</summary>
	internal static void Later(Action inAction)
	{
		if (_Runner == null)
		{
			GameObject go = new GameObject("SdkStandInRunner");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_Runner = go.AddComponent<SdkStandInRunner>();
		}
		_Pending.Add(inAction);
	}

	internal static void RunPending()
	{
		Action[] due = _Pending.ToArray();
		_Pending.Clear();
		foreach (Action action in due)
			action();
	}

	internal static void DropPending() { _Pending.Clear(); }

	/// <summary>Test hook: only a test calls this. Puts every SDK stand-in back to its start state
	/// (nobody signed in, no ads, store unpaid, queues and logs empty, no handlers: the game's SDK managers are
	/// rebuilt with its statics and attach theirs again).</summary>
	public static void TestReset()
	{
		_Pending.Clear();
		FB.ResetStandIn();
		ChartboostSDK.Chartboost.TestMakeAdAvailable(false);
		AGSClient.ResetStandIn();
		AmazonIAP.ResetStandIn();
		GoogleIAB.ResetStandIn();
		PlayGameServices.ResetStandIn();
		FlurryAndroid.TestLog.Clear();
		AdColony.TestMakeV4VCAvailable(false);
		Kamcord.ResetStandIn();
		TabTale.Plugins.PSDK.PSDKMgr.TestRewardedAdReady = false;
		TabTale.Plugins.PSDK.PSDKMgr.TestBannerReady = false;
		TabTale.Plugins.PSDK.PsdkRewardedAdsListnerService.ResetStandIn();
		foreach (Type type in typeof(SdkStandIn).Assembly.GetTypes())
			if (type.Namespace != "UnityEngine")
				foreach (EventInfo e in type.GetEvents(BindingFlags.Public | BindingFlags.Static))
					type.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}
}

/// <summary>Stand-in only: the frame hook behind SdkStandIn.Later.</summary>
internal class SdkStandInRunner : MonoBehaviour
{
	void Update() { SdkStandIn.RunPending(); }

	// The engine's reset destroys every object; answers still waiting go with it.
	void OnDestroy() { SdkStandIn.DropPending(); }
}
