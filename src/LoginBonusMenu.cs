/*
 * Runs the daily login bonus screen. It builds one tile per configured bonus, stamps past days and
 * today once the menu has finished transitioning in, and then points a hand at today's tile.
 * Pressing today's tile opens the detail popup when video ads are allowed and the network is
 * reachable; otherwise it grants the bonus on the spot. Both paths end in GoToNextMenu. Signing in
 * through RaldaZoManager while the menu is open hides the connect button and refreshes every
 * tile's amount with a short pulse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoginBonusMenu : BaseMenu
{
    [SerializeField] List<UIWidgetReplacer> _ElementsToReplace;
    [SerializeField] LoginBonusDetailPopup  _LoginBonusDetailPopup;
    [SerializeField] UIButton               _FacebookConnectButton;
    [SerializeField] UISprite               _TappyHandSprite;
    [SerializeField] AudioClip              _BonusClip;
    [SerializeField] AudioClip              _TodayBonusClip;

    List<LoginBonusElement> _Elements = new List<LoginBonusElement>();
    [SerializeField] float _PreviousDaysAnimationTime               = 0.1f;
    [SerializeField] float _CurrentDayAnimationTime                 = 0.6f;
    [SerializeField] float _PostFacebookBonusUpdateAnimationTime    = 0.15f;

    public bool ShouldGoToShopWhenDone { get; set; }

    void Awake()
    {
        // Cleared as soon as the menu is created, so the flag is off even if the player leaves
        // without claiming.
        PersistentPlayerData.Instance.NeedsToShowDailyLoginBonus = false;
    }

    void Start()
    {
        UpdateFacebookConnectButton();
        RaldaZoManager.Instance.OnLoginChanged += HandleFacebookStatusChanged;
        _TappyHandSprite.gameObject.SetActive(false);
        PlatformServices.Instance.Ads.IsVideoAvailableForItem( ItemManager.Instance.GetItemByID( "RuntimeCurrencyGiver" ) );
        InitElements();
    }

    void InitElements()
    {
        _Elements = new List<LoginBonusElement>(_ElementsToReplace.Count);
        for (int i = 0; i < _ElementsToReplace.Count; ++i)
        {
            UIWidgetReplacer replacer = _ElementsToReplace[i];
            // Each replacer yields one tile, and tile i takes LoginBonuses[i], so the bonus list
            // needs at least as many entries as there are replacers.
            LoginBonusElement element = replacer.ReplaceAndNuke().GetComponent<LoginBonusElement>();
            _Elements.Add(element);
            element.InitFromInfo(LoginBonusManager.Instance.LoginBonuses[i]);
        }
    }

    protected override void HandleTransitionComplete(bool inIsVisible)
    {
        if (inIsVisible)
        {
            // The bonus animations start only once the menu is fully shown, not when it finishes
            // transitioning out.
            StartCoroutine(AnimateBonuses());
        }
    }

    IEnumerator AnimateBonuses()
    {
        //Get consecutive days
        int consecutiveLoginDays;
        // A failed eligibility check is only logged; the animation still runs with whatever day
        // count came back.
        if (!PersistentPlayerData.Instance.DailyLoginTracker.IsEligibleForBonus(out consecutiveLoginDays))
        {
            NORVEVOCrashlytics.Log("Somehow asked show bonuses when we're not elligible for bonuses! consecutiveLoginDays is " + consecutiveLoginDays + " and tracker is: " + PersistentPlayerData.Instance.DailyLoginTracker.GetAsJSON().ToString());       
        }


        NORVEVOCrashlytics.Log("AnimateBonuses: consecutiveLoginDays: " + consecutiveLoginDays);
        // Maps the streak to a tile index that wraps around the bonus cycle. With 7 bonuses, a
        // streak of 1 gives 0, 7 gives 6, 9 gives 1, and a streak of 0 also gives 0.
        int currentDayIndex = Mathf.Max(consecutiveLoginDays - 1, 0);
        currentDayIndex %= LoginBonusManager.Instance.LoginBonusCount;

        if (currentDayIndex >= _Elements.Count || currentDayIndex < 0)
        {
            NORVEVOCrashlytics.Log("currentDayIndex is too high or low: " + currentDayIndex);
            // Keeps the index within the tiles that exist when the bonus cycle is longer than the
            // tile list.
            currentDayIndex = Mathf.Clamp(currentDayIndex, 0, (_Elements.Count - 1));
        }

        // Each earlier day gets a quick stamp, one every _PreviousDaysAnimationTime seconds, and
        // none of them gets a press handler.
        for (int i = 0; i < currentDayIndex; ++i)
        {
            LoginBonusElement bonusElement = _Elements[i];
            UIAudioManager.Instance.PlayUIAudio(_BonusClip);
            bonusElement.AnimateCompletedSprite(_PreviousDaysAnimationTime, null, null);
            yield return new WaitForSeconds(_PreviousDaysAnimationTime);
        }

        // Only today's tile receives HandleBonusClicked. The hand appears half a second after
        // today's stamp animation ends.
        _Elements[currentDayIndex].AnimateCompletedSprite(_CurrentDayAnimationTime, null, HandleBonusClicked);
        UIAudioManager.Instance.PlayUIAudio(_TodayBonusClip);
        yield return new WaitForSeconds(_CurrentDayAnimationTime + 0.5f);
        ShowTappyHand(currentDayIndex);                
    }

    void ShowTappyHand( int inDayIndex )
    {
        _TappyHandSprite.gameObject.SetActive(true);
        // The hand is placed in world space on the tile's marker, then tweened from there 20 units
        // right and 20 units down in local space.
        _TappyHandSprite.transform.position = _Elements[inDayIndex].TappyHandLocation.position;
        TweenPosition tween = _TappyHandSprite.GetComponent<TweenPosition>();
        tween.from = _TappyHandSprite.transform.localPosition;
        tween.to = new Vector3(_TappyHandSprite.transform.localPosition.x+20f, _TappyHandSprite.transform.localPosition.y-20f);
    }

    void HandleBonusClicked(LoginBonusManager.BonusInfo inBonusInfo)
    {
        if (TuningVariables.Instance.IsVideoAdAllowed && 
            Application.internetReachability != NetworkReachability.NotReachable)
        {
            ShowBonusDetailPopup(inBonusInfo);
        }
        else
        {
            GiveBonusWithoutDetail(inBonusInfo);
        }       
    }

    void ShowBonusDetailPopup(LoginBonusManager.BonusInfo inBonusInfo)
    {
        _TappyHandSprite.gameObject.SetActive(false);
        // The popup sits beside this menu under the same parent at the same scale, and it reports
        // back through GoToNextMenu.
        LoginBonusDetailPopup loginBonusDetailPopup = (LoginBonusDetailPopup)Instantiate(_LoginBonusDetailPopup);
        loginBonusDetailPopup.transform.parent = transform.parent;
        loginBonusDetailPopup.transform.localPosition = Vector3.zero;
        loginBonusDetailPopup.transform.localScale = transform.localScale;
        loginBonusDetailPopup.Init(inBonusInfo, GoToNextMenu);
        Debug.Log("Show the details of your reward!");
    }

    void GiveBonusWithoutDetail(LoginBonusManager.BonusInfo inBonusInfo)
    {
        // Does the same grant as accepting in the popup: it records the bonus, adds the reward
        // computed with false and saves.
        PersistentPlayerData.Instance.DailyLoginTracker.RecordBonusReceived(false);
        PersistentPlayerData.Instance.PlayerBank.AddCurrency(inBonusInfo.GetFinalCalculatedReward(false));
        PersistentPlayerData.Instance.Save();
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.SuccessfulIAP);
        GoToNextMenu(false);
    }

    void HandleNoConnectivity (int inOption, NGUIPopupMenu inPopupMenu)
    {
    }

    void GoToNextMenu(bool inDidWatchVideo)
    {
        // Going to the shop loads the MainMenu scene instead of popping, so the thanks message can
        // appear only on the pop path.
        if (ShouldGoToShopWhenDone)
        {
            PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Shop;
            Application.LoadLevel("MainMenu"); 
        }
        else
        {
            if (inDidWatchVideo)
            {
                SharedUI.Instance.ShowThanksForReward();
            }
            MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight);
        }        
    }

    public void HandleFacebookConnectButtonPress()
    {
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.ButtonPressClip);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("No Internet Connection!"), LM.Localize("You must be connected to the Internet"), "Okay", HandleNoConnectivity);
        }
        else
        {
            SharedUI.Instance.NGUIPromptToConnectToFacebook();
        }
    }

    void OnDestroy()
    {
        if (Loader.HasLoaded)
        {
            RaldaZoManager.Instance.OnLoginChanged -= HandleFacebookStatusChanged;
        }
    }

    void HandleFacebookStatusChanged()
    {
        UpdateFacebookConnectButton();
        if (RaldaZoManager.Instance.IsSignedIn)
        {
            // Tiles are refreshed on sign-in only, not on sign-out.
            StartCoroutine(AnimateBonusRewards());
        }
    }

    IEnumerator AnimateBonusRewards()
    {
        // Each tile recomputes its amount and pulses in turn,
        // _PostFacebookBonusUpdateAnimationTime seconds apart.
        foreach (LoginBonusElement bonusElement in _Elements)
        {
            bonusElement.UpdateBonusLabel();
            bonusElement.AnimateBonusReward(_PostFacebookBonusUpdateAnimationTime);
            yield return new WaitForSeconds(_PostFacebookBonusUpdateAnimationTime);
        }
    }

    void UpdateFacebookConnectButton()
    {
        // The button is only ever hidden here, either when the player is already signed in or when
        // the build config lacks the feature.
        if (RaldaZoManager.Instance.IsSignedIn ||
            !VersionInfo.Instance.Config.DoesSupportFacebook)
        {
            _FacebookConnectButton.gameObject.SetActive(false);
        }
    }
}
