using UnityEngine;

// This is actually more of a resurrection (rez) menu.
// Meaning, when you die and have rez tokens they will put you back in the game so you can continue playing a mission.
public class NGUIRezMenu : BaseMenu
{
    private const string _RezTokenItemName = "TokenHandful";

    [SerializeField]
    private UIButton _RezForVideoButton;  // Reference to the rez for video button.
    [SerializeField]
    private int _Cost;  // How many rez tokens required to rez.
    [SerializeField]
    private UILabel _TokenCount;  // A label for the text of how many rez tokens the player has available.
    [SerializeField]
    private UISprite _HeartSprite;  // A sprite of the heart for the player click to rez.
    [SerializeField]
    private UISprite _HandSprite;  // The hand that animates over the rez button.
    [SerializeField]
    private UILabel _CostLabel;  // The label for the cost for the current rez option.
    [SerializeField]
    private string[] _HeartSpriteNames = new string[]{"Rez_heart", "Rez_heart_over"};
    [SerializeField]
    private UISprite _RezHeartCountdownMask;
    [SerializeField]
    private UIButton _CloseButton;  // Reference to the close menu button.
    [SerializeField]
    private float _CountdownDuration = 4f; // How many seconds to count down from before choosing to stay dead.

    private float _HandAnimDuration;
    private float _CountdownEndTime;
    private bool _IsPaused;
    private float _TimeLeft;
    [SerializeField]
    private Transform _ClickBlockerRoot;
    private ClickBlocker _ClickBlocker;

    private void Start()
    {
        // With no game or player, the cost falls back to 3 tokens.
        if (MaxAxeGame.Instance && MaxAxeGame.Instance.Player)
        {
            _Cost = MaxAxeGame.Instance.Player.CostToResurrect;
        }
        else
        {
            _Cost = 3;
        }

        UpdateCurrencyDisplay();

        _CostLabel.text = "x\u2005" + _Cost.ToString();

        // The close button and countdown are used only after the player has resurrected once;
        // before that the menu waits for a choice.
        if (!PersistentPlayerData.Instance.HasResurrected)
        {
            _CloseButton.gameObject.SetActive(false);
        }

        // Ensure the video is available
        bool isVideoAvailable = TuningVariables.Instance.ShouldShowVideoForRez &&
            PlatformServices.Instance.Ads.IsVideoAvailableForItem(ItemManager.Instance.GetItemByID("GiftOfLove"));

        // If the rez for video button is active--
        if (CheatManager.Instance.ForceShowRezFreeButton ||
            (PersistentPlayerData.Instance.HasResurrected && isVideoAvailable && _Cost == 1))
        {
            _RezForVideoButton.gameObject.SetActive(true);
        }
        else
        {
            _RezForVideoButton.gameObject.SetActive(false);
        }

        ResetCountDownTime();

        _HandAnimDuration = _HandSprite.GetComponent<TweenPosition>().duration;

        _HeartSprite.spriteName = _HeartSpriteNames[0];
        // The heart flips once per hand animation cycle, so it stays in step with the hand.
        InvokeRepeating("FlipHeartSprite", 0f, _HandAnimDuration);

        // These subscriptions are removed in OnDestroy; each added here needs a matching removal
        // there or the callbacks outlive the menu.
        PlatformServices.Instance.Ads.OnVideoWatchComplete += HandleVideoWatchComplete;
        PlatformServices.Instance.IAPManager.OnIAPComplete += HandleIAPComplete;
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += UpdateCurrencyDisplay;
    }

    private void OnDestroy()
    {
        PlatformServices.Instance.Ads.OnVideoWatchComplete -= HandleVideoWatchComplete;
        PlatformServices.Instance.IAPManager.OnIAPComplete -= HandleIAPComplete;
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= UpdateCurrencyDisplay;
    }

    public void ResetCountDownTime()
    {
        // The end time carries a 0.25-second grace on top of the duration, so with 4 seconds the
        // countdown ends 4.25 seconds from now.
        _CountdownEndTime = Time.timeSinceLevelLoad + _CountdownDuration + 0.25f;
        _IsPaused = false;
    }

    public override void Update()
    {
        base.Update();

        // Nothing counts down during a menu transition, so StayDead is not called while the menu
        // is already leaving.
        if (IsTransitioning)
        {
            return;
        }

        if (!_IsPaused && PersistentPlayerData.Instance.HasResurrected)
        {
            // This fills from 0 to 1 over the duration; during the first 0.25 seconds it is below
            // zero.
            float fillCounter = (Time.timeSinceLevelLoad - (_CountdownEndTime - _CountdownDuration)) / _CountdownDuration;
            _RezHeartCountdownMask.fillAmount = fillCounter;

            // Adding the 0.25-second grace and capping at the duration means the value reaches
            // zero 4.5 seconds after a reset with the default duration.
            float timeLeft = Mathf.Min(_CountdownEndTime - Time.timeSinceLevelLoad + 0.25f, _CountdownDuration);
            _TimeLeft = Mathf.CeilToInt(timeLeft);
            if (_TimeLeft == 0)
            {
                StayDead();
            }
        }
        else
        {
            // While paused, the end time is pushed forward every frame so a full countdown remains
            // when it resumes.
            _CountdownEndTime = Time.timeSinceLevelLoad + _CountdownDuration + 0.25f;
        }
    }
    
    private void SpawnClickBlocker(ClickBlocker.Reason inReason)
    {
        _ClickBlocker = SharedUI.Instance.ShowClickBlocker(_ClickBlockerRoot, inReason);
    }
    
    public void RezForVideo()
    {
        if (IsTransitioning)
        {
            return;
        }

        PauseUpdate();

        Debug.Log("Trying to rez for video");

        SpawnClickBlocker(ClickBlocker.Reason.Video);

        // A false return means the video did not start, so the blocker is removed and the
        // countdown restarts when the player closes the error popup.
        if (!PlatformServices.Instance.Ads.WatchVideoForItem(ItemManager.Instance.GetItemByID("GiftOfLove"), false))
        {
            HideClickBlocker();
            SharedUI.Instance.ShowNGUIPopupDialog(
                LM.Localize("Couldn't Fetch Video!!"),
                LM.Localize("Unable to contact Video Network."),
                "Okay",
                HandleCouldntFetchVideoPopup);
        }
    }
    
    private void HideClickBlocker()
    {
        if (_ClickBlocker != null)
        {
            _ClickBlocker.Hide();
            _ClickBlocker = null;
        }
    }
    
    private void HandleCouldntFetchVideoPopup(int inOption, NGUIPopupMenu inPopupMenu)
    {
        ResetCountDownTime();
    }

    private void UpdateCurrencyDisplay()
    {
        _TokenCount.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Rez).ToString();
    }

    private void HandleVideoWatchComplete(Ads.Error inError)
    {
        switch (inError)
        {
            case Ads.Error.None :
            {
                // A finished video runs the normal token check, so it only rezzes when the bank
                // holds enough tokens; otherwise the countdown restarts.
                if (!RezIfAffordable(true))
                {
                    ResetCountDownTime();
                }
                break;
            }
            default :
            {
                ResetCountDownTime();
                break;
            }
        }
    }

    private void HandleIAPComplete(IAPManager.Error inError)
    {
        switch (inError)
        {
            case IAPManager.Error.None :
            {
                if (!RezIfAffordable(false))
                {
                    ResetCountDownTime();
                }
                break;
            }
            default :
            {
                ResetCountDownTime();
                break;
            }
        }
    }

    public void StayDead()
    {
        Debug.Log("Stay Dead!");
        MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToTop, true);

        if (MaxAxeGame.Instance)
        {
            MaxAxeGame.Instance.ShowMenuPostRezOption();
        }
    }

    // Tries to rez the player by rez_token. If the player is affordable, then they will be rezzed at inCost tokens.
    private bool RezIfAffordable(bool inWasForVideo)
    {
        // Only the rez token balance is checked here, against _Cost.
        if (PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Rez) >= _Cost)
        {
            Rez(inWasForVideo);
            return true;
        }

        return false;
    }

    // Rezes the player at the given cost (rez tokens).
    private void Rez(bool inWasForVideo)
    {
        Player player = MaxAxeGame.Instance.Player;
        
        // Send analytics events for the resurrection
        if (inWasForVideo)
        {
        
            Analytics.Instance.SendEvent("Video Resurrection", "Level", PersistentPlayerData.Instance.PlayerLevelNum,
                    "Cost", _Cost);
        }
        else
        {
            Analytics.Instance.SendEvent("Paid Resurrection", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "Cost", _Cost);
        }
        
        // Charge the user for the purchase.  THis will use the rez tokens first and consume
        // more blingonite/currency only if there aren't enough tokens to cover the cost
        PersistentPlayerData.Instance.PayForResurrection(_Cost);
        
        // Handle the x resurrect missions
        MissionEventHandler.Instance.HandleResurrectionPurchased();
        
        PersistentPlayerData.Instance.Save();

        player.ResurrectFromPayment();
        MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToTop, true);
    }

    // Tries to rez the player with rez tokens, offering to buy more if there aren't enough.
    public void TryToRez()
    {
        if (IsTransitioning)
        {
            return;
        }

        // If the player can afford it, Rez pops this menu; the countdown is paused only on the buy
        // path.
        if (RezIfAffordable(false))
        {
            return;
        }

        if (TuningVariables.Instance.IsIAPAllowed)
        {
            PauseUpdate();
            ShowBuyCurrencyPopup();
        }
        else
        {
            SharedUI.Instance.ShowNGUIPopupDialog(
                LM.Localize("Sorry"),
                LM.Localize("You Don't Have Enough Rez Tokens"),
                LM.Localize("Okay")
            );
        }
    }

    private void PauseUpdate()
    {
        _IsPaused = true;
    }

    public void FlipHeartSprite()
    {
        if (_HeartSprite.spriteName == _HeartSpriteNames[0])
        {
            _HeartSprite.spriteName = _HeartSpriteNames[1];
        }
        else
        {
            _HeartSprite.spriteName = _HeartSpriteNames[0];
        }

    }

    private void ShowBuyCurrencyPopup()
    {
        // ResetCountDownTime is passed as the callback so the countdown starts again once the buy
        // popup is closed.
        SharedUI.Instance.ShowBuyCurrencyPopupIfAllowed(CurrencyType.Rez, this.transform.parent, ResetCountDownTime);
    }

    private void HandleNoConnectivity(int inOption, NGUIPopupMenu inPopupMenu)
    {
        inPopupMenu.Hide();
        StayDead();
    }
}
