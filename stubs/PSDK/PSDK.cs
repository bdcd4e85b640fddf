// Stand-in for the TabTale PSDK (namespace TabTale.Plugins.PSDK): set up, but no rewarded ad or banner is ever available unless a test makes one ready.
using System;

namespace TabTale.Plugins.PSDK
{
	public interface IPsdkBanners
	{
		void Show();
		void Hide();
		bool IsActive();
	}

	public interface IPsdkRewardedAds
	{
		bool IsAdReady();
		void ShowAd();
	}

	public class PSDKMgr
	{
		static PSDKMgr _Instance;
		public static PSDKMgr Instance { get { return _Instance ?? (_Instance = new PSDKMgr()); } }

		/// <summary>Test hook: only a test sets this. While true a rewarded ad is ready and ShowAd plays it to
		/// its end (will-show, should-reward, did-close).</summary>
		public static bool TestRewardedAdReady;

		/// <summary>Test hook: only a test sets this. While true a banner is loaded, so Show puts it on screen.</summary>
		public static bool TestBannerReady;

		readonly RewardedAds _RewardedAds = new RewardedAds();
		readonly Banners _Banners = new Banners();

		public bool Setup(string inConfigJson) { return true; }

		public void GetAppLifecycleManager() { }

		public IPsdkRewardedAds GetRewardedAdsService() { return _RewardedAds; }

		public IPsdkBanners GetBannersService() { return _Banners; }

		class RewardedAds : IPsdkRewardedAds
		{
			public bool IsAdReady() { return TestRewardedAdReady; }

			public void ShowAd()
			{
				PsdkRewardedAdsListnerService listener = PsdkRewardedAdsListnerService.Instance;
				if (TestRewardedAdReady)
					listener.RaisePlayed();
				else
					listener.RaiseNotReady();
			}
		}

		/// <summary>A banner shows only when one is loaded (never, unless a test says so).</summary>
		class Banners : IPsdkBanners
		{
			bool _IsActive;
			public void Show() { _IsActive = TestBannerReady; }
			public void Hide() { _IsActive = false; }
			public bool IsActive() { return _IsActive; }
		}
	}

	/// <summary>The rewarded-ad answers, as events.</summary>
	public class PsdkRewardedAdsListnerService
	{
		static PsdkRewardedAdsListnerService _Instance;
		public static PsdkRewardedAdsListnerService Instance { get { return _Instance ?? (_Instance = new PsdkRewardedAdsListnerService()); } }

		/// <summary>A new listener, with none of the handlers the game attached.</summary>
		internal static void ResetStandIn() { _Instance = null; }

		public event Action adIsReadyEvent;
		public event Action adIsNotReadyEvent;
		public event Action adWillShowEvent;
		public event Action adShouldRewardEvent;
		public event Action adShouldNotRewardEvent;
		public event Action adDidCloseEvent;

		internal void RaiseNotReady()
		{
			if (adIsNotReadyEvent != null) adIsNotReadyEvent();
		}

		internal void RaisePlayed()
		{
			if (adWillShowEvent != null) adWillShowEvent();
			if (adShouldRewardEvent != null) adShouldRewardEvent();
			if (adDidCloseEvent != null) adDidCloseEvent();
		}
	}
}
