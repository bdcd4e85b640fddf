// Stand-in for the Chartboost SDK (namespace ChartboostSDK): no ad is ever available unless a test makes one available.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	/// <summary>Why an impression could not be loaded or shown.</summary>
	public enum CBImpressionError { NoAdFound }

	/// <summary>A named ad location; one instance per name.</summary>
	public class CBLocation
	{
		static readonly Dictionary<string, CBLocation> _ByName = new Dictionary<string, CBLocation>();

		public static readonly CBLocation Default = locationFromName("Default");

		readonly string _Name;
		CBLocation(string inName) { _Name = inName; }

		public static CBLocation locationFromName(string inName)
		{
			CBLocation location;
			if (!_ByName.TryGetValue(inName, out location))
			{
				location = new CBLocation(inName);
				_ByName[inName] = location;
			}
			return location;
		}

		public override string ToString() { return _Name; }
	}

	/// <summary>App ids and secrets per store; kept, not used.</summary>
	public class CBSettings
	{
		static CBSettings _Instance;
		public static CBSettings Instance { get { return _Instance ?? (_Instance = new CBSettings()); } }

		public string iOSAppId;
		public string iOSAppSecret;
		public string androidAppId;
		public string androidAppSecret;
		public string amazonAppId;
		public string amazonAppSecret;
		public int selectedAndroidPlatformIndex;
	}

	/// <summary>The SDK component and its static calls. Answers come at once through the static events.</summary>
	public class Chartboost : MonoBehaviour
	{
		static bool _AdsAvailable;

		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;

		public static event Action<CBLocation> didCacheMoreApps;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didDisplayMoreApps;
		public static event Action<CBLocation> didDismissMoreApps;

		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;

		/// <summary>Test hook: only a test calls this. With true, every cache call succeeds and every show
		/// plays the ad to its end (display, complete for rewarded video, dismiss); false puts it back.</summary>
		public static void TestMakeAdAvailable(bool inAvailable) { _AdsAvailable = inAvailable; }

		/// <summary>Ads play to their end inside the show call, so none is ever on screen afterwards.</summary>
		public static bool isImpressionVisible() { return false; }

		public static void cacheInterstitial(CBLocation inLocation) { Cache(inLocation, didCacheInterstitial, didFailToLoadInterstitial); }

		public static void showInterstitial(CBLocation inLocation)
		{
			if (!_AdsAvailable)
			{
				if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(inLocation, CBImpressionError.NoAdFound);
				return;
			}
			if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(inLocation))
				return;
			if (didDisplayInterstitial != null) didDisplayInterstitial(inLocation);
			if (didDismissInterstitial != null) didDismissInterstitial(inLocation);
		}

		public static void cacheMoreApps(CBLocation inLocation) { Cache(inLocation, didCacheMoreApps, didFailToLoadMoreApps); }

		public static void showMoreApps(CBLocation inLocation)
		{
			if (!_AdsAvailable)
			{
				if (didFailToLoadMoreApps != null) didFailToLoadMoreApps(inLocation, CBImpressionError.NoAdFound);
				return;
			}
			if (didDisplayMoreApps != null) didDisplayMoreApps(inLocation);
			if (didDismissMoreApps != null) didDismissMoreApps(inLocation);
		}

		public static void cacheRewardedVideo(CBLocation inLocation) { Cache(inLocation, didCacheRewardedVideo, didFailToLoadRewardedVideo); }

		public static void showRewardedVideo(CBLocation inLocation)
		{
			if (!_AdsAvailable)
			{
				if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(inLocation, CBImpressionError.NoAdFound);
				return;
			}
			if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(inLocation);
			if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(inLocation, 1);
			if (didDismissRewardedVideo != null) didDismissRewardedVideo(inLocation);
		}

		static void Cache(CBLocation inLocation, Action<CBLocation> inCached, Action<CBLocation, CBImpressionError> inFailed)
		{
			if (_AdsAvailable)
			{
				if (inCached != null) inCached(inLocation);
			}
			else if (inFailed != null)
			{
				inFailed(inLocation, CBImpressionError.NoAdFound);
			}
		}
	}
}
