/*
 * Boots the game from a dedicated loader scene. It settles where backend data comes from, then
 * waits for a backend download to finish or time out. It then brings up the game's singleton
 * services spread across frames, and finally loads the main menu scene asynchronously. Start
 * begins a production load at once, and the on-screen source menu is drawn only while no load has
 * begun. LoadData sets the static HasLoaded and hands off to InitOneTimeThingsAndRun, whose steps
 * rely on earlier ones, such as player data being loaded before the volume and skin are read.
 * Other scripts use LoadIfNotLoaded to request this scene when they start without it.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour {
  /// <summary>
  /// Becomes true as soon as any LoadData run begins; OnGUI draws the data-source buttons only
  /// while it is false.
  /// </summary>
  private bool _HasSelectedDataSource = false;

  [SerializeField] private SpinnyLoadingAxe _SpinnyLoadingAxe;
  [SerializeField] private UILabel _LoadingLabel;

	/// <summary>
	/// Set at the end of LoadData, before InitOneTimeThingsAndRun runs its steps, so true means
	/// backend data is settled but not that every later service is ready.
	/// </summary>
	public static bool HasLoaded { get; private set; }
	/// <summary>
	/// Set in Start, so LoadIfNotLoaded requests the loader scene only until a Loader instance has
	/// started.
	/// </summary>
	private static bool _HasStartedLoading = false;

	// Use LoadIfNotLoaded for scripts executing in the Awake
	// function to make sure the dependencies are finished loading
	// before they can load themselves and be done
	public static bool LoadIfNotLoaded() {
		// Returns false whenever HasLoaded is not yet set; the scene request is made only when no
		// Loader has started.
		if ( HasLoaded == false )
		{
			if ( _HasStartedLoading == false )
			{
				Debug.Log( "Loading loader level..." );

				Application.LoadLevel( "Loader" );
			}

			return false;
		}
		else
		{
			return true;
		}
	}

  // Init
  void Awake() {
    NORVEVOCrashlytics.Init( "YOUR_CRASHLYTICS_API_KEY" );
    NORVEVOCrashlytics.Log( "Initting version: " + VersionInfo.Instance.AllData );

    // The label stays blank until Start sets it; after that Update keeps rewriting it from the
    // backend status.
    _LoadingLabel.text = string.Empty;

    OnscreenLog.InstallExceptionHandler();
    MultiplayerManager.Instance.EnsureLoaded();
  }

	void Start() {
    // Marks loading as begun before anything else, so later LoadIfNotLoaded calls do not request
    // the loader scene again.
    _HasStartedLoading = true;
    _LoadingLabel.text = "Loading...";

    // Production is the default source; the buttons in OnGUI can choose another and start their
    // own LoadData.
    CachedBackendDataManager.Instance.BackendDataLocation = BackendDataLocation.Production;
    StartCoroutine( LoadData( true ) );

    // With the cheat flag set, a second LoadData that skips the backend check is started as well.
    if ( CheatManager.Instance.ShouldLoaderJustUseWhatsLocal ) {
      _LoadingLabel.text = "Loading...";
      StartCoroutine( LoadData( false ) );
    }
  }

  void OnGUI() {
    if ( !_HasSelectedDataSource ) {
      // Lays the buttons out on a 640 by 960 reference canvas: on a 1280 by 1920 screen both scale
      // factors are 2, so the button at (50, 100) sized 200 lands at (100, 200) sized 400.
      GUI.matrix = Matrix4x4.Scale( new Vector3( Screen.width / 640.0f, Screen.height / 960.0f, 1.0f ) );
      if ( GUI.Button(new Rect(50f, 100f, 200f, 200f), "Use Jenkins" ) ) {
        CachedBackendDataManager.Instance.BackendDataLocation = BackendDataLocation.Jenkins;
        StartCoroutine( LoadData( true ) );
      }

      if ( GUI.Button(new Rect(400f, 100f, 200f, 200f), "Use Production" ) ) {
        CachedBackendDataManager.Instance.BackendDataLocation = BackendDataLocation.Production;
        StartCoroutine( LoadData( true ) );
      }

      // Starts loading without any backend download, going straight to the one-time setup.
      if ( GUI.Button(new Rect(50f, 350f, 200f, 200f), "Use Whatever's local" ) ) {
        _LoadingLabel.text = "Loading...";
        StartCoroutine( LoadData( false ) );
      }

      // Purging starts no load, so the menu stays up for another choice.
      if ( GUI.Button(new Rect(400f, 350f, 200f, 200f), "PURGE CACHE!" ) ) {
        CachedBackendDataManager.Instance.Purge();
      }

      GUI.Label( new Rect( 0.0f, 700.0f, 400.0f, 24.0f ), "ID: " + PersonalIdentifier.Instance.UniqueID );
    }
  }

  void Update() {
    // Statuses other than Loading and Loaded leave the label as it was; while loading, file 3 of
    // 10 shows as Updating...3/10.
    switch ( CachedBackendDataManager.Instance.BackendUpdateStatus ) {
      case BackendUpdateStatus.Loading:
        _LoadingLabel.text = string.Format( "Updating...{0}/{1}", CachedBackendDataManager.Instance.DownloadingFileNum, CachedBackendDataManager.Instance.MaxFileNum );
        break;
      case BackendUpdateStatus.Loaded:
        _LoadingLabel.text = "Loading...";
        break;
    }
  }

  /// <summary>
  /// Runs the backend phase and then hands off to the one-time setup; with inShouldCheckBackend
  /// false it skips the download and waits only the single frame below.
  /// </summary>
  IEnumerator LoadData( bool inShouldCheckBackend ) {
    _HasSelectedDataSource = true;

    if ( _SpinnyLoadingAxe != null ) {
      _SpinnyLoadingAxe.gameObject.SetActive( true );
    }

    if ( inShouldCheckBackend ) {
      // The download runs as its own coroutine; the loop below only watches its status.
      StartCoroutine( CachedBackendDataManager.Instance.DownloadData() );
      // Polls twice a second until the download leaves Loading or the time since level load passes
      // ExpectedEndTime, whichever comes first.
      while ( Time.timeSinceLevelLoad < CachedBackendDataManager.Instance.ExpectedEndTime && CachedBackendDataManager.Instance.BackendUpdateStatus == BackendUpdateStatus.Loading ) {
        Debug.Log( "Waiting..." );
        yield return new WaitForSeconds( 0.5f );
      }

      // Only a finished download is committed; a timeout while still Loading, or any other status,
      // is aborted, and loading continues either way.
      if ( CachedBackendDataManager.Instance.BackendUpdateStatus == BackendUpdateStatus.Loaded ) {
        CachedBackendDataManager.Instance.CommitUpdatedBackendFiles();
        Debug.Log( "Done loading backend data sucessfully at " + Time.timeSinceLevelLoad );
      } else {
        Debug.Log( "Aborted loading backend data at " + Time.timeSinceLevelLoad );
        CachedBackendDataManager.Instance.AbortLoad();
      }
    }

    // Waits one frame before flagging HasLoaded and starting the setup chain.
    yield return null;

    HasLoaded = true;
    StartCoroutine( InitOneTimeThingsAndRun() );
  }

	void LogTagged(string inS)
	{
		Debug.Log( "Loader.InitOneTimeThingsAndRun: " + inS );
	}

	/// <summary>
	/// Brings up services in a fixed order, yielding a frame between most steps so the work is
	/// spread out; each step is bracketed by tagged log lines.
	/// </summary>
	IEnumerator InitOneTimeThingsAndRun() {
		LogTagged("Starting to init one time things...!");

		// MarkDuration is called after each step with its name and UpdateStartTime right after
		// each yield; the collected log is printed near the end.
		SequenceProfiler sp = new SequenceProfiler();

		CheatManager.Instance.EnsureLoaded();
		sp.MarkDuration( "CheatManager.Instance.EnsureLoaded" );

		DataSigner.Instance.EnsureLoaded();
		sp.MarkDuration( "DataSigner.Instance.EnsureLoaded" );

		AuthenticTimeKeeper.Instance.EnsureLoaded();
		sp.MarkDuration( "AuthenticTimeKeeper.Instance.EnsureLoaded" );
    
    TiltController.Instance.IsGyroEnabled = true;
    sp.MarkDuration( "TiltController.Instance.IsEnabled" );

		yield return null;
		sp.UpdateStartTime();

		// Player data must be loaded here, before the audio volume and player skin are read
		// further down.
		PersistentPlayerData.Instance.EnsureLoaded();
		sp.MarkDuration( "PersistentPlayerData.Instance.EnsureLoaded" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("about to init platform services...!");

		// Platform services come before the cloud save, sign-in, ads, leaderboard and purchase
		// steps, which all reach through PlatformServices.Instance.
		PlatformServices.Instance.EnsureLoaded();

		LogTagged("finished platform services");

		sp.MarkDuration( "PlatformServices.Instance.EnsureLoaded()" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("about to init CloudSaveManager...!");

		PlatformServices.Instance.CloudSaveManager.StartLoadingData();

		LogTagged("done initting CloudSaveManager...!");

		sp.MarkDuration( "PlatformServices.Instance.CloudSaveManager.LoadData" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("signing in to social provider");

		SingInToPlatformSocialProvider();

		LogTagged("done callign signin...");

		sp.MarkDuration( "SingInToPlatformSocialProvider" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("adjusting for slowness");

		AdjustForSlowness();

		LogTagged("done adjusting");

		sp.MarkDuration( "AdjustForSlowness" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("setting up GameplayVideoManager");

		GameplayVideoManager.Instance.SetEnabled( true );

		LogTagged("done setting up GameplayVideoManager");

		sp.MarkDuration( "GamePlayVideoManager.Instance.SetEnabled( true )" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("Warming up all shaders");

		Shader.WarmupAllShaders();

		LogTagged("Done Warming up all shaders");

		sp.MarkDuration( "WarmupAllShaders" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("Analytics.Instance.SetUserId");

		// Uses the same unique ID that the data-source menu displays.
		Analytics.Instance.SetUserId( PersonalIdentifier.Instance.UniqueID );

		LogTagged("Analytics.Instance.SetUserId");

		sp.MarkDuration( "Analytics.Instance.SetUserId" );

    yield return null;
		sp.UpdateStartTime();

    LogTagged("PlatformServices.Instance.Ads.EnsureLoaded");

		PlatformServices.Instance.Ads.EnsureLoaded();

		LogTagged("Done PlatformServices.Instance.Ads.EnsureLoaded");

		sp.MarkDuration( "PlatformServices.Instance.Ads.EnsureLoaded" );

		yield return null;
		sp.UpdateStartTime();
		
		LogTagged("PlatformServices.Instance.LeaderboardManager.UpdateLeaderboard");

		PlatformServices.Instance.LeaderboardManager.UpdateLeaderboard( MaxAxeGame.ScoreLeaderboardName );

		LogTagged("Done PlatformServices.Instance.LeaderboardManager.UpdateLeaderboard");

		sp.MarkDuration( "PlatformServices.Instance.LeaderboardManager.UpdateLeaderboard" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("TileUniverse.Instance.EnsureLoaded");

		TileUniverse.Instance.EnsureLoaded();

		LogTagged("Done TileUniverse.Instance.EnsureLoaded");

		sp.MarkDuration( "TileUniverse.Instance.EnsureLoaded" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("LocalizationManager.Instance.EnsureLoaded");

		LocalizationManager.Instance.EnsureLoaded();

		LogTagged("Done LocalizationManager.Instance.EnsureLoaded");

		sp.MarkDuration( "LocalizationManager.Instance.EnsureLoaded" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("PoolingManager.Instance.EnsuredLoaded");

		PoolingManager.Instance.EnsuredLoaded();

		LogTagged("Done PoolingManager.Instance.EnsuredLoaded");

		sp.MarkDuration( "PoolingManager.Instance.EnsuredLoaded" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("LocalNotificationManager.Instance.EnsureLoaded");

		LocalNotificationManager.Instance.EnsureLoaded();

		LogTagged("Done LocalNotificationManager.Instance.EnsureLoaded");

		sp.MarkDuration( "LocalNotificationManager.Instance.EnsureLoaded" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("SharedUI.Instance.EnsureLoaded");

		SharedUI.Instance.EnsureLoaded();

		LogTagged("Done SharedUI.Instance.EnsureLoaded");

		sp.MarkDuration( "SharedUI.Instance.EnsureLoaded" );

		yield return null;
		sp.UpdateStartTime();

		LogTagged("TutorialTextManager.Instance.EnsureLoaded");

		TutorialTextManager.Instance.EnsureLoaded();

		LogTagged("Done TutorialTextManager.Instance.EnsureLoaded");

		sp.MarkDuration( "TutorialTextManager.Instance.EnsureLoaded" );

		yield return null;
		sp.UpdateStartTime();

		// Applies the saved sound effects level as the global volume.
		AudioListener.volume = PersistentPlayerData.Instance.SFXLevel;

		sp.MarkDuration( "AudioListener.volume" );

		LogTagged("PlatformServices.Instance.IAPManager.Init");

		// SharedUI was loaded a few steps earlier, so its purchase handler can be passed here.
		PlatformServices.Instance.IAPManager.Init( SharedUI.Instance.NGUIHandleOldPurchaseCompleted );

		LogTagged("PlatformServices.Instance.IAPManager.Init");

		sp.MarkDuration( "PlatformServices.Instance.IAPManager.Init" );

    yield return null;
		sp.UpdateStartTime();

    NGUILeaderboardPopupMenu.LoadOnStartup();

		LogTagged("checking on character skin...!");

		// A player with no skin yet is sent to the character picker, and the loading spinner and
		// label are hidden so they do not sit over it.
		if ( string.IsNullOrEmpty( PersistentPlayerData.Instance.PlayerSkin ) ) {
			MenuManager.Instance.PushMenu( "NGUI Intro Character Picker", MenuTransitionType.FadeIn );

			if ( _SpinnyLoadingAxe != null ) {
				_SpinnyLoadingAxe.gameObject.SetActive( false );
			}
			_LoadingLabel.gameObject.SetActive( false );
		}

		// Holds the chain, one frame at a time, until a skin has been stored; for a player who
		// already has a skin this loop does not run.
		while ( string.IsNullOrEmpty( PersistentPlayerData.Instance.PlayerSkin ) ) {
			yield return null;
		}

		LogTagged("starting to cache initial ads!");
			
		PlatformServices.Instance.Ads.CacheAllInitialAdsThatCantBeCachedAtStartup();

		LogTagged( sp.GetLog() );

		LogTagged("About to load main menu!");

		// The main menu loads asynchronously as the last step.
		Application.LoadLevelAsync("MainMenu");
  }

  void SingInToPlatformSocialProvider()
  {
    // Sign-in is skipped when the platform provides no sign-in manager.
    if ( PlatformServices.Instance.SignInManager != null)
    {
      PlatformServices.Instance.SignInManager.Provider.SignIn();
    }
  }

  void AdjustForSlowness() {
		// Devices not flagged as slow get quality level 1 and a 30 fps target; slow devices keep
		// their current quality and target 20 fps.
		if ( !PlatformInfoManager.Instance.IsPlatformSlow ) {
      QualitySettings.SetQualityLevel( 1 );
      Application.targetFrameRate = 30;
    } else {
      Application.targetFrameRate = 20;
    }
  }
} //Loader
