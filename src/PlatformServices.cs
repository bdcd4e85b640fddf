/*
 * Builds one shared set of platform service managers on first access and wires each manager to the
 * providers for the store this build targets. The constructor creates every manager first. The
 * switch on the configured app store then chooses the sign-in, leaderboard, achievement,
 * cloud-save, purchase and ad providers. Stores without a matching case, and the China store when
 * not on Android, fall back to a default sign-in provider and the base purchase manager. That
 * fallback leaves the leaderboard, achievement, cloud-save and ad managers with no providers.
 */
using UnityEngine;

internal class PlatformServices
{
	private static PlatformServices _Instance;

	private PlatformServices ()
	{
		LeaderboardManager = new LeaderboardManager ();
		AchievementManager = new AchievementManager ();
		CloudSaveManager = new CloudSaveManager ();
		SocialServicesManager = new SocialServicesManager ();
		Ads = new Ads ();
		
		// This social provider is added before the switch, so it is registered whichever store is
		// chosen.
		SocialServicesManager.AddProvider (RaldaZoManager.Instance);
		
		switch (VersionInfo.Instance.PlatformAppStore) {
		case PlatformAppStore.GooglePlayStore:
			SignInManager = new PlatformSignInManager (NSEGPGSManager.Instance);
			
			SocialServicesManager.AddProvider (NSEGPGSManager.Instance);
			
			NSEGPGSManager.Instance.DefaultLeaderboardName = MaxAxeGame.ScoreLeaderboardName;
			LeaderboardManager.AddProvider (NSEGPGSManager.Instance);
			AchievementManager.AddProvider (NSEGPGSManager.Instance);
			CloudSaveManager.SetCloudSaveProvider (NSEGPGSManager.Instance);
			
			IAPManager = new IAPManagerGoogle ();
			// With the constant set to true, the check rests on the Android platform alone; off
			// Android, only the NORVEVOChartboost static and more-apps providers are added.
			const bool haveVideoAds = true;
			if (Application.platform == RuntimePlatform.Android && haveVideoAds) {
				Ads.AddVideoAdProvider (NSEPSDK.Instance);
				Ads.AddBannerAdProvider (NSEPSDK.Instance);
			}
			Ads.AddStaticAdProvider (NORVEVOChartboost.Instance);
			Ads.AddMoreAppsProvider (NORVEVOChartboost.Instance);
			
			break;
		// This case uses the same game-services wiring as the Google Play case, but with the base
		// IAPManager and no ad providers.
		case PlatformAppStore.BemobiAppStore:
			SignInManager = new PlatformSignInManager (NSEGPGSManager.Instance);
			
			SocialServicesManager.AddProvider (NSEGPGSManager.Instance);
			
			NSEGPGSManager.Instance.DefaultLeaderboardName = MaxAxeGame.ScoreLeaderboardName;
			LeaderboardManager.AddProvider (NSEGPGSManager.Instance);
			AchievementManager.AddProvider (NSEGPGSManager.Instance);
			CloudSaveManager.SetCloudSaveProvider (NSEGPGSManager.Instance);
			
			IAPManager = new IAPManager();
			break;
		// Unlike the two cases above, no social provider is registered here beyond the one added
		// before the switch, and two static ad providers are added.
		case PlatformAppStore.AmazonAppStore:
			SignInManager = new PlatformSignInManager (NORVEVOGameCircleManager.Instance);
			
			NORVEVOGameCircleManager.Instance.DefaultLeaderboardName = MaxAxeGame.ScoreLeaderboardName;
			LeaderboardManager.AddProvider (NORVEVOGameCircleManager.Instance);
			AchievementManager.AddProvider (NORVEVOGameCircleManager.Instance);
			CloudSaveManager.SetCloudSaveProvider (NORVEVOGameCircleManager.Instance);
			
			IAPManager = new IAPManagerAmazon ();
			if (Application.platform == RuntimePlatform.Android) {
				Ads.AddVideoAdProvider (NSEPSDK.Instance);
				Ads.AddBannerAdProvider (NSEPSDK.Instance);
			}
			Ads.AddStaticAdProvider (NORVEVOAmazonAds.Instance);
			Ads.AddStaticAdProvider (NORVEVOChartboost.Instance);
			Ads.AddMoreAppsProvider (NORVEVOChartboost.Instance);
			break;
		case PlatformAppStore.ChinaStore:
			if (Application.platform == RuntimePlatform.Android) {
				SignInManager = new PlatformSignInManager (NORVEVOChinaGameServicesManager.Instance);
				
				NORVEVOChinaGameServicesManager.Instance.DefaultLeaderboardName = MaxAxeGame.ScoreLeaderboardName;
				LeaderboardManager.AddProvider (NORVEVOChinaGameServicesManager.Instance);
				AchievementManager.AddProvider (NORVEVOChinaGameServicesManager.Instance);
				CloudSaveManager.SetCloudSaveProvider (NORVEVOChinaGameServicesManager.Instance);
				
				IAPManager = new IAPManagerChina ();
				Ads.AddVideoAdProvider (NORVEVOChinaAds.Instance);
				Ads.AddStaticAdProvider (NORVEVOChinaAds.Instance);					
			} else {
				SetupDefultEditorProviders();
			}
			break;
		default:
			SetupDefultEditorProviders();
			break;
		}
	}
	
	/// <summary>
	/// The instance is created lazily on first read, so the constructor runs once and its provider
	/// choices are never rebuilt by this class.
	/// </summary>
	public static PlatformServices Instance {
		get {
			if (_Instance == null) {
				_Instance = new PlatformServices ();
			}
			return _Instance;
		}
	}
	
	public LeaderboardManager LeaderboardManager { get; private set; }
	
	public AchievementManager AchievementManager { get; private set; }

	public PlatformSignInManager SignInManager { get; private set; }
	
	public Ads Ads { get; private set; }
	
	public IAPManager IAPManager { get; private set; }
	
	public CloudSaveManager CloudSaveManager { get; private set; }

	public SocialServicesManager SocialServicesManager { get; private set; }
	
	public void EnsureLoaded ()
	{
		// Here for support.
		// When this function is first called,
		// the constructor runs to load up the instance.
	}
	
	/// <summary>
	/// Only sign-in and purchases get managers here, so leaderboards, achievements, cloud saves and
	/// ads keep no providers.
	/// </summary>
	private void SetupDefultEditorProviders()
	{
		SignInManager = new PlatformSignInManager (DefaultSocialServicesProvider.Instance);
		IAPManager = new IAPManager ();
	}
}
