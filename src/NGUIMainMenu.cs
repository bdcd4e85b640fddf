/*
 * Drives the main menu screen. Start does its setup only after Loader.LoadIfNotLoaded succeeds,
 * then branches on the stored MainMenuPurpose: it either jumps straight to the shop or share
 * screen, or builds the full menu. The full-menu path picks a layout container from the tutorial
 * stage, hooks the login-changed event, and sets a menu tutorial stage. CanDoButtonAction then
 * uses that stage to refuse every button except the one the tutorial allows. Each frame, Update
 * polls for a deferred login bonus, back-key presses and incoming cloud data, and OnDestroy
 * unhooks the delegates set up during Start.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System;
using System.Collections.Generic;

public class NGUIMainMenu : BaseMenu {
	/// <summary>
	/// Multiplier on top of the player's stored music level in StartMusic; a stored level of 0.8
	/// gives 0.8 × 0.65 = 0.52.
	/// </summary>
	[SerializeField]
	private float _MusicLevel = 0.65f;
	
	/// <summary>
	/// The MainMenuDisplayStyle setter activates the one container of these three that matches its
	/// value and hides the other two; SwitchToLoadingLabel hides all three.
	/// </summary>
	[SerializeField]
	private GameObject _FirstTimeContainer = null;
	[SerializeField]
	private GameObject _NoFacebookFirstTimeContainer = null;
	[SerializeField]
	private GameObject _NotFirstTimeContainer = null;
	/// <summary>
	/// Also acts as a guard in UpdateLayout: when unassigned, the layout is left as it is.
	/// </summary>
	[SerializeField]
	private UILabel _LoadingLabel = null;
	
	[SerializeField]
	[Header("Audio")]
	private AudioClip _Music = null;
	
	/// <summary>
	/// UpdateFacebookButton and UpdateInboxButton swap this button with the inbox button, depending
	/// on sign-in state and whether any messages were received.
	/// </summary>
	[SerializeField]
	[Header("Buttons")]
	private GameObject _BegForRezButton = null;
	[SerializeField]
	private GameObject _FacebookConnectButton = null;
	[SerializeField]
	private GameObject _InboxButton = null;
	/// <summary>
	/// Besides showing new mail, its presence gates UpdateFacebookButton and UpdateInboxButton;
	/// when it is unassigned, neither touches the social buttons.
	/// </summary>
	[SerializeField]
	private GameObject _InboxAlert = null;
	[SerializeField]
	private GameObject _EnvelopeIcon = null;
	[SerializeField]
	private GameObject _MoreAppsButton = null;
	/// <summary>
	/// Shown only when no menu tutorial stage is active; see InitPulsingPlayButton.
	/// </summary>
	[SerializeField]
	private GameObject _PulsingPlayButton = null;
	/// <summary>
	/// Its sprite comes from the sign-in provider, and its parent is hidden when the provider
	/// returns no sprite name outside the editor.
	/// </summary>
	[SerializeField]
	private UISprite _LeaderboardIcon = null;
	[SerializeField]
	private UILabel _FreeStuffLabel = null;
	
	/// <summary>
	/// All entries are deactivated in Start; the list must be assigned, because HideTestButtons
	/// reads its Count.
	/// </summary>
	[SerializeField]
	private List<GameObject> _TestButtons = null;
	
	/// <summary>
	/// Social
	/// </summary>
	[Header("Social")]
	[SerializeField]
	private MainMenuMultiplayer _MainMenuMultiplayer = null;

	/// <summary>
	/// Only one of the two leaderboard popups is used, chosen by the provider's DoesAllowSignOut in
	/// both InitPlatformSignInButton and DoLeaderboard.
	/// </summary>
	[SerializeField]
	private NGUILeaderboardPopupMenu _LeaderboardPopup = null;
	[SerializeField]
	private NGUILeaderboardPopupMenu _LeaderboardPopupNoSignout = null;

	/// <summary>
	/// Tutorial
	/// </summary>
	[Header("Tutorial")]
	[SerializeField]
	private UILabel _TutorialTextLabel = null;
	[SerializeField]
	private GameObject _BlackheartTutorialFinger = null;

	/// <summary>
	/// Set by InitAppropriateTutorial and cleared to None by DoMultiplayer; until Start reaches the
	/// MainMenu path it keeps the default None, so CanDoButtonAction allows every button.
	/// </summary>
	private MainMenuTutorialStage		_MainMenuTutorialStage;
	/// <summary>
	/// Becomes true only when the ad layer raises OnMoreAppsCached; back-key handling opens more
	/// apps only after that.
	/// </summary>
	private bool _HasMoreApps;
	/// <summary>
	/// Records that a back-key release opened more apps, so that a later back press while more apps
	/// is showing quits.
	/// </summary>
	private bool _DidPressBackToShowMoreApps;

	public bool _InboxObject { get; set; }

	void Start() {
		// When this returns false, nothing below runs and no delegates are registered.
		if( Loader.LoadIfNotLoaded() ) {
			AuthenticTimeKeeper.Instance.UpdateTimeFromServerIfNecessary();
			PlatformServices.Instance.Ads.SetShouldDisplayInterstitial(true);

			GameClock.Instance.IsPaused = false;
			MenuManager.Instance.SetOnlyMenu( this );

			PlatformServices.Instance.IAPManager.RefreshProductData( ItemManager.Instance.UpdatePricesOfIAPs );

			InitBaseMenu();
			InitMoreAppsButton();
			HideTestButtons();

			// The callback passed in pops the top menu without a transition; a true result skips
			// the purpose switch, so layout, tutorial and login events stay unset.
			if( MaxAxeCloudSaveUtils.ReceiveIncomingCloudData( () => MenuManager.Instance.PopMenu(MenuTransitionType.None) ) == true ) {
				//We just got new incoming cloud data, we have to go back to the settings menu for it to properly refresh.
				return;
			}

			// The Shop and Share paths reset the purpose to MainMenu themselves, so the next Start
			// of this menu takes the full MainMenu path.
			switch( PersistentPlayerData.Instance.MainMenuPurpose ) {
				case MainMenuPurpose.Shop:
					GoToShopImmediately();
					break;
				case MainMenuPurpose.Share:
					GoToShareImmediately();
					break;
				case MainMenuPurpose.MainMenu:
					MultiplayerManager.Instance.ClearMultiplayerMatch();
					if( Intro.HasPlayedIntro == true ) {
						StartMusic();
					}
					UpdateLayout();
					// Subscribed only on this path; OnDestroy removes it, and
					// HandleFacebookConnectSuccess removes it earlier after a successful connect.
					RaldaZoManager.Instance.OnLoginChanged += UpdateFacebookButton;
					_MainMenuMultiplayer.Init( this );
					InitPlatformSignInButton();
					if( LocalizationManager.Instance.IsAsian ) {
						AdjustForAsian();
					}
					_FreeStuffLabel.transform.parent.gameObject.SetActive( TuningVariables.Instance.ShouldShowFreeStuffMenu );
					// Must run before InitPulsingPlayButton, which reads the stage this sets.
					InitAppropriateTutorial();
					InitPulsingPlayButton();
					break;
			}
		}
	}

	private void HideTestButtons() {
		for ( int i = 0, count = _TestButtons.Count; i < count; i++) {
			_TestButtons[i].SetActive(false);
		}
	}

	private void InitMoreAppsButton() {
		// Starts hidden and only HandleMoreAppsCached reveals it, so it never appears when
		// ShouldShowMoreApps is false.
		_MoreAppsButton.SetActive(false);
		if( TuningVariables.Instance.ShouldShowMoreApps ) {
			PlatformServices.Instance.Ads.OnMoreAppsCached += HandleMoreAppsCached;
			PlatformServices.Instance.Ads.CacheMoreApps();
		}
	}

	private void HandleMoreAppsCached() {
		_HasMoreApps = true;
		_MoreAppsButton.SetActive(true);
	}

	private void InitPlatformSignInButton() {
		string spriteName = PlatformServices.Instance.SignInManager.Provider.GetIconSpriteName();
		// The button shows when the provider has an icon, and always in the editor, where the
		// sprite name may still be null.
		_LeaderboardIcon.transform.parent.gameObject.SetActive( (spriteName != null) || Application.isEditor );
		_LeaderboardIcon.spriteName = spriteName;

		// Only the popup matching the provider's sign-out support is initialised; the other is
		// still Reset in HandleTransitionComplete.
		if ( PlatformServices.Instance.SignInManager.Provider.DoesAllowSignOut )
		{
			_LeaderboardPopup.Init();
		}
		else
		{
			_LeaderboardPopupNoSignout.Init();
		}
	}

	private void InitPulsingPlayButton() {
		if ( _MainMenuTutorialStage == MainMenuTutorialStage.None) {
			_PulsingPlayButton.SetActive(true);
		} else {
			_PulsingPlayButton.SetActive(false);
		}
	}

	private void AdjustForAsian() {
		SharedUI.Instance.AdjustUILabelForAsian(_LoadingLabel, 0.7f);
		SharedUI.Instance.AdjustUILabelForAsian(_FreeStuffLabel, 0.7f);
		SharedUI.Instance.AdjustUILabelForAsian(_TutorialTextLabel, 0.7f);
	}

	public void ShowMessageFirstTimePostUpdate() {
		// Shown only when no menu transition is running and the player has gone past
		// TutorialStage.None.
		if( IsTransitioning == false && PersistentPlayerData.Instance.TutorialStage > TutorialStage.None ) {
			SharedUI.Instance.ShowNGUIPostUpdateMessage();
		}
	}

	/// <summary>
	/// At most one popup branch is taken per call. A changed version wins over the daily bonus,
	/// then new inbox messages, then the rez-give reminder, then the session-start ad; the
	/// ShouldShowAdOnMainMenu ad is checked separately before all of these.
	/// </summary>
	public void ShowMessageUponInitialBoot() {
		if( IsTransitioning == false ) {
			//Show static ad
			if( CheatManager.Instance.ShouldShowAdOnMainMenu ) {
				PlatformServices.Instance.Ads.ShowStaticAd("sessionStart");
			}

			if( PersistentPlayerData.Instance.LastVersionPlayed != VersionInfo.Instance.Version ) {
				// Acts only when CompareVersions returns -1 for the last played version against
				// "1.6.0"; LastVersionPlayed is not updated here.
				if( Utils.CompareVersions(PersistentPlayerData.Instance.LastVersionPlayed, "1.6.0") == -1 ) {
					ShowMessageFirstTimePostUpdate();

					if( PersistentPlayerData.Instance.GetItemStatus("HDSpecial") >= ItemStatus.Owned ) {
						PersistentPlayerData.Instance.ShowWelcomeBackShopTutorial = true;
					}
				}
			} else if( PersistentPlayerData.Instance.TutorialStage > TutorialStage.None ) {
				// A failed clock check pushes the error menu. A ready video, or video ads being
				// off, pushes the bonus popup now. Otherwise the flag below defers the popup until
				// Update sees the device online with a video available.
				if( Utils.IsEligibleForDailyLoginBonus() == true ) {
					if( Utils.IsClockCloseEnoughForDailyLoginBonus() == false ) {
						//The system clock is too far away from the server time.
						MenuManager.Instance.PushMenu("NGUI Login Bonus Error", MenuTransitionType.ScrollInFromRight);
					} else if( (PlatformServices.Instance.Ads.IsVideoAvailableForItem(ItemManager.Instance.GetItemByID("RuntimeCurrencyGiver")) == true) || (TuningVariables.Instance.IsVideoAdAllowed == false) ) {
						//Video is available	or ads are disabled, will still show	login	for soft currency though
						MenuManager.Instance.PushMenu("NGUI Login Bonus Popup", MenuTransitionType.ScrollInFromRight);
					} else {
						PersistentPlayerData.Instance.NeedsToShowDailyLoginBonus = true;
					}
				} else if( SocialMessageManager.Instance.NewMessageCount > 0 ) {
					InboxMenu menu = MenuManager.Instance.PushMenu("NGUI InboxMenu", MenuTransitionType.ScrollInFromRight) as InboxMenu;
					menu.CurrentTab = InboxMenu.Tabs.Inbox;
				} else if( PersistentPlayerData.Instance.IsTimeToShowRezGive() == true ) {
					//User hasn't done a beg or give for a while; show them the beg for rez info so they don't get bored of sending requests all the time.
					InboxMenu menu = MenuManager.Instance.PushMenu("NGUI InboxMenu", MenuTransitionType.ScrollInFromRight) as InboxMenu;
					menu.CurrentTab = InboxMenu.Tabs.GiveRez;
				} else if( PlatformServices.Instance.Ads.HasShownAdAtSessionStart == false ) {
					//Show static ad
					PlatformServices.Instance.Ads.HasShownAdAtSessionStart = true;
					// The flag is set before the call, so later calls skip this branch even if the
					// probability roll shows no ad.
					PlatformServices.Instance.Ads.ShowStaticAdWithProbability( TuningVariables.Instance.ChanceOfAdAtSessionStart, "sessionStart", TuningVariables.Instance.DelayTillAdOnMainMenu, this );
				}
			}
		}
	}

	protected override void HandleTransitionComplete( bool inIsVisible ) {
		// Only the visible case matters: on returning to this menu, the combo offer is checked and
		// both leaderboard popups are reset.
		if( inIsVisible == true ) {
			ShowMessageUponReturnToMainMenu();
			_LeaderboardPopup.Reset();
			_LeaderboardPopupNoSignout.Reset();
		}
	}

	private void ShowMessageUponReturnToMainMenu() {
		//Show combo offer if applicable
		if( PersistentPlayerData.Instance.PlayerLevelIndex >= TuningVariables.Instance.MinLevelIndexForAds &&
		    PersistentPlayerData.Instance.IsTimeToShowComboOfferOnMainMenu() == true ) {
			SharedUI.Instance.ShowNGUIInstantComboPurchase();
		} 
	}
	
	/// <summary>
	/// Runs as the RefreshMessages callback. With no received messages, it replaces the inbox
	/// button with the beg-for-rez button. Otherwise it leaves the buttons alone and only drives
	/// the envelope: with 3 received but 0 new, the alert and tweens are off and the envelope's
	/// rotation snaps back to identity.
	/// </summary>
	private void UpdateInboxButton() {
		if( _InboxAlert ) {
			if( SocialMessageManager.Instance.RecievedMessages.Count <= 0 ) {
				_BegForRezButton.SetActive(true);
				_InboxButton.SetActive(false);
			} else if( _EnvelopeIcon != null ) {
				Debug.Log( "Message count: " + SocialMessageManager.Instance.NewMessageCount );
				bool isNewMessageAvailable = (SocialMessageManager.Instance.NewMessageCount > 0);
				_InboxAlert.SetActive( isNewMessageAvailable );

				TweenScale ts = _EnvelopeIcon.GetComponent<TweenScale>();
				if( ts != null ) {
					ts.enabled = isNewMessageAvailable;
				}

				TweenRotation tr = _EnvelopeIcon.GetComponent<TweenRotation>();
				if( tr != null ) {
					tr.enabled = isNewMessageAvailable;
				}

				if( isNewMessageAvailable == false ) {
					// Disabling the rotation tween leaves the envelope at whatever angle it had,
					// so it is reset to upright here.
					_EnvelopeIcon.transform.localRotation = Quaternion.identity;
				}
			}
		}
	}
	
	void OnDestroy() {
		// Mirrors Start, which registers these only after loading; removing a delegate that was
		// never added does nothing.
		if ( Loader.HasLoaded ) {
			RaldaZoManager.Instance.OnLoginChanged -= UpdateFacebookButton;
			PlatformServices.Instance.Ads.OnMoreAppsCached -= HandleMoreAppsCached;
			_MainMenuMultiplayer.UnregisterDelegates();
		}
	}

	public override void Update() {
		base.Update();
		LocalNotificationManager.Instance.Update();
		// Picks up the bonus deferred by ShowMessageUponInitialBoot once the device is online and
		// a video is ready for the currency item.
		if( PersistentPlayerData.Instance.NeedsToShowDailyLoginBonus == true && 
			Application.internetReachability != NetworkReachability.NotReachable && 
			PlatformServices.Instance.Ads.IsVideoAvailableForItem( ItemManager.Instance.GetItemByID("RuntimeCurrencyGiver") ) == true ) {
			//Good bonus is set, but menu is not showing, maybe they waited for the ad.
			MenuManager.Instance.PushMenu("NGUI Login Bonus Popup", MenuTransitionType.ScrollInFromRight);
		}

		// Only when static ad isn't showing
		if( IsTransitioning == false ) {
			// Back release and cloud-data polling are skipped while a static ad is up, but the
			// key-down check below still runs then.
			if( PlatformServices.Instance.Ads.IsStaticAdShowing == false ) {
				if( Input.GetKeyUp(KeyCode.Escape) == true ) {
					HandleBackReleased();
				}

				// Polled every frame; when new cloud data arrives, the callback pops this menu
				// with ScrollOffToRight.
				MaxAxeCloudSaveUtils.ReceiveIncomingCloudData( () => MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight) );
			} 

			// A back press quits only if an earlier back release opened more apps; see
			// HandleBackPressed.
			if( Input.GetKeyDown(KeyCode.Escape) == true ) {
				HandleBackPressed();
			}
		}
	}

	private void Quit() {
		Debug.Log( "Quit!" );
		// Ends the app by killing the current process instead of calling Application.Quit.
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}
	
	private void HandleBackPressed() {
		bool isMoreAppsShowing = PlatformServices.Instance.Ads.IsMoreAppsShowing;
		Debug.Log( "HandleBackPressed, _DidPressBackToShowMoreApps: " + _DidPressBackToShowMoreApps + " isMoreAppsShowing: " + isMoreAppsShowing );

		// More apps opened only through its button never sets the flag, so in that case a back
		// press does not quit here.
		if( isMoreAppsShowing == true && _DidPressBackToShowMoreApps == true ) {
			Quit();
		}
	}

	private void HandleBackReleased() {
		Debug.Log( "HandleBackReleased!" );
		// Tried in order: the ad layer consumes the back key first, then cached and hidden more
		// apps is opened, and only otherwise does the app quit.
		if( PlatformServices.Instance.Ads.HandleBackButton() == true ) {
		    // Ads close themselves
		} else if( _HasMoreApps == true && PlatformServices.Instance.Ads.IsMoreAppsShowing == false ) {
			// GoToMoreApps still checks CanDoButtonAction, so during a transition or tutorial
			// stage this flag is set even though nothing opens.
			_DidPressBackToShowMoreApps = true;
			GoToMoreApps();
		} else {
			// Quit
			Quit();
		}
	}

	public void UpdateLayout() {
		// Players at or past the Blackheart tutorial stage get the returning layout and refreshed
		// social buttons; earlier players get FirstTimeWithoutFacebook whether signed in or not.
		// Also used to restore the menu after a failed multiplayer start or social login.
		if( _LoadingLabel ) {
			_LoadingLabel.gameObject.SetActive(false);
			if( PersistentPlayerData.Instance.TutorialStage >= TutorialStage.Blackheart ) {
				MainMenuDisplayStyle = MainMenuDisplayStyle.NotFirstTime;
				UpdateFacebookButton();
			} else {
				if( RaldaZoManager.Instance.IsSignedIn == true ) {
					MainMenuDisplayStyle = MainMenuDisplayStyle.FirstTimeWithoutFacebook;   // first time with fb doesn't exist anymore
				} else {
					MainMenuDisplayStyle = MainMenuDisplayStyle.FirstTimeWithoutFacebook;	
				}
			}
		}
	}
	
	/// <summary>
	/// Setter-only; a value matching none of the three styles hides every container.
	/// </summary>
	private MainMenuDisplayStyle MainMenuDisplayStyle {
		set {
			Debug.Log( "Showing MainMenuDisplayStyle: " + value );
			_FirstTimeContainer.gameObject.SetActive( value == MainMenuDisplayStyle.FirstTimeWithFacebook );
			_NoFacebookFirstTimeContainer.gameObject.SetActive( value == MainMenuDisplayStyle.FirstTimeWithoutFacebook );
			_NotFirstTimeContainer.gameObject.SetActive( value == MainMenuDisplayStyle.NotFirstTime );
		}
	}
	
	private void UpdateFacebookButton() {
		// When signed out, the connect button shows only if supported, and both social buttons are
		// hidden. When signed in, the inbox button shows and RefreshMessages later calls
		// UpdateInboxButton, which may swap it for beg-for-rez; the alert stays off until then.
		if( _InboxAlert ) {
			_InboxAlert.SetActive(false);
			if( RaldaZoManager.Instance.IsSignedIn == false ) {
				_FacebookConnectButton.SetActive(RaldaZoManager.Instance.IsFacebookSupported);
				_BegForRezButton.SetActive(false);
				_InboxButton.SetActive(false);
			} else {
				_InboxButton.SetActive(true);
				_FacebookConnectButton.SetActive(false);
				SocialMessageManager.Instance.RefreshMessages( UpdateInboxButton );
			}
		}
	}
	
	private void GoToShopImmediately() {
		// Reset first so that the next Start of this menu does not redirect to the shop again.
		PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.MainMenu;
		
		// The camera move is skipped when the main camera lacks the transition component; the shop
		// is pushed either way.
		CameraTransitionManager ctm = Camera.main.GetComponent<CameraTransitionManager>();
		if( ctm ) {
			ctm.TransitionToPosition("DefaultShop");
		}
		ShopMenuNGUI menu = (ShopMenuNGUI)MenuManager.Instance.PushMenu("NGUIShopMenu", MenuTransitionType.None);
		// False here, whereas DoPlay sets it to true when it opens the shop from this menu.
		menu.CameFromMainMenu = false;
	}
	
	private void GoToShareImmediately() {
		PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.MainMenu;
		MenuManager.Instance.PushMenu("ShareMenu", MenuTransitionType.None);
	}
	
	public void DoTestMenu() {
		MenuManager.Instance.PushMenu("NGUI WrapUp Menu", MenuTransitionType.ScrollInFromLeft);
	}
	
	public void GoToShareMenu() {
		PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.MainMenu;
		MenuManager.Instance.PushMenu("ShareMenu", MenuTransitionType.ScrollInFromLeft);
	}
	
	public void GoToSettingsMenu() {
		if( CanDoButtonAction() ) {
			MenuManager.Instance.PushMenu("SettingsMenu", MenuTransitionType.ScrollInFromRight);
			// The camera is disabled after pushing, for both the settings and tilt menus.
			MenuManager.Instance.DisableCamera();
		}
	}
	
	public void GoToTiltMenu() {
		if( CanDoButtonAction() ) {
			MenuManager.Instance.PushMenu("TiltMenu", MenuTransitionType.ScrollInFromRight);
			MenuManager.Instance.DisableCamera();
		}
	}
	
	public void GotoGuide() {
		// Also allowed during the Blackheart tutorial stage; the tutorial is marked seen and saved
		// before the Book scene starts loading asynchronously.
		if( CanDoButtonAction(MainMenuTutorialStage.Blackheart) ) {
			SwitchToLoadingLabel();
			if( PersistentPlayerData.Instance.IsReadyForBlackheartTutorial == true ) {
				PersistentPlayerData.Instance.HasSeenBlackheartTutorial = true;
				PersistentPlayerData.Instance.Save();
			}
			Application.LoadLevelAsync("Book");
		}
	}

	public void GoToMissionMenu() {
		if( CanDoButtonAction() ) {
			MenuManager.Instance.PushMenu("NGUIMissionUpdateMenu", MenuTransitionType.ScrollInFromLeft);
			// The camera is disabled only on platforms flagged as slow.
			if( PlatformInfoManager.Instance.IsPlatformSlow == true ) {
				MenuManager.Instance.DisableCamera();
			}
		}
	}

	public void GoToFree() {
		if( CanDoButtonAction() ) {
			MenuManager.Instance.PushMenu("NGUI Free Stuff Popup", MenuTransitionType.ScrollInFromRight);
		}
	}

	public void GoToMoreApps() {
		if( CanDoButtonAction() ) {
			PlatformServices.Instance.Ads.ShowMoreApps();
		}
	}
	
	public void DoInboxButton() {
		if( CanDoButtonAction() ) {
			InboxMenu menu = (InboxMenu)MenuManager.Instance.PushMenu("NGUI InboxMenu", MenuTransitionType.ScrollInFromRight);
			menu.CurrentTab = InboxMenu.Tabs.Inbox;
		}
	}

	public void DoAddRezMenu() {
		if( CanDoButtonAction() ) {
			InboxMenu menu = (InboxMenu)MenuManager.Instance.PushMenu("NGUI InboxMenu", MenuTransitionType.ScrollInFromRight);
			menu.CurrentTab = InboxMenu.Tabs.RequestRez;
		}
	}
	
	private void DoPlaySaga() {
		if( CanDoButtonAction() ) {
			if( PersistentPlayerData.Instance.TutorialStage == TutorialStage.None ) {
				SagaManager.Instance.StartSagaLevel(SagaManager.Instance.SagaLevels[0]);
			} else {
				MenuManager.Instance.PushMenu("SagaLevelSelectMenu", MenuTransitionType.ScrollInFromRight);
			}
		}
	}
	
	public void DoTestMammoth() {
		if( CanDoButtonAction() ) {
			StartLevelManager.Instance.StartGame("Start_Mammoth");
		}
	}
	
	public void DoMultiplayer() {
		// Also allowed during the Multiplayer tutorial stage.
		if( CanDoButtonAction(MainMenuTutorialStage.Multiplayer) ) {
			if( Application.internetReachability == NetworkReachability.NotReachable ) {
				SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("No Internet Connection!"),
				                                      LM.Localize("You must be connected to the Internet"),
				                                      "Okay",
				                                      HandleNoConnectivity);
			} else {
				// Clearing the stage here lets every other button work again after the player
				// takes the multiplayer tutorial step while online.
				_MainMenuTutorialStage = MainMenuTutorialStage.None;
				// The loading label and multiplayer UI appear only when the helper returns true;
				// TryToPlayMultiplayerGame receives the outcome.
				if(_MainMenuMultiplayer.HandleMultiplayerButtonPressed()){
					SwitchToLoadingLabel();
					MultiplayerManager.Instance.ShowUI(TryToPlayMultiplayerGame);
				}
			}
		}
	}
	
	public void DoPlay() {
		if( CanDoButtonAction() ) {
			// Players before the Blackheart stage go straight into the first level with a null
			// level name; later players go to the shop with a camera move.
			if( PersistentPlayerData.Instance.TutorialStage < TutorialStage.Blackheart ) {
				// Play the first level!
				SwitchToLoadingLabel();
				StartLevelManager.Instance.StartGame(null);
			} else {
				CameraTransitionManager ctm = Camera.main.GetComponent<CameraTransitionManager>();
				if( ctm ) {
					ctm.TransitionToPosition("DefaultShop");
				}
				ShopMenuNGUI menu = (ShopMenuNGUI)MenuManager.Instance.PushMenu("NGUIShopMenu", MenuTransitionType.None);
				menu.CameFromMainMenu = true;
			}
		}
	}

	public void DoLeaderboard() {
		if ( CanDoButtonAction() ) {

			if ( !PlatformServices.Instance.SignInManager.Provider.IsSignedIn )
			{
				Debug.Log( "Platform is " + VersionInfo.Instance.PlatformAppStore );
			}

			// In the editor the popup opens without sign-in. Otherwise a signed-out player is sent
			// to SignIn when the provider allows it, or to a manual sign-in request when it does
			// not.
			if (Application.isEditor || PlatformServices.Instance.SignInManager.Provider.IsSignedIn == true) {
			
				if ( PlatformServices.Instance.SignInManager.Provider.DoesAllowSignOut )
				{
					_LeaderboardPopup.Show();
				}
				else
				{
					_LeaderboardPopupNoSignout.Show();
				}
			}
			else if( PlatformServices.Instance.SignInManager.Provider.DoesAllowSignIn )
			{
				PlatformServices.Instance.SignInManager.Provider.SignIn();
			}
			else
			{
				//Only manual sign in (via os provider) is supported on this platform.
				PlatformServices.Instance.SignInManager.Provider.ShowManualSignInRequest();
			}
		}
	}

	public void PromptToConnectToFacebook() {
		if( CanDoButtonAction() ) {
			if( Application.internetReachability == NetworkReachability.NotReachable ) {
				SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("No Internet Connection!"),
				                                      LM.Localize("You must be connected to the Internet"),
				                                      "Okay",
				                                      HandleNoConnectivity);
			}
			else {
				SharedUI.Instance.NGUIPromptToConnectToFacebook();
			}
		}
	}

	public void SwitchToLoadingLabel() {
		// Hides the containers directly instead of through MainMenuDisplayStyle; UpdateLayout
		// undoes this.
		_FirstTimeContainer.SetActive(false);
		_NotFirstTimeContainer.SetActive(false);
		_NoFacebookFirstTimeContainer.SetActive(false);
		_LoadingLabel.text = LM.Localize("Loading");
		_LoadingLabel.gameObject.SetActive(true);
	}
	
	public void TryToPlayMultiplayerGame( bool inDidSuceed ) {
		Debug.Log( "Tried to play multiplayer...did succeed? " + inDidSuceed );
		// On success, DoPlay still passes through CanDoButtonAction, so a transition in progress
		// can stop it.
		if( inDidSuceed == true ) {
			DoPlay();
		} else {
			UpdateLayout();
		}
	}
	
	public void ConnectToFacebook() {
		Debug.Log("Doing first time connect to facebook!");
		SwitchToLoadingLabel();
		// Exactly one of the success or fail handlers is expected to restore the menu after the
		// loading label.
		RaldaZoManager.Instance.LoginWithPermissions( RaldaZoManager.DesiredReadPermissions, RaldaZoManager.DesiredPostPermissions, HandleFacebookConnectSuccess, HandleFacebookConnectFail );
	}
	
	private void HandleNoConnectivity(int inOption, NGUIPopupMenu inPopupMenu) {
	}
	
	private void HandleFacebookConnectSuccess() {
		Debug.Log("Facebook Connect Success!");
		// After this, login changes no longer refresh the social buttons for the rest of this
		// menu's life.
		RaldaZoManager.Instance.OnLoginChanged -= UpdateFacebookButton;
		DoPlay();
	}
	
	private void HandleFacebookConnectFail( string inError ) {
		Debug.Log("Facebook Connect Error: " + inError);
		UpdateLayout();
	}

	public void StartMusic() {
		// Plays at the stored music level multiplied by _MusicLevel.
		UIAudioManager.Instance.PlayMusic( _Music, PersistentPlayerData.Instance.MusicLevel * _MusicLevel, 0.25f );
	}

	public void DoTickle() {
		// Does nothing when no Intro instance exists.
		if( Intro.Instance ) {
			Intro.Instance.PlayerMannequin.PlayFlourish( "Tickle" );
		}
	}

	#region Tutorial
	/// <summary>
	/// Clears the tutorial text and finger first. If the player is ready for both tutorials, the
	/// multiplayer one wins, and with neither ready the stage is None.
	/// </summary>
	private void InitAppropriateTutorial() {
		SetTutorialText(null);
		_BlackheartTutorialFinger.gameObject.SetActive(false);
		if( PersistentPlayerData.Instance.IsReadyForMultiplayerTutorial == true ) {
			_MainMenuTutorialStage = MainMenuTutorialStage.Multiplayer;
			_MainMenuMultiplayer.ShowMultiplayerTutorial();
		} else if( PersistentPlayerData.Instance.IsReadyForBlackheartTutorial == true ) {
			_MainMenuTutorialStage = MainMenuTutorialStage.Blackheart;
			EnableBlackheartTutStuff();
		} else {
			_MainMenuTutorialStage = MainMenuTutorialStage.None;
		}
	}

	/// <summary>
	/// Example: during the Blackheart stage, DoPlay passes None, which differs from the stage, so
	/// the wrong-button clip plays and false is returned; GotoGuide passes Blackheart and goes
	/// through.
	/// </summary>
	private bool CanDoButtonAction( MainMenuTutorialStage inAllowedTutorialStage = MainMenuTutorialStage.None ) {
		if( IsOkayToDoButtonAction == false ) {
			return false;
		}
		if( _MainMenuTutorialStage != MainMenuTutorialStage.None && _MainMenuTutorialStage != inAllowedTutorialStage ) {
			UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.TutorialWrongButtonClip );
			return false;
		}
		
		return true;
	}

	public void SetTutorialText( string inText ) {
		GameObject tutorialTextContainer = _TutorialTextLabel.transform.parent.gameObject;
		// A null or empty text hides the whole text container rather than showing an empty label.
		if( string.IsNullOrEmpty(inText) == false ) {
			tutorialTextContainer.SetActive( true );
			_TutorialTextLabel.text = inText;
		} else {
			tutorialTextContainer.SetActive( false );
		}
	}

	public void EnableBlackheartTutStuff() {
		// InitAppropriateTutorial turns both the finger and the text off again on the next Start.
		_BlackheartTutorialFinger.gameObject.SetActive( true );
		SetTutorialText( LM.Localize("BlackheartTut") );
	}
	#endregion
}
