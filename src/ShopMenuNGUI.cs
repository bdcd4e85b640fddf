/*
 * Runs the in-game shop screen. Start sets up music, the buy buttons, the tutorial state, the
 * currency labels and the event subscriptions. The first LateUpdate records where the panels sit
 * and slides in the header and category bar. Pressing a category fills the item selector and moves
 * the camera; pressing an item refreshes its name, stats, description and buy or equip buttons
 * from the saved item status and next-level cost. A purchase goes through PersistentPlayerData and
 * then plays a flourish with the menus hidden, and OnBuyFlourishFinished restores the camera,
 * selection, menus and slowed time scale, while ShopTutorialType, chosen once at start, decides
 * which buttons respond.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ShopMenuNGUI : BaseMenu
{
    /// <summary>
    /// Time.timeScale while the shop is idle. Start and OnBuyFlourishFinished set it; play, back
    /// and DoEquipActions set it back to 1 so the game and the flourish animations run at full
    /// speed.
    /// </summary>
    public const float kShopTimeScale = 0.3f;
    private const float kBuyFlourishCameraTransitionTime = 0.5f;

    public bool CameFromMainMenu;
    /// <summary>
    /// Seconds for each panel slide; InitTween copies it into every TweenPosition it prepares.
    /// </summary>
    public float MenuTweenDuration = 0.33f;

    [SerializeField] private AudioClip _ShopMusic;
    [SerializeField] private float _ShopMusicVolume = 0.5f;

    [SerializeField] private ShopCategorySelector _CategorySelector;
    [SerializeField] private ShopItemSelector _ItemSelector;
    [SerializeField] private InventoryDropdown _InventoryDropdown;
    [SerializeField] private ItemDescriptionSlideIn _ItemDescriptionSlideIn;

    [SerializeField] private GameObject _ShopHintPopupPrefab;
    [SerializeField] private CurrencyConversionPopup _CurrencyConversionPopupPrefab;
    [SerializeField] private GameObject _ItemRoot;

    [SerializeField] private UIWidgetReplacer _BuyForSoftButtonReplacer;
    /// <summary>
    /// Filled by InstanceButtons during Start from the object its replacer returns, and null before
    /// that, so button updates depend on Start having run.
    /// </summary>
    private ShopBuyButton _BuyForSoftButton;
    [SerializeField] private UIWidgetReplacer _BuyForHardButtonReplacer;
    private ShopBuyButton _BuyForHardButton;
    [SerializeField] private GameObject _WideButton;
    [SerializeField] private UILabel _WideButtonLabel;
    [SerializeField] private UILabel _ActionLabel;
    [SerializeField] private UILabel _EquippedLabel;
    /// <summary>
    /// Next-level cost of the selected item, stored by UpdateItemActionButtons and used by both buy
    /// handlers' CanAfford checks. It is null when GetCostForNextLevel returns null, which sends
    /// UpdateItemActionButtons down the branch that hides both buy buttons.
    /// </summary>
    private CurrencyCollection _SelectedItemCost;
    /// <summary>
    /// Decides what HandleWideButtonPress does; set in the same branches that set the wide button's
    /// label.
    /// </summary>
    private BuyButtonType _WideButtonType;
    /// <summary>
    /// Number of shop popups open now. HandlePopUpShown and HandlePopUpClosed must be called in
    /// pairs so the count gets back to zero and the item selector is told the last popup closed.
    /// </summary>
    private int _NumberOfPopupsShowing;

    [SerializeField] private UILabel _LevelLabel;
    [SerializeField] private UILabel _GoldLabel;
    [SerializeField] private GameObject _GetGoldButton;
    [SerializeField] private GameObject _GoldDoublerDisplay;
    [SerializeField] private UILabel _CurrencyLabel;
    [SerializeField] private UILabel _RezLabel;

    [SerializeField] private UILabel _ItemNameLabel;
    [SerializeField] private UILabel _ItemStatsLabel;
    [SerializeField] private UILabel _ItemDescriptionLabel;

    [SerializeField] private TweenPosition _TweenPositionHeader;
    [SerializeField] private TweenPosition _TweenPositionCategory;
    [SerializeField] private TweenPosition _TweenPositionItem;
    [SerializeField] private UIWidget _DescriptionBGRect;
    /// <summary>
    /// False until the first LateUpdate, which records the tween end positions once and then sets
    /// this.
    /// </summary>
    private bool _HasAnchoredTweens;
    /// <summary>
    /// True once the item panel has slid in. InitAnchorTweens clears it, and
    /// HandleMenuCategoryPressed checks it so the panel slides in only on the first category press.
    /// </summary>
    private bool _IsItemSelectorInPosition;

    [SerializeField] private UIFullScreenStretcher _FullScreenStretcher;

    /// <summary>
    /// Tutorial step in progress, or None. DoTutorialActionOnStart sets it and the tutorial
    /// handlers move it on; while it is not None, play, back and the add-currency buttons only play
    /// the wrong-button sound.
    /// </summary>
    public ShopTutorialType ShopTutorialType
    {
        get;
        private set;
    }
    /// <summary>
    /// Tutorial pointers and text boxes. DisableTutorialUI hides them all at start, and the
    /// tutorial handlers switch on only the ones their step needs.
    /// </summary>
    [SerializeField] [Header("Tutorial")] private GameObject _SoftBuyTutorialArrow;
    [SerializeField] private GameObject _HardBuyTutorialArrow;
    [SerializeField] private GameObject _PlayTutorialArrow;
    [SerializeField] private GameObject _InventoryTutorialArrow;
    [SerializeField] private GameObject _BlingoniteTutorialHighlight;
    [SerializeField] private GameObject _TutorialTextBox;
    [SerializeField] private UILabel _TutorialTextLabel;
    [SerializeField] private GameObject _RelicTutorialTextBox;
    [SerializeField] private UILabel _RelicTutorialTextLabel;
    [SerializeField] private GameObject _OverlayTutorialTextBox;
    [SerializeField] private UILabel _OverlayTutorialTextLabel;
    [SerializeField] private GameObject _MultiplayerTutorialTextBox;
    [SerializeField] private UILabel _MultiplayerTutorialTextLabel;
    [SerializeField] private UITexture _MultiplayerTutorialIconTexture;

    /// <summary>
    /// When TuningVariables reports IAP as not allowed, AdjustForIAPPresence hides these objects
    /// and disables the buttons in the list below.
    /// </summary>
    [SerializeField] private List<GameObject> _DisableForCyvoria;

    [SerializeField] private List<UIButton> _DisableButtonForCyvoria;

    /// <summary>
    /// Chooses which text box ShowTutorialText fills: Upper, Lower, Overlay and Top map to the
    /// tutorial, relic, overlay and multiplayer boxes in that order.
    /// </summary>
    private enum TutorialTextTarget
    {
        Upper,
        Lower,
        Overlay,
        Top,
    }

    /// <summary>
    /// Switched on at the end of Start, and only when no tutorial is running.
    /// </summary>
    [SerializeField]
    private GameObject _PlayIconOverlay;
    /// <summary>
    /// Item from the most recent buy or upgrade. OnBuyFlourishFinished falls back to it to reopen a
    /// category when none is selected.
    /// </summary>
    private ItemData _LastItemBought;

    // Use this for initialization
    public System.Collections.IEnumerator Start()
    {
        // Runs as a coroutine. Everything before the yield happens in the first frame; the hint
        // and the multiplayer notice come one frame later.
        _FullScreenStretcher.FillScreen();

        SharedUI.Instance.EnsureLoaded();
        UIAudioManager.Instance.PlayMusic(_ShopMusic, PersistentPlayerData.Instance.MusicLevel * _ShopMusicVolume, 0.25f);
        
        // Creates the two ShopBuyButton instances that UpdateItemActionButtons fills in later;
        // their fields stay null until this runs.
        InstanceButtons();
        SharedUI.Instance.EnsureLoaded();
        if (Intro.Instance != null)
        {
            Intro.Instance.SkipAnimation();
        }

        // The setter only writes the label text, which shows the saved player level.
        Level = PersistentPlayerData.Instance.PlayerLevelNum;
        PersistentPlayerData.Instance.LastVersionPlayed = VersionInfo.Instance.Version;
        // Everything is hidden first, so DoTutorialActionOnStart only has to switch on the pieces
        // for the tutorial it picks.
        DisableTutorialUI();
        // Sets ShopTutorialType, which InitInventoryDropDown, the button handlers and the end of
        // Start read, so it must come before them.
        DoTutorialActionOnStart();
        _ItemSelector.ShopMenu = this;
        _CategorySelector.InitMenu(this);
        // The wide button stays hidden until an item selection decides whether Equip applies.
        _WideButton.SetActive(false);
        
        InitInventoryDropDown();
        
        AdjustForIAPPresence();
        
        // The shop runs at slowed time until play, back or a buy flourish restores 1.
        Time.timeScale = kShopTimeScale;
        UpdateCurrencyDisplay();
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }
        // Each of these three subscriptions is removed in OnDestroy, so the two lists must stay in
        // step.
        PlatformServices.Instance.IAPManager.OnIAPComplete += HandleIAPComplete;
        PlatformServices.Instance.Ads.OnVideoWatchComplete += HandleWatchVideoComplete;
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += HandleCurrencyChange;
        yield return null;
        
        //should wait a bit before showing hint,
        //otherwise something in the shop menu initialisation sometimes breaks,
        //so the popup ends up somewhere weird with no close button
        DisplayHintIfAppropriate();
        DisplayMultiplayerNotice();  
        
        // The play overlay appears only when no tutorial runs, which matches HandlePlayButtonPress
        // refusing play during a tutorial.
        if (ShopTutorialType == ShopTutorialType.None)
        {
            _PlayIconOverlay.SetActive(true);
        }
       
    }

    /// <summary>
    /// Hides the inventory dropdown during the Axe and WelcomeBack tutorials and shows it in every
    /// other case, including Helmet, Inventory and None.
    /// </summary>
    private void InitInventoryDropDown()
    {
        if (ShopTutorialType != ShopTutorialType.Axe && ShopTutorialType != ShopTutorialType.WelcomeBack)
        {
            _InventoryDropdown.gameObject.SetActive(true);
        }
        else
        {
            _InventoryDropdown.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing when IAP is allowed. Otherwise it hides every listed object and disables,
    /// without hiding, every listed button.
    /// </summary>
    private void AdjustForIAPPresence()
    {
        if (!TuningVariables.Instance.IsIAPAllowed)
        {
            foreach (GameObject go in _DisableForCyvoria)
            {
                go.SetActive(false);
            }
            foreach (UIButton button in _DisableButtonForCyvoria)
            {
                button.enabled = false;
            }
        }
    }

    /// <summary>
    /// Removes the three handlers that Start added to the platform and bank events.
    /// </summary>
    public void OnDestroy()
    {
        PlatformServices.Instance.IAPManager.OnIAPComplete -= HandleIAPComplete;
        PlatformServices.Instance.Ads.OnVideoWatchComplete -= HandleWatchVideoComplete;
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= HandleCurrencyChange;
    }

    /// <summary>
    /// Does nothing without a current match. Otherwise it shows the prepare message in the top box,
    /// naming the source player when a name is set, and starts a coroutine that loads the player's
    /// icon and hands the texture to HandleMultiplayerPhotoLoaded. ShowMenus calls this too, so the
    /// text comes back each time the menus slide in.
    /// </summary>
    private void DisplayMultiplayerNotice()
    {
        MultiplayerManager.Match currMatch = MultiplayerManager.Instance.CurrentMatch;

        if (currMatch != null)
        {
            string multiplayerMessage;
            string displayName = currMatch.SourcePlayerName;
            if (!String.IsNullOrEmpty(displayName))
            {
                // The display name fills the {0} slot of the format string.
                multiplayerMessage = String.Format(LM.Localize("PrepareKnownMultiplayer"), displayName);
            }
            else 
            {
                multiplayerMessage = LM.Localize("PrepareUnknownMultiplayer");
            }

            string imageUrl = currMatch.SourcePlayerIconURL;
            if (!String.IsNullOrEmpty(imageUrl))
            {
                StartCoroutine(Utils.LoadTextureFromURL(imageUrl, HandleMultiplayerPhotoLoaded));
            }

            ShowTutorialText(multiplayerMessage, TutorialTextTarget.Top);
        }
    }

    /// <summary>
    /// A null texture leaves the current icon as it is.
    /// </summary>
    private void HandleMultiplayerPhotoLoaded(Texture2D inPhotoTexture)
    {
        if (inPhotoTexture != null)
        {
            SetTopTutorialTexture(inPhotoTexture);
        }
    }

    /// <summary>
    /// Its body runs only once, on the first LateUpdate. InitAnchorTweens takes each panel's
    /// current position as its slide end point; then ShowMenus(false) slides in the header and
    /// category bar but keeps the item panel off-screen until a category is pressed.
    /// </summary>
    public void LateUpdate()
    {
        if (!_HasAnchoredTweens)
        {
            InitAnchorTweens();
            _HasAnchoredTweens = true;
            ShowMenus(false);
            DoTutorialActionsOnInitialLateUpdate();
        }
    }

    private void AdjustForAsian()
    {
        // For Asian text, the level, currency, item name, button and tutorial labels get factor
        // 0.7, and the description and stats labels get 1.
        SharedUI.Instance.AdjustUILabelForAsian(_LevelLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_GoldLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_CurrencyLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_RezLabel, 0.7f);

        SharedUI.Instance.AdjustUILabelForAsian(_ItemNameLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_ItemDescriptionLabel, 1f);//desc doesn't seems too small even without adj
        SharedUI.Instance.AdjustUILabelForAsian(_ItemStatsLabel, 1f);

        SharedUI.Instance.AdjustUILabelForAsian(_WideButtonLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_ActionLabel, 0.7f);

        SharedUI.Instance.AdjustUILabelForAsian(_TutorialTextLabel, 0.7f);
    }

    /// <summary>
    /// Copies the three bank balances into the header labels and refreshes the inventory list. The
    /// get-gold button shows only when the device has network reachability, IAP is allowed and no
    /// gold doubler is owned. The doubler display shows exactly when one is owned, so at most one
    /// of the two is visible.
    /// </summary>
    public void UpdateCurrencyDisplay()
    {
        Gold = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold);
        Currency = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Hard);
        Rez = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Rez);
        _InventoryDropdown.UpdateInventoryItems();

        bool hasGoldDoubler = ItemUtils.HasGoldDoubler();
        bool connectedToInternet = Application.internetReachability != NetworkReachability.NotReachable;
        _GetGoldButton.SetActive(connectedToInternet && TuningVariables.Instance.IsIAPAllowed && !hasGoldDoubler);
        _GoldDoublerDisplay.SetActive(hasGoldDoubler);
    }

    // UI Getters / Setters 

    public int Level
    {
        // These getters parse the label text back, so the labels are the only place these numbers
        // are kept.
        get
        {
            return Convert.ToInt32(_LevelLabel.text);
        }
        set
        {
            _LevelLabel.text = value.ToString();
        }
    }

    public int Gold
    {
        get
        {
            return Convert.ToInt32(_GoldLabel.text);
        }
        set
        {
            // N0 adds group separators and no decimals; for example, 12345 shows as 12,345 under
            // an English culture.
            _GoldLabel.text = value.ToString("N0");
        }
    }

    public int Currency
    {
        get
        {
            return Convert.ToInt32(_CurrencyLabel.text);
        }
        set
        {
            _CurrencyLabel.text = value.ToString("N0");
        }
    }

    public int Rez
    {
        get
        {
            return Convert.ToInt32(_RezLabel.text);
        }
        set
        {
            _RezLabel.text = value.ToString("N0");
        }
    }

    public string ItemName
    {
        get
        {
            return _ItemNameLabel.text;
        }
        set
        {
            // The setter passes the value through LM.Localize before storing it, so the getter
            // returns the stored label text, not the value that was set.
            _ItemNameLabel.text = LM.Localize(value);
        }
    }

    public string ItemDescription
    {
        get
        {
            return _ItemDescriptionLabel.text;
        }
        set
        {
            _ItemDescriptionLabel.text = LM.Localize(value);
        }
    }

    public string ItemStatsDescription
    {
        get
        {
            return _ItemStatsLabel.text;
        }
        set
        {
            // Unlike the name and description, the stats text is stored as given, already built by
            // ItemStatDescriptionBuilder.
            _ItemStatsLabel.text = value;
        }
    }

    // action handlers
    public void HandleMenuCategoryPressed (ShopCategory inCategory)
    {
        Debug.Log("MenuCategoryPressed() - " + inCategory.Name);
        // Puts the mannequin back to the equipped items, so a preview from the previous category
        // does not stay on.
        ResetMannequin();

        // Show the new items for the category and zoom the camera in
        _ItemSelector.InitMenu(inCategory);
        CameraTransitionManager transMan = Camera.main.GetComponent<CameraTransitionManager>();
        // The camera moves to the position named after the category only while this menu's object
        // is active.
        if (transMan && gameObject.activeSelf)
        {
            transMan.TransitionToPosition(inCategory.Name);
        }

        DoTutorialActionWhenCategoryPressed();

        // Later presses reuse the panel where it is; only the first press after InitAnchorTweens
        // slides it in.
        if (!_IsItemSelectorInPosition)
        {
            ShowItemSelector();
        }
    }

    private void ShowItemSelector()
    {
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
        _TweenPositionItem.PlayForward();
        _IsItemSelectorInPosition = true;
    }

    /// <summary>
    /// Each replacer's returned object must carry a ShopBuyButton; GetComponent returns null when
    /// it does not.
    /// </summary>
    private void InstanceButtons()
    {
        _BuyForSoftButton = _BuyForSoftButtonReplacer.ReplaceAndNuke().GetComponent<ShopBuyButton>();
        _BuyForHardButton = _BuyForHardButtonReplacer.ReplaceAndNuke().GetComponent<ShopBuyButton>();
    }

    /// <summary>
    /// The soft-currency button is shaded with a level notice only when the item is still Locked
    /// and the player is below its required level. For example, at player level 4 a locked item
    /// needing level 6 is shaded with "6" in its text, while at level 6 it is not. The
    /// hard-currency button is not touched here.
    /// </summary>
    private void UpdateGoldBuyButtonMask(ItemData inItem)
    {
        if (PersistentPlayerData.Instance.GetItemStatus(inItem.IDString) == ItemStatus.Locked && PersistentPlayerData.Instance.PlayerLevelNum < inItem.RequiredPlayerLevel)
        {
            _BuyForSoftButton.IsShaded = true;
            _BuyForSoftButton.DisabledText = LM.Localize("Requires Level") + " " + inItem.RequiredPlayerLevel;
        }
        else
        {
            _BuyForSoftButton.IsShaded = false;
        }
    }

    /// <summary>
    /// Refreshes the text and buttons for an item and can also preview it on the mannequin. Callers
    /// pass false when the model already shows the item or after a currency change or equip.
    /// </summary>
    private void UpdateForSelectedItem(ItemData inSelectedItem, bool inShouldUpdateMannequin)
    {
        UpdateItemNameAndDescription(inSelectedItem);
        UpdateItemActionButtons(inSelectedItem);
        if (inShouldUpdateMannequin)
        {
            UpdateMannequin(inSelectedItem);
        }
    }

    /// <summary>
    /// Chooses the buttons from two inputs: whether a next-level cost exists, and the saved status.
    /// With a cost, Owned shows only the wide Equip button; any other status shows both buy
    /// buttons, with Upgrade for Equipped and Buy otherwise. Without a cost both buy buttons hide:
    /// Owned shows Equip, Equipped shows Maxxed for always-multi-equipped slots or the Equipped
    /// label otherwise, and any other status leaves the wide button and the action label as they
    /// were.
    /// </summary>
    private void UpdateItemActionButtons(ItemData inSelectedItem)
    {
        // Cleared first so that only the single-equipped Equipped branch below shows it.
        _EquippedLabel.text = string.Empty;
        
        // Kept for the buy handlers, which check whether the player can afford this exact cost.
        _SelectedItemCost = ItemUtils.GetCostForNextLevel(inSelectedItem);
        ItemStatus status = PersistentPlayerData.Instance.GetItemStatus(inSelectedItem.IDString);
        if (_SelectedItemCost != null)
        {
            if (status == ItemStatus.Owned)
            {
                _BuyForSoftButton.Hide();
                _BuyForHardButton.Hide();
                _ActionLabel.text = string.Empty;
                _WideButtonLabel.text = LM.Localize("Equip");
                _WideButtonType = BuyButtonType.Equip;
                _WideButton.SetActive(true);
            }
            else
            {
                if (status == ItemStatus.Equipped)
                {
                    _ActionLabel.text = LM.Localize("Upgrade");
                }
                else
                {
                    _ActionLabel.text = LM.Localize("Buy");
                }

                _BuyForHardButton.SetCost(_SelectedItemCost, CurrencyOption.Hard, PersistentPlayerData.Instance.PlayerBank);
                _BuyForHardButton.Show();

                _BuyForSoftButton.SetCost(_SelectedItemCost, CurrencyOption.Soft, PersistentPlayerData.Instance.PlayerBank);
                // The mask is applied after SetCost and before Show, so the shading is already set
                // when the button appears.
                UpdateGoldBuyButtonMask(inSelectedItem);
                _BuyForSoftButton.Show();

                _WideButton.SetActive(false);
            }
        }
        else
        {
            _BuyForSoftButton.Hide();
            _BuyForHardButton.Hide();
            
            if (status == ItemStatus.Owned)
            {
                _ActionLabel.text = string.Empty;
                _WideButtonLabel.text = LM.Localize("Equip");
                _WideButtonType = BuyButtonType.Equip;
                _WideButton.SetActive(true);
            }
            else if (status == ItemStatus.Equipped)
            {
                if (ItemManager.Instance.GetItemSlotInfo(inSelectedItem.ItemSlotType).ItemSlotBehavior == ItemSlotBehavior.MultiEquippedAlways)
                {
                    _ActionLabel.text = LM.Localize("Maxxed");
                }
                else
                {
                    _ActionLabel.text = string.Empty;
                    _EquippedLabel.text = LM.Localize("Equipped");
                }
                
                _WideButtonType = BuyButtonType.Upgrade;
                _WideButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the stats comparison in one of three ways. In a single-equip slot where the selection
    /// is not the equipped item, the selection's stats are compared with the equipped item's
    /// current stats. The selection uses its current level if owned and its next level otherwise.
    /// In any other case, when an upgrade or purchase is available, the next level is compared with
    /// the current level; when none is available, the current stats are shown alone.
    /// </summary>
    private void UpdateItemNameAndDescription(ItemData inSelectedItem)
    {
        ItemName = inSelectedItem.Name;
        ItemSlotType slotType = inSelectedItem.ItemSlotType;
        ItemSlotInfo info = ItemManager.Instance.GetItemSlotInfo(slotType);

        ItemData equippedItem = PersistentPlayerData.Instance.GetEquippedItem(slotType);

        ItemStats nextLevelStats;
        ItemStats currentLevelStats;
        if (info.ItemSlotBehavior == ItemSlotBehavior.SingleEquipped && equippedItem != inSelectedItem)
        {
            bool isOwned = PersistentPlayerData.Instance.GetItemStatus(inSelectedItem.IDString) == ItemStatus.Owned;
            // For example, an unowned item previews the level it would be bought at, while an
            // owned but unequipped one shows the level it already has.
            nextLevelStats = isOwned ? ItemUtils.GetStatsForCurrentLevel(inSelectedItem) : ItemUtils.GetStatsForNextLevel(inSelectedItem);
            currentLevelStats = ItemUtils.GetStatsForCurrentLevel(equippedItem);
        }
        else
		{
            if (ItemUtils.IsUpgradeOrPurchaseAvailable(inSelectedItem))
            {
                nextLevelStats = ItemUtils.GetStatsForNextLevel(inSelectedItem);
                currentLevelStats = ItemUtils.GetStatsForCurrentLevel(inSelectedItem);
            }
            else
            {
                nextLevelStats = ItemUtils.GetStatsForCurrentLevel(inSelectedItem);
                currentLevelStats = null;
            }
        }

        // When no stats come back, the old stats text is left unchanged.
        if (nextLevelStats != null)
        {
            ItemStatsDescription = ItemStatDescriptionBuilder.GetStatDescription(nextLevelStats, currentLevelStats);
        }

        // When the description panel is open, the new text is queued and the panel slides out;
        // when it is closed, the label is set directly. Both paths convert the description through
        // LM.Localize once: here explicitly, and below inside the ItemDescription setter.
        if (_ItemDescriptionSlideIn.IsOpen)
        {
            _ItemDescriptionSlideIn.DelayedDescriptionText = LM.Localize(inSelectedItem.Description);
            _ItemDescriptionSlideIn.SlideOut();
        }
        else
        {
            ItemDescription = inSelectedItem.Description;
        }
        
    }

    public void UpdateMannequin(ItemData inSelectedItem)
    {
        // Only slots ordered at or below Bracelet in the enum can be shown on the mannequin.
        if (Intro.Instance && inSelectedItem.ItemSlotType <= ItemSlotType.Bracelet)
        {
            Intro.Instance.PlayerMannequin.VisuallyEquipItem(inSelectedItem);
        }
    }

    /// <summary>
    /// Marks the item as seen and refreshes the selected category's sticker before the details
    /// update. The flag says whether the caller already changed the character model; if it did, the
    /// mannequin is left alone.
    /// </summary>
    public void MenuItemPressed(ShopMenuItem inMenuItem, bool inItemOnCharacterModelWasUpdatedImmediately)
    {
        PersistentPlayerData.Instance.HandleSeenItem(inMenuItem.ItemData);
        _CategorySelector.SelectedCategoryButton.UpdateSticker();
        UpdateForSelectedItem(inMenuItem.ItemData, !inItemOnCharacterModelWasUpdatedImmediately);
        DoTutorialActionWhenItemPressed(inMenuItem);
    }

    /// <summary>
    /// Refused with the wrong-button sound during any tutorial, and ignored while a transition
    /// runs. Otherwise it restores normal time, clears the menu stack, swaps the shop for a Loading
    /// overlay and starts the game one frame later.
    /// </summary>
    public void HandlePlayButtonPress()
    {
        if (ShopTutorialType != ShopTutorialType.None)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
            return;
        }
        if (IsTransitioning)
        {
            return;
        }
        
        Time.timeScale = 1f;
        ResetMannequin();
        MenuManager.Instance.ClearStack();
        PrepareForLoading();
        
        StartCoroutine(StartGameInAFrame());
    }

    IEnumerator StartGameInAFrame()
    {
        // Let it idle for a frame before start loading 
        // because we need it to repaint the screen.
        yield return null;

        StartLevelManager.Instance.StartGame(null);
    }

    /// <summary>
    /// Has the same tutorial check as play. It then restores normal time, pops this menu off to the
    /// right and moves the camera to the MainMenu position.
    /// </summary>
    public void HandleBackButtonPress ()
    {
        if (ShopTutorialType != ShopTutorialType.None)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
            return;
        }
        Time.timeScale = 1f;
        
        ResetMannequin();
        MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight, true);
        CameraTransitionManager transMan = Camera.main.GetComponent<CameraTransitionManager>();
        if (transMan)
        {
            transMan.TransitionToPosition("MainMenu");
        }
    }

    /// <summary>
    /// Each add-currency button is refused during tutorials and otherwise opens the buy popup for
    /// its currency through ShowBuyCurrencyPopup.
    /// </summary>
    public void HandleAddRezButtonPress()
    {
        if (ShopTutorialType != ShopTutorialType.None)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
            return;
        }
        ShowBuyCurrencyPopup(CurrencyType.Rez);
    }

    public void HandleAddBlingoniteButtonPress()
    {
        if (ShopTutorialType != ShopTutorialType.None)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
            return;
        }
        ShowBuyCurrencyPopup(CurrencyType.Hard);
    }

    /// <summary>
    /// Offers the GoldDoubler3 item as a hint and does nothing when a gold doubler is already
    /// owned; UpdateCurrencyDisplay hides this button in that case.
    /// </summary>
    public void HandleAddGoldButtonPress()
    {
        if (ShopTutorialType != ShopTutorialType.None)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
            return;
        }
        if (!ItemUtils.HasGoldDoubler())
        {
            ShowHint(new Hint(ItemManager.Instance.GetItemByID("GoldDoubler3")));
        }
    }

    /// <summary>
    /// Always buys the item selector's current selection, with the currency chosen by the button
    /// that was pressed.
    /// </summary>
    private void HandleBuyOrUpgradeItemConfirmed(CurrencyOption inCurrencyOption)
    {
        BuyOrUpgradeItemAndGiveFeedback(_ItemSelector.SelectedItem, inCurrencyOption);
    }

    /// <summary>
    /// A saved level below zero, such as -1, sends the item to BuyItem; a level of 0 or more sends
    /// it to UpgradeItem. When Intro exists the flourish plays and calls OnBuyFlourishFinished at
    /// its end; without Intro, OnBuyFlourishFinished runs at once.
    /// </summary>
    public void BuyOrUpgradeItemAndGiveFeedback(ItemData inItem, CurrencyOption inCurrencyOption)
    {
        // Recorded first so that OnBuyFlourishFinished can fall back to it.
        _LastItemBought = inItem;
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PurchaseItemClip);
        int currentLevel = PersistentPlayerData.Instance.GetItemLevel(inItem);
        if (currentLevel < 0)
        {
            PersistentPlayerData.Instance.BuyItem(inItem, inCurrencyOption);
        }
        else
        {
            PersistentPlayerData.Instance.UpgradeItem(inItem, inCurrencyOption);
        }

        if (Intro.Instance)
        {
            // The mannequin's first-purchase flag is set only for the RustyBucket purchase during
            // the Helmet tutorial.
            if (ShopTutorialType == ShopTutorialType.Helmet && inItem.IDString == "RustyBucket")
            {
                Intro.Instance.PlayerMannequin.IsFirstPurchase = true;
            }
            DoEquipActions(inItem);
        }
        else
        {
            OnBuyFlourishFinished();
        }
    }

    /// <summary>
    /// Accepted only in the Helmet tutorial or when no tutorial runs. A locked item above the
    /// player's level shows a dialog instead. An affordable item is bought with soft currency.
    /// Otherwise the conversion popup opens with no completion callback.
    /// </summary>
    public void HandleBuyItemForSoftButtonPress()
    {
        if (ShopTutorialType == ShopTutorialType.Helmet || ShopTutorialType == ShopTutorialType.None)
        {
            if (PersistentPlayerData.Instance.GetItemStatus(_ItemSelector.SelectedItem.IDString) == ItemStatus.Locked && PersistentPlayerData.Instance.PlayerLevelNum < _ItemSelector.SelectedItem.RequiredPlayerLevel)
            {
                SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Level Not High Enough!"), LM.Localize("LockedUseBlingonite"), LM.Localize("Okay"));
            }
            else if (PersistentPlayerData.Instance.PlayerBank.CanAfford(_SelectedItemCost, CurrencyOption.Soft))
            {
                _SoftBuyTutorialArrow.SetActive(false);
                HandleBuyOrUpgradeItemConfirmed(CurrencyOption.Soft);
            }
            else
            {
                ShowCurrencyConversionPopup(_ItemSelector.SelectedItem, null);
            }
        }
        else
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
        }
    }

    /// <summary>
    /// Accepted with no tutorial, in the Axe tutorial, or in WelcomeBack only while
    /// BoomShroomDamageIncrease is selected. &amp;&amp; binds tighter than ||, so the item check
    /// applies to WelcomeBack alone. When the player cannot afford it, the buy-currency popup opens
    /// instead.
    /// </summary>
    public void HandleBuyItemForHardButtonPress()
    {
        if (ShopTutorialType == ShopTutorialType.Axe || ShopTutorialType == ShopTutorialType.None ||
            ShopTutorialType == ShopTutorialType.WelcomeBack && _ItemSelector.SelectedItem.IDString == "BoomShroomDamageIncrease")
        {
            if (PersistentPlayerData.Instance.PlayerBank.CanAfford(_SelectedItemCost, CurrencyOption.Hard))
            {
                // The hard-buy pointer, highlight and tutorial text are switched off once the
                // purchase goes ahead.
                _HardBuyTutorialArrow.SetActive(false);
                _BlingoniteTutorialHighlight.SetActive(false);
                HideTutorialText();
                HandleBuyOrUpgradeItemConfirmed(CurrencyOption.Hard);
            }
            else
            {
                ShowBuyCurrencyPopup(CurrencyType.Hard);
            }
        }
        else
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
        }
    }

    /// <summary>
    /// Needs Intro and a CameraTransitionManager on the main camera; both callers check Intro
    /// first. It hides the menus at full time scale and picks the flourish by slot. Mammoth items
    /// play on the mammoth mannequin and move the camera to MammothFlourish. PowerUp items use a
    /// camera position named after the item ID plus Flourish. Other slots equip the item visually
    /// and use the slot name plus Flourish, so a Bracelet item goes to BraceletFlourish. Each
    /// flourish calls OnBuyFlourishFinished when it ends.
    /// </summary>
    public void DoEquipActions(ItemData inItem)
    {
        CameraTransitionManager transMan = Camera.main.GetComponent<CameraTransitionManager>();
        Time.timeScale = 1f;
        HideMenus();
        if (inItem.ItemSlotType == ItemSlotType.Mammoth)
        {
            Intro.Instance.MammothMannequin.PlayBuyFlourish(inItem.IDString, OnBuyFlourishFinished);
            transMan.TransitionToPosition("MammothFlourish",0.5f);
        }
        else if (inItem.ItemSlotType == ItemSlotType.PowerUp)
        {
            Intro.Instance.PlayerMannequin.PlayBuyFlourish(inItem.IDString, OnBuyFlourishFinished);
            transMan.TransitionToPosition(inItem.IDString + "Flourish",0.5f);
        }
        else
        {
            Intro.Instance.PlayerMannequin.HandleItemEquipped(inItem);
            Intro.Instance.PlayerMannequin.PlayBuyFlourish(inItem.ItemSlotType, OnBuyFlourishFinished);
            transMan.TransitionToPosition(inItem.ItemSlotType.ToString() + "Flourish", 0.5f);
        }
        
        _ItemSelector.HandleItemEquipped();
    }

    /// <summary>
    /// Equip saves the selection as equipped, plays the equip flourish when Intro exists, and
    /// refreshes the buttons without touching the mannequin. The Upgrade case leaves everything as
    /// it is.
    /// </summary>
    public void HandleWideButtonPress()
    {
        ItemData selectedItem = _ItemSelector.SelectedItem;
        switch (_WideButtonType)
        {
            case BuyButtonType.Equip:
                PersistentPlayerData.Instance.EquipItem(selectedItem);
                if (Intro.Instance)
                {
                    DoEquipActions(selectedItem);
                }
                UpdateForSelectedItem(selectedItem, false);
                break;
            case BuyButtonType.Upgrade:
                break;
        }
    }

    // popup handlers
    private void ShowBuyCurrencyPopup(CurrencyType inCurrencyType)
    {
        HandlePopUpShown();
        SharedUI.Instance.ShowBuyCurrencyPopupIfAllowed(inCurrencyType, transform.parent,HandlePopUpClosed);
    }

    // Event Handlers
    protected void HandleCurrencyChange()
    {
        UpdateCurrencyDisplay();
        if (_ItemSelector.SelectedItem != null)
        {
            UpdateForSelectedItem(_ItemSelector.SelectedItem, false);
        }
    }
    protected void HandleIAPComplete(IAPManager.Error inError)
    {
        SharedUI.Instance.NGUIHandleIAPComplete(inError);
    }
    /// <summary>
    /// The thanks message appears only when the video finishes with no error; any other result
    /// shows nothing here.
    /// </summary>
    protected void HandleWatchVideoComplete(Ads.Error inError)
    {
        if (inError == Ads.Error.None)
        {
            SharedUI.Instance.ShowThanksForReward();
        }
    }

    /// <summary>
    /// Each panel's start position is its laid-out position plus an offset. The header moves up by
    /// its height plus 450, the category bar moves left by its width plus 30, and the item panel
    /// moves down by its own height plus the description background's height plus 80. For example,
    /// an item panel 200 high over a 120 high background starts 400 units below its place.
    /// </summary>
    private void InitAnchorTweens()
    {
        if (_TweenPositionHeader)
        {
            InitTween(_TweenPositionHeader, new Vector3(0, _TweenPositionHeader.GetComponent<UIWidget>().height + 450), true);
        }
        if (_TweenPositionCategory)
        {
            InitTween(_TweenPositionCategory, new Vector3(-30 - _TweenPositionCategory.GetComponent<UIWidget>().width, 0, 0), true);
        }

        bool shouldReset = true;
        // Cleared as the item tween rewinds, so the next category press slides the panel in again.
        _IsItemSelectorInPosition = false;
        
        InitTween(_TweenPositionItem, new Vector3(0, -80 - _TweenPositionItem.GetComponent<UIWidget>().height - _DescriptionBGRect.height, 0), shouldReset);
    }

    /// <summary>
    /// Updates the anchors first so that localPosition is the laid-out spot. That spot becomes the
    /// tween end and the spot plus the offset becomes the start. Resetting rewinds the tween to its
    /// start, putting the widget off-screen until PlayForward.
    /// </summary>
    private void InitTween(TweenPosition inTweenPos, Vector3 inDefaultOffset, bool inShouldReset)
    {
        UIWidget widget = inTweenPos.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.UpdateAnchors();
        }
        Vector3 oldTo = inTweenPos.transform.localPosition;
        inTweenPos.to = oldTo;
        inTweenPos.from = oldTo + inDefaultOffset;
        inTweenPos.duration = MenuTweenDuration;
        if (inShouldReset)
        {
            inTweenPos.ResetToBeginning();
        }
    }

    /// <summary>
    /// The header and category bar always slide in. The item panel slides in only when asked and
    /// when no Helmet, Axe or WelcomeBack tutorial runs; those tutorials bring it in on a category
    /// press. The multiplayer notice is shown again as well.
    /// </summary>
    public void ShowMenus(bool inShouldShowItems)
    {
        _TweenPositionHeader.PlayForward();
        _TweenPositionCategory.PlayForward();
        if (inShouldShowItems)
        {
            switch (ShopTutorialType)
            {
                case ShopTutorialType.Helmet:
                case ShopTutorialType.Axe:
                case ShopTutorialType.WelcomeBack:
                    break;
                default:
                    _TweenPositionItem.PlayForward();
                    break;
            }
        }
        DisplayMultiplayerNotice();
    }

    /// <summary>
    /// Reverses all three slides and hides every tutorial text box, the multiplayer notice
    /// included; ShowMenus brings the notice back.
    /// </summary>
    public void HideMenus()
    {
        _TweenPositionHeader.PlayReverse();
        _TweenPositionCategory.PlayReverse();
        _TweenPositionItem.PlayReverse();
        HideTutorialText();
    }

    /// <summary>
    /// A hint is shown only when no tutorial runs and HintManager returns a cached shop hint.
    /// </summary>
    private void DisplayHintIfAppropriate()
    {
        if (ShopTutorialType == ShopTutorialType.None)
        {
            Hint hintToShow = HintManager.Instance.GetCachedShopHint();

            if (hintToShow != null)
            {
                ShowHint(hintToShow);
            }
        }
    }

    /// <summary>
    /// The popup sits under the same parent as this menu, at unit scale and z -50. Its close
    /// callback lowers the popup count that HandlePopUpShown raised.
    /// </summary>
    private void ShowHint(Hint inHint)
    {
        HandlePopUpShown();

        GameObject go = Instantiate(_ShopHintPopupPrefab) as GameObject;
        go.transform.parent = transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 0, -50);
        go.SetActive(true);
        ShopHintPopup popup = go.GetComponent<ShopHintPopup>();
        popup.Show(inHint,this, () => HandlePopUpClosed());
    }

    /// <summary>
    /// Pre-decrement: the item selector is told only when the count drops from 1 to 0.
    /// </summary>
    public void HandlePopUpClosed()
    {
        if (--_NumberOfPopupsShowing == 0)
        {
            _ItemSelector.HandleLastPopupClosed();
        }
    }

    /// <summary>
    /// Post-increment: the selector is told only when the count goes from 0 to 1. For example,
    /// opening a hint and then a currency popup notifies once, and closing both notifies once more.
    /// </summary>
    public void HandlePopUpShown()
    {
        if (_NumberOfPopupsShowing++ == 0)
        {
            _ItemSelector.HandleFirstPopupOpened();
        }
    }

    /// <summary>
    /// The popup's result goes to inOnDone after the count drops; a null inOnDone is allowed and
    /// skipped. The popup sits at z -400 under the same parent.
    /// </summary>
    public void ShowCurrencyConversionPopup(ItemData inCannotAfford, Action<bool> inOnDone)
    {
        HandlePopUpShown(); // Hide the item selector during buy
        GameObject go = Instantiate(_CurrencyConversionPopupPrefab.gameObject) as GameObject;
        go.transform.parent = transform.parent;
        go.transform.localScale = Vector3.one;

        go.transform.localPosition = new Vector3(0, 0, -400);

        go.SetActive(true);
        CurrencyConversionPopup popup = go.GetComponent<CurrencyConversionPopup>();
        popup.Show(this, inCannotAfford, (bool inB) =>
            { 
                HandlePopUpClosed(); 
                if (inOnDone != null)
                {
                    inOnDone(inB); 
                }
            });
    }

    /// <summary>
    /// Hides this menu's tutorial arrows, the hard-currency highlight and all four text boxes.
    /// </summary>
    private void DisableTutorialUI()
    {
        _SoftBuyTutorialArrow.SetActive(false);
        _HardBuyTutorialArrow.SetActive(false);
        _BlingoniteTutorialHighlight.SetActive(false);
        _PlayTutorialArrow.SetActive(false);
        HideTutorialText();
        _InventoryTutorialArrow.SetActive(false);
    }

    private void ResetMannequin()
    {
        if (Intro.Instance)
        {
            Intro.Instance.PlayerMannequin.ResetToEquippedItems();
        }
    }

    // prepares the view for Loading - hides queues etc
    private void PrepareForLoading()
    {
        _CategorySelector.gameObject.SetActive(false);
        _TweenPositionHeader.gameObject.SetActive(false);
        _ItemSelector.gameObject.SetActive(false);
        _ItemRoot.SetActive(false);
        // Switched off here because ShowTutorialText below turns on only its own box and hides no
        // others.
        _MultiplayerTutorialTextBox.SetActive(false);
        ShowTutorialText(LM.Localize("Loading"), TutorialTextTarget.Overlay);
    }

    /// <summary>
    /// Runs the tutorial step first, then restores the view. With a category selected, the camera
    /// goes back to it and the selected item is scrolled to and refreshed. With none, the last
    /// bought item's category is opened by its slot name, and that item is scrolled to and
    /// refreshed. When Intro exists the menus come back, with the item panel only if a category is
    /// selected by then, and time drops back to the shop scale.
    /// </summary>
    private void OnBuyFlourishFinished()
    {
        DoTutorialActionAfterBuyFlourish();
        if (_CategorySelector.SelectedCategoryButton != null)
        {
            CameraTransitionManager transMan = Camera.main.GetComponent<CameraTransitionManager>();
            if (transMan && gameObject.activeSelf)
            {
                transMan.TransitionToPosition(_CategorySelector.SelectedCategoryButton.Name);
            }
            
            _ItemSelector.ScrollToShopMenuItem(_ItemSelector.SelectedMenuItem, false);
            UpdateForSelectedItem(_ItemSelector.SelectedItem, false);
        }
        else if (_LastItemBought != null)
        {
            CameraTransitionManager transMan = Camera.main.GetComponent<CameraTransitionManager>();
            if (transMan && gameObject.activeSelf)
            {
                transMan.TransitionToPosition(_LastItemBought.ItemSlotType.ToString());
            }
            
            // The category is looked up by the slot type's name, so this fallback relies on
            // category names matching ItemSlotType names.
            _CategorySelector.CatgoryIconPressed(_CategorySelector.GetShopMenuCategoryByName(_LastItemBought.ItemSlotType.ToString()), true);
            _ItemSelector.ScrollToShopMenuItem(_ItemSelector.GetShopMenuItemById(_LastItemBought.IDString), false);
            UpdateForSelectedItem(_LastItemBought, false);
        }
        _CategorySelector.UpdateStickers();
        
        if (Intro.Instance)
        {
            ShowMenus(_CategorySelector.SelectedCategoryButton != null);
        }

        Time.timeScale = kShopTimeScale;
    }

    private void SetTopTutorialTexture(Texture2D inTexture)
    {
        _MultiplayerTutorialIconTexture.mainTexture = inTexture;
    }
    
    #region Tutorial

    /// <summary>
    /// Turns on one box without hiding the others, so earlier texts stay up until HideTutorialText
    /// runs.
    /// </summary>
    private void ShowTutorialText(string inText, TutorialTextTarget inTarget)
    {
        switch (inTarget)
        {
            case TutorialTextTarget.Upper:
                _TutorialTextBox.SetActive(true);
                _TutorialTextLabel.text = inText;
                break;
            case TutorialTextTarget.Lower:
                _RelicTutorialTextBox.SetActive(true);
                _RelicTutorialTextLabel.text = inText;
                break;
            case TutorialTextTarget.Overlay:
                _OverlayTutorialTextBox.SetActive(true);
                _OverlayTutorialTextLabel.text = inText;
                break;
            case TutorialTextTarget.Top:
                _MultiplayerTutorialTextBox.SetActive(true);
                _MultiplayerTutorialTextLabel.text = inText;
                break;
        }
    }

    private void HideTutorialText()
    {
        _TutorialTextBox.SetActive(false);
        _RelicTutorialTextBox.SetActive(false);
        _OverlayTutorialTextBox.SetActive(false);
        _MultiplayerTutorialTextBox.SetActive(false);
    }

    /// <summary>
    /// Targets the level after the saved one; a saved level of 2 uses level 3's cost, and a saved
    /// -1 uses level 0.
    /// </summary>
    private void GiveCurrencyForItem(string inItemID, CurrencyType inCurrencyType)
    {
        GiveCurrencyForItem(inItemID, PersistentPlayerData.Instance.GetItemLevel(inItemID) + 1, inCurrencyType);
    }

    /// <summary>
    /// Raises the balance to exactly the cost of the given level in one currency and never takes
    /// currency away. For example, with a cost of 500 and 320 held it adds 180, and with 600 held
    /// it adds nothing.
    /// </summary>
    private void GiveCurrencyForItem(string inItemID, int inLevelIndex, CurrencyType inCurrencyType)
    {
        ItemData item = ItemManager.Instance.GetItemByID(inItemID);
        int cost = item.GetCostForLevel(inLevelIndex)[inCurrencyType];
        int havingCurrency = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(inCurrencyType);
        if (havingCurrency < cost)
        {
            PersistentPlayerData.Instance.PlayerBank.AddCurrency(inCurrencyType, cost - havingCurrency);
        }
    }

    /// <summary>
    /// Picks at most one tutorial, testing in this order: Helmet while TutorialStage is below 1;
    /// Axe while HDSpecial's status is ordered below Owned; WelcomeBack when it is flagged or
    /// forced; Inventory when a relic is held and that tutorial is unseen, or when forced. Helmet
    /// and Axe grant just enough currency for their item's level 0 cost. WelcomeBack grants hard
    /// currency for the next level of BoomShroomDamageIncrease.
    /// </summary>
    private void DoTutorialActionOnStart()
    {
        if ((int)PersistentPlayerData.Instance.TutorialStage < 1) // helmet
        {
            ShopTutorialType = ShopTutorialType.Helmet;
            GiveCurrencyForItem("RustyBucket", 0, CurrencyType.Gold);
            PersistentPlayerData.Instance.UnlockItem("RustyBucket");
        }
        else if (PersistentPlayerData.Instance.GetItemStatus("HDSpecial") < ItemStatus.Owned) // axe
        {
            ShopTutorialType = ShopTutorialType.Axe;
            GiveCurrencyForItem("HDSpecial", 0, CurrencyType.Hard);
            ItemData axe = ItemManager.Instance.GetItemByID("HDSpecial");
            // Sets the axe's required level one above the player's, so while the axe is Locked the
            // soft-currency button is shaded by UpdateGoldBuyButtonMask.
            axe.RequiredPlayerLevel = PersistentPlayerData.Instance.PlayerLevelNum + 1;
        }
        else if (PersistentPlayerData.Instance.ShowWelcomeBackShopTutorial || CheatManager.Instance.ShouldForceWelcomeBackTutorial)
        {
            ShopTutorialType = ShopTutorialType.WelcomeBack;
            ShowTutorialText(LM.Localize("WelcomeBackTutorial"), TutorialTextTarget.Upper);

            GiveCurrencyForItem("BoomShroomDamageIncrease", CurrencyType.Hard);
        }
        else if ((!PersistentPlayerData.Instance.HasSeenInventoryTutorial && PersistentPlayerData.Instance.PlayerBank.HasRelic) || CheatManager.Instance.ShouldForceRelicTutorial)
        {
            ShopTutorialType = ShopTutorialType.Inventory;
            ShowTutorialText(LM.Localize("RelicTutorial"), TutorialTextTarget.Lower);
            _InventoryTutorialArrow.SetActive(true);
            // Inventory presses reach DoTutorialActionsWhenInventoryPressed only in this tutorial.
            _InventoryDropdown.OnPressed = DoTutorialActionsWhenInventoryPressed;
        }
    }

    private void DoTutorialActionsOnInitialLateUpdate()
    {
    }

    /// <summary>
    /// Reacts only when the tutorial's target item is pressed. Helmet points at the soft buy
    /// button; Axe points at the hard buy button while the axe is still unowned; WelcomeBack
    /// highlights the target item, turns off dragging and points at the hard buy button.
    /// </summary>
    private void DoTutorialActionWhenItemPressed(ShopMenuItem inMenuItem)
    {
        switch (ShopTutorialType)
        {
            case ShopTutorialType.Helmet:
                if  (inMenuItem.ItemData.IDString == "RustyBucket")
                {
                    _SoftBuyTutorialArrow.SetActive(true);
                }
                break;
            case ShopTutorialType.Axe:
                if (inMenuItem.ItemData.IDString == "HDSpecial" && PersistentPlayerData.Instance.GetItemStatus("HDSpecial") < ItemStatus.Owned)
                {
                    _HardBuyTutorialArrow.SetActive(true);
                    _BlingoniteTutorialHighlight.SetActive(true);
                    ShowTutorialText(LM.Localize("AxeLockedUseBlingonite"), TutorialTextTarget.Upper);
                }
                break;
            case ShopTutorialType.WelcomeBack:
                if (inMenuItem.ItemData.IDString == "BoomShroomDamageIncrease")
                {
                    _ItemSelector.SetPimpedShopMenuItem("BoomShroomDamageIncrease");
                    _ItemSelector.SetEnabledAllDragObjects(false);
                    _HardBuyTutorialArrow.SetActive(true);
                    _BlingoniteTutorialHighlight.SetActive(true);
                    ShowTutorialText(LM.Localize("WelcomeBackTutorial3"), TutorialTextTarget.Upper);
                }
                break;
        }
    }

    /// <summary>
    /// In the Helmet, Axe and WelcomeBack tutorials, a category press moves the arrow from the
    /// category bar to the target item, and WelcomeBack also slides in the item panel and shows its
    /// next text. In the PowerUp step, any category press ends the tutorial.
    /// </summary>
    private void DoTutorialActionWhenCategoryPressed()
    {
        switch (ShopTutorialType)
        {
            case ShopTutorialType.Helmet:
                _CategorySelector.HideTutorialArrow();
                _ItemSelector.ShowTutorialArrow("RustyBucket");
                break;
            case ShopTutorialType.Axe:
                _CategorySelector.HideTutorialArrow();
                _ItemSelector.ShowTutorialArrow("HDSpecial");
                break;
            case ShopTutorialType.WelcomeBack:
                UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
                _TweenPositionItem.PlayForward();

                _CategorySelector.HideTutorialArrow();
                _ItemSelector.ShowTutorialArrow("BoomShroomDamageIncrease");

                ShowTutorialText(LM.Localize("WelcomeBackTutorial2"), TutorialTextTarget.Upper);
                break;
            case ShopTutorialType.PowerUp: // powerup is done, end tutorial
                _CategorySelector.HideTutorialArrow();
                HideTutorialText();
                // Setting None here lets play, back and both buy buttons work again.
                ShopTutorialType = ShopTutorialType.None;
                break;
        }
    }

    /// <summary>
    /// Axe and WelcomeBack end after their purchase's flourish and point at the play button; only
    /// WelcomeBack clears its saved flag. Any other tutorial type is left unchanged.
    /// </summary>
    private void DoTutorialActionAfterBuyFlourish()
    {
        switch (ShopTutorialType)
        {
            case ShopTutorialType.Axe: // axe done
                _ItemSelector.DisableTutorial();
                _PlayTutorialArrow.SetActive(true);
                ShopTutorialType = ShopTutorialType.None;
                break;
            case ShopTutorialType.WelcomeBack:
                _ItemSelector.DisableTutorial();
                ShowTutorialText(LM.Localize("WelcomeBackTutorial4"), TutorialTextTarget.Upper);
                _PlayTutorialArrow.SetActive(true);
                ShopTutorialType = ShopTutorialType.None;
                PersistentPlayerData.Instance.ShowWelcomeBackShopTutorial = false;
                break;
        }
    }

    /// <summary>
    /// Moves from the Inventory step to the PowerUp step and saves that the inventory tutorial was
    /// seen, so a later Start picks it again only when forced.
    /// </summary>
    private void DoTutorialActionsWhenInventoryPressed()
    {
        switch (ShopTutorialType)
        {
            case ShopTutorialType.Inventory:
                _InventoryTutorialArrow.SetActive(false);
                HideTutorialText();
                
                ShopTutorialType = ShopTutorialType.PowerUp;
                _CategorySelector.ShowTutorialArrow("PowerUp");
                ShowTutorialText(LM.Localize("PowerUpTutorial"), TutorialTextTarget.Lower);
                PersistentPlayerData.Instance.HasSeenInventoryTutorial = true;
                PersistentPlayerData.Instance.Save();
                break;
        }
    }
    #endregion
}
