/*
 * Drives the end-of-level wrap-up screen. Start swaps in the level-specific stat display, gives it
 * this menu, spawns the leaderboard, and applies the IAP and social button rules. It then
 * subscribes to login, IAP-completion and currency-change events, which OnDestroy removes again.
 * Navigation buttons start hidden. ShowNavigationButtons stores the flag that UpdateSocialButtons
 * reads, so every social button depends on it. GoToNext first submits multiplayer results when a
 * match exists, then routes through the daily login bonus or straight to the shop scene. Most
 * button handlers act only when BaseMenu's IsOkayToDoButtonAction allows it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles how the wrap-up menu appears and how the level statistics populate the window.
/// </summary>
public class NGUIWrapUpMenu : BaseMenu
{
	//Menu UI.
	[SerializeField]
	private UILabel _Score = null;
	[SerializeField]
	private UILabel _Gold = null;
	[SerializeField]
	private GameObject _GetGoldButton = null;
	[SerializeField]
	private GameObject _GoldDoublerDisplay = null;
	[SerializeField]
	private UILabel _Blingonite = null;
	[SerializeField]
	private UILabel _RezTokens = null;
	[SerializeField]
	private ShopHintPopup _ShopHintPopupPrefab = null;

	[SerializeField]
	private NGUILeaderboard _LeaderboardPrefab;
	private NGUILeaderboard _Leaderboard;

	//Replaced with the appropriate level stat display.
	[SerializeField]
	private UIWidgetReplacer _StatDisplayReplacer;

	//Fun stuff.
	[Header("Celebration")]
	[SerializeField]
	private GameObject _FunfettiPrefab;
	[SerializeField]
	private AudioClip _FunfettiClip;
	[SerializeField]
	private Material _FunfettiMaterial;
	[SerializeField]
	private UIWidget _StickerParent = null;
	[SerializeField]
	private UIPanel _StickerPanel = null;

	//Navigation
	[Header("Buttons")]
	[SerializeField]
	private GameObject _InviteFriendsButton = null;
	[SerializeField]
	private GameObject _ConnectToFacebookButton = null;
	[SerializeField]
	private GameObject _ShareButton = null;
	[SerializeField]
	private UISprite _ShareButtonSprite = null;
	[SerializeField]
	private GameObject _NextButton = null;

	//Video navigation
	[SerializeField]
	private GameObject _InviteFriendsButtonVideoEnabled = null;

	[SerializeField]
	private GameObject _ConnectToFacebookButtonVideoEnabled = null;

	[SerializeField]
	private GameObject _VideoShareButton = null;

	[SerializeField]
	private GameObject _VideoShareButtonWide = null;

	//Attached at run-time
	private NGUIWrapUpStatDisplay _StatDisplay;

	//Hide buttons in the case where we want to cut off the menu.
	bool _ShouldShowNavigationButtons;

	// Buy Coin buttons
	[SerializeField]
	private List<UIButton> _IAPButtons = new List<UIButton>();
	[SerializeField]
	private List<GameObject> _IAPButtonVisual = new List<GameObject>();
	
	/// <summary>
	/// Load the level-specific stat display.
	/// </summary>
	void Start()
	{
		SharedUI.Instance.EnsureLoaded();
		
		PlatformServices.Instance.Ads.SetShouldDisplayInterstitial(true);
		// The replacer swaps its placeholder for the level's stat display. The resulting object
		// must carry an NGUIWrapUpStatDisplay component, or the Init call throws.
		_StatDisplay = _StatDisplayReplacer.ReplaceAndNuke().GetComponent<NGUIWrapUpStatDisplay>();
		_StatDisplay.Init(this);

		_FunfettiMaterial.renderQueue = 3100;

		UpdateCurrencyDisplay();

		//Add the leaderboard
		_Leaderboard = GameObject.Instantiate(_LeaderboardPrefab) as NGUILeaderboard;
		// Parented first, then scale and position are reset, so the leaderboard sits at this
		// menu's origin at unit scale.
		_Leaderboard.gameObject.transform.parent = transform;
		_Leaderboard.gameObject.transform.localScale = Vector3.one;
		_Leaderboard.gameObject.transform.localPosition = Vector3.zero;
		
		UpdateIAPButtons();
		
		// Subscribed before the first manual refresh so later login changes re-run the same logic.
		RaldaZoManager.Instance.OnLoginChanged += UpdateSocialButtons;
		UpdateSocialButtons();
		
		_ShareButtonSprite.spriteName = PictureSharingManager.Instance.IconName;

		// With the flag false, this hides the next, share and video-share buttons, and its
		// UpdateSocialButtons call hides every social button too.
		ShowNavigationButtons(false);

		PlatformServices.Instance.IAPManager.OnIAPComplete += HandleIAPComplete;
		PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += UpdateCurrencyDisplay;

		PlatformServices.Instance.AchievementManager.UpdateAchievements();
	}

	void OnDestroy()
	{
		RaldaZoManager.Instance.OnLoginChanged -= UpdateSocialButtons;
		PlatformServices.Instance.IAPManager.OnIAPComplete -= HandleIAPComplete;
		PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= UpdateCurrencyDisplay;
	}
	
	private void UpdateIAPButtons()
	{
		// Buttons are touched only when IAP is disallowed, by disabling them and hiding their
		// visuals. Otherwise they keep their prefab state.
		if (!TuningVariables.Instance.IsIAPAllowed)
		{
			foreach (UIButton IAPButton in _IAPButtons)
			{
				IAPButton.enabled = false;
			}

			foreach (GameObject IAPButtonVisual in _IAPButtonVisual)
			{
				IAPButtonVisual.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Every social button is switched off first. Then at most one video-share variant and one of
	/// invite/connect come back, all gated by _ShouldShowNavigationButtons. The video-enabled set
	/// is used only while a finished recording exists.
	/// </summary>
	private void UpdateSocialButtons()
	{
		_ConnectToFacebookButtonVideoEnabled.SetActive(false);
		_ConnectToFacebookButton.SetActive(false);
		
		_InviteFriendsButtonVideoEnabled.SetActive(false);
		_InviteFriendsButton.SetActive(false);

		_VideoShareButton.gameObject.SetActive(false);
		_VideoShareButtonWide.gameObject.SetActive(false);

		if (GameplayVideoManager.Instance.IsAvailable &&
		    GameplayVideoManager.Instance.RecordingStatus == GameplayVideoManager.VideoRecordingStatus.Finished)
		{
			// The narrow video-share button goes beside the picture-share button; the wide one
			// fills the space when picture share is hidden. This reads the state
			// ShowNavigationButtons left.
			if (_ShareButton.activeInHierarchy)
			{
				_VideoShareButton.gameObject.SetActive(_ShouldShowNavigationButtons);
			}
			else
			{
				_VideoShareButtonWide.gameObject.SetActive(_ShouldShowNavigationButtons);
			}

			if (!RaldaZoManager.Instance.IsSignedIn)
			{
				_InviteFriendsButtonVideoEnabled.SetActive(false);
				// Connect appears only when signed out and Facebook is supported; invite only when
				// signed in.
				_ConnectToFacebookButtonVideoEnabled.SetActive(_ShouldShowNavigationButtons && RaldaZoManager.Instance.IsFacebookSupported);
			}
			else
			{
				_InviteFriendsButtonVideoEnabled.SetActive(_ShouldShowNavigationButtons);
				_ConnectToFacebookButtonVideoEnabled.SetActive(false);
			}
		}
		else
		{
			if (!RaldaZoManager.Instance.IsSignedIn)
			{
				_InviteFriendsButton.SetActive(false);
				_ConnectToFacebookButton.SetActive(_ShouldShowNavigationButtons && RaldaZoManager.Instance.IsFacebookSupported);
			}
			else
			{
				_InviteFriendsButton.SetActive(_ShouldShowNavigationButtons);
				_ConnectToFacebookButton.SetActive(false);
			}
		}
	}

	public void ShareVideo()
	{
		if (GameplayVideoManager.Instance.IsAvailable)
		{
			GameplayVideoManager.Instance.ShareRecording();
		}
	}

	public void ShowNavigationButtons(bool inShouldShow)
	{
		_ShouldShowNavigationButtons = inShouldShow;

		_NextButton.SetActive(inShouldShow);

		// Picture sharing also requires the service to be available and the tutorial to be past
		// the main-menu stage.
		bool shouldShowShareButton = inShouldShow && PictureSharingManager.Instance.IsAvailable && PersistentPlayerData.Instance.TutorialStage > TutorialStage.MainMenu;
		_ShareButton.SetActive(shouldShowShareButton);
		
		_VideoShareButton.SetActive(inShouldShow);

		UpdateSocialButtons();
	}

	public void UnleashFunfetti()
	{
		GameObject funfetti = (GameObject)GameObject.Instantiate(_FunfettiPrefab);
		funfetti.transform.parent = gameObject.transform;
		funfetti.transform.localPosition = new Vector3(0.0f, -2000.0f, 0.0f);
		UIAudioManager.Instance.PlayUIAudio(_FunfettiClip);
	}

	public void PromptToConnectToFacebook()
	{
		if (IsOkayToDoButtonAction)
		{
			// Offline users get a popup instead of the connect prompt.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SharedUI.Instance.ShowNGUIPopupDialog(
					LM.Localize("No Internet Connection!"),
					LM.Localize("You must be connected to the Internet"),
					"Okay",
					null);
			}
			else
			{
				SharedUI.Instance.NGUIPromptToConnectToFacebook();
			}
		}
	}
	
	public void PromptToInviteFriends()
	{
		if (IsOkayToDoButtonAction)
		{
			// The click is logged to analytics before the connectivity check, so offline attempts
			// are counted too.
			Analytics.Instance.SendEvent("ClickedPlayWithFriendsInbox", "Level", PersistentPlayerData.Instance.PlayerLevelNum);
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SharedUI.Instance.ShowNGUIPopupDialog(
					LM.Localize("No Internet Connection!"),
					LM.Localize("You must be connected to the Internet"),
					"Okay",
					null);
			}
			else
			{
				RaldaZoManager.Instance.InviteFriends(HandleFriendInviteResponse, SocialMessage.MessageType.RequestRez.ToString());
			}
		}
	}
	
	/// <summary>
	/// Shows a sentence about FaceBook.
	/// </summary>
	/// <param name="inError">The error string from the FaceBook request.</param>
	/// <param name="inInviteCount">The number invites sent.</param>
	private void HandleFriendInviteResponse(string inError, int inInviteCount)
	{
		Debug.Log("Friend invite response error: " + inError + " count: " + inInviteCount);
		// An error takes precedence. A result with no error and zero invites shows nothing.
		if (!string.IsNullOrEmpty(inError))
		{
			SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Error"), inError, "Okay");
		}
		else if (inInviteCount > 0)
		{
			Analytics.Instance.SendEvent("Sent Invite to Friends", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "count", inInviteCount);
			SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Invited"), string.Format(LM.Localize("InvitesSent"), inInviteCount), "Thanks");
		}
	}

	/// <summary>
	/// Populates the score and currency counts.
	/// </summary>
	private void UpdateCurrencyDisplay()
	{
		bool hasGoldDoubler = ItemUtils.HasGoldDoubler();
		// Without a running game or player, the score shows a fixed placeholder number; the
		// gold-button rules are the same in both branches.
		if (MaxAxeGame.Instance && MaxAxeGame.Instance.Player)
		{
			Player player = MaxAxeGame.Instance.Player;
			_Score.text = player.Score.ToString("n0");
			// The buy-gold button shows only when IAP is allowed and the player lacks the doubler.
			_GetGoldButton.SetActive(TuningVariables.Instance.IsIAPAllowed && !hasGoldDoubler);
			_GoldDoublerDisplay.SetActive(hasGoldDoubler);
		}
		else
		{
			_Score.text = "4,987,654,321";
			_GetGoldButton.SetActive(TuningVariables.Instance.IsIAPAllowed && !hasGoldDoubler);
			_GoldDoublerDisplay.SetActive(hasGoldDoubler);
		}
		
		// Balances come from the bank, and this runs again on every currency change.
		_Gold.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold).ToString("n0");
		_Blingonite.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Hard).ToString("n0");
		_RezTokens.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Rez).ToString("n0");
	}
	
	/// <summary>
	/// Watches for the back button.
	/// </summary>
	public override void Update()
	{
		base.Update();
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Unity maps the Android back button to Escape, so each press is forwarded to the ad
			// system.
			PlatformServices.Instance.Ads.HandleBackButton();
		}
	}

	public void OverrideTotalGold(int inTotalGold)
	{
		// This changes only the label; the next UpdateCurrencyDisplay, for example after a
		// currency change, writes the bank value back.
		_Gold.text = inTotalGold.ToString("N0");
	}

	public void GoToShare()
	{
		float versionNumber = -1.0f;
		string rawVersion = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
		float.TryParse(rawVersion.Substring(0, 1), out versionNumber);
		if (IsOkayToDoButtonAction)
		{
			// The shop hint is cached before the scene change.
			HintManager.Instance.CacheHintForShop();
			PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Share;
			Application.LoadLevel("MainMenu");
		}
	}
	
	public void GoToNext()
	{
		if (IsOkayToDoButtonAction)
		{
			HintManager.Instance.CacheHintForShop();

			if (MultiplayerManager.Instance.HasMultiplayerMatch)
			{
				long score = (long)MaxAxeGame.Instance.Player.Score;
				// The scene is left only if the callback reports true; otherwise the player stays
				// on this screen.
				MultiplayerManager.Instance.SubmitGameResults(score, HandleMultiplayerGameUIDone);
			}
			else
			{
				GoToLoginOrShop();
			}
		}
	}

	private void HandleMultiplayerGameUIDone(bool inShouldStart)
	{
		if (inShouldStart)
		{
			GoToLoginOrShop();
		}
	}

	private void GoToLoginOrShop()
	{
		// An eligible player with a plausible clock gets the bonus popup, and an implausible clock
		// gets the error menu. Both are told to continue to the shop. Ineligible players go
		// straight there.
		if(Utils.IsEligibleForDailyLoginBonus())
		{
			if(!Utils.IsClockCloseEnoughForDailyLoginBonus())
			{
				LoginBonusErrorMenu loginBonusErrorMenu =
					(LoginBonusErrorMenu)MenuManager.Instance.PushMenu("NGUI Login Bonus Error",
					                                                   MenuTransitionType.ScrollInFromRight);
				loginBonusErrorMenu.ShouldGoToShopWhenDone = true;
			}
			else
			{
				LoginBonusMenu loginBonusMenu = (LoginBonusMenu)MenuManager.Instance.PushMenu("NGUI Login Bonus Popup", MenuTransitionType.ScrollInFromRight);
				loginBonusMenu.ShouldGoToShopWhenDone = true;
			}
		}
		else
		{
			GoToShop();
		}
	}

	private void GoToLoginBonus()
	{
		MenuManager.Instance.PushMenu("NGUI Login Bonus Popup", MenuTransitionType.ScrollInFromRight);
	}
	
	private void GoToShop()
	{
		// Players ready for the multiplayer tutorial land on the main menu instead of the shop.
		if (PersistentPlayerData.Instance.IsReadyForMultiplayerTutorial)
		{
			PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.MainMenu;
		}
		else
		{
			PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Shop;
		}

		Application.LoadLevel("MainMenu");
	}
	
	public void ShowBuyBlingonite()
	{
		// Currency purchases need IAP allowed; the popup is parented under this menu's parent.
		if (TuningVariables.Instance.IsIAPAllowed && IsOkayToDoButtonAction)
		{
			SharedUI.Instance.ShowBuyCurrencyPopupIfAllowed(CurrencyType.Hard, transform.parent, null);
		}
	}

	public void ShowBuyRez()
	{
		if (TuningVariables.Instance.IsIAPAllowed && IsOkayToDoButtonAction)
		{
			SharedUI.Instance.ShowBuyCurrencyPopupIfAllowed(CurrencyType.Rez, transform.parent, null);
		}
	}

	public void ShowBuyGoldDoubler()
	{
		// Shows a shop hint for the item with ID "GoldDoubler3", and only while the player lacks a
		// gold doubler.
		if (IsOkayToDoButtonAction && !ItemUtils.HasGoldDoubler())
			ShowHint(new Hint(ItemManager.Instance.GetItemByID("GoldDoubler3")));
	}

	private void ShowHint(Hint inHint)
	{
		ShopHintPopup hint = GameObject.Instantiate(_ShopHintPopupPrefab) as ShopHintPopup;
		// The hint is parented to this menu's parent rather than the menu itself, then reset to
		// unit scale.
		hint.gameObject.transform.parent = transform.parent;
		hint.gameObject.transform.localScale = Vector3.one;
		hint.gameObject.transform.localPosition = new Vector3(0f, 0f, -50f);
		hint.gameObject.SetActive(true);
		hint.Show(inHint, null, null);
	}
	
	public void HandleIAPComplete(IAPManager.Error inError)
	{
		// IAP results are handed to the shared UI for handling.
		SharedUI.Instance.NGUIHandleIAPComplete(inError);
	}

	public UIPanel StickerPanel
	{
		get { return _StickerPanel; }
	}
	public UIWidget StickerParent
	{
		get { return _StickerParent; }
	}
}
