/*
 * Shows a store popup for one currency. Init picks the products, title, icons and optional video
 * gift for the currency type, spawns one menu item per product, subscribes to ad and purchase
 * events, and slides the panel in. Each frame, Update refreshes the balance label and lays the
 * items out in a three-column grid sized from the container. A completed purchase or a successful
 * video calls DoClose, which fires the close callback once, slides the panel out and destroys the
 * object when the blackout fade ends. OnDestroy removes the handlers that Init added.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBuyCurrencyPopup : MonoBehaviour
{
    private List<ItemData> _Items = new List<ItemData>();
    private CurrencyType _CurrencyType;
    private Vector2 _GridSpacer = Vector2.one;

    /// <summary>
    /// Set when DoClose starts and never cleared. It blocks purchases, videos and repeated closing
    /// from then until the object is destroyed.
    /// </summary>
    private bool _IsTweening;
    private System.Action _OnClosed;

    [SerializeField]
    private UILabel _TitleLabel = null;
    [SerializeField]
    private UILabel _SelectedCurrencyLabel = null;

    [SerializeField]
    private UISprite _BgRectSprite = null;
    [SerializeField]
    private UISprite _BlackoutSprite = null;
    [SerializeField]
    private UISprite _SelectedCurrencySprite = null;
    [SerializeField]
    private UISprite _ButtonContainer = null;

    [SerializeField]
    private GameObject _CurrencyMenuItemPrefab = null;

    [SerializeField]
    private GameObject _BuyingRemovesAdsPrefab = null;

    [SerializeField]
    private UIWidget _WatchVideoButton = null;
    [SerializeField]
    private UILabel _WatchVideoButtonLabel = null;
    /// <summary>
    /// Index 0 shows the currency icon and index 1 the video icon, so Init needs at least two
    /// entries.
    /// </summary>
    [SerializeField]
    private UISprite[] _WatchVideoButtonSprites = new UISprite[0];

    [SerializeField]
    private Transform _ClickBlockerRoot;
    private ClickBlocker _ClickBlocker;

    /// <summary>
    /// Assigned only for Hard and Rez. For Gold it keeps its earlier value, null on a fresh popup,
    /// and that value is what the ad calls receive.
    /// </summary>
    private ItemData _VideoGiftItem;
    private List<Transform> _ItemTransforms = new List<Transform>();

    public void Init(CurrencyType inCurrencyType, System.Action inOnClosed)
    {
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);

        _CurrencyType = inCurrencyType;
        _BlackoutSprite.alpha = 0f;
        // A currency type not covered by the switch leaves this list empty, so no items are
        // spawned.
        _Items.Clear();
        _WatchVideoButtonSprites[1].spriteName = "MovieSlate";

        switch (_CurrencyType)
        {
            case CurrencyType.Gold:
                _Items = ItemManager.Instance.GetItemsForSlot(ItemSlotType.Gold);
                _TitleLabel.text = LM.Localize("BuyGold");
                _SelectedCurrencySprite.spriteName = "GoldBag";
                break;
            case CurrencyType.Hard:
                _Items = ItemManager.Instance.GetItemsForSlot(ItemSlotType.HardCurrency);
                _TitleLabel.text = LM.Localize("BuyBlingonite");
                _SelectedCurrencySprite.spriteName = "BlingoniteIcon";
                _VideoGiftItem = ItemManager.Instance.GetItemByID("VideoBling");
                // The button label shows the amount of this currency that the gift item grants.
                _WatchVideoButtonLabel.text = _VideoGiftItem.CurrencyBonusOnPurchase.GetCurrentValue(CurrencyType.Hard).ToString();
                _WatchVideoButtonSprites[0].spriteName = "BlingoniteIcon";
                break;
            case CurrencyType.Rez:
                _Items = ItemManager.Instance.GetItemsForSlot(ItemSlotType.ResurrectionToken);
                _TitleLabel.text = LM.Localize("BuyRez");
                _SelectedCurrencySprite.spriteName = "RezMenuheart";
                _VideoGiftItem = ItemManager.Instance.GetItemByID("GiftOfLove");
                _WatchVideoButtonLabel.text = _VideoGiftItem.CurrencyBonusOnPurchase.GetCurrentValue(CurrencyType.Rez).ToString();
                _WatchVideoButtonSprites[0].spriteName = "RezForSaleIcon1";
                break;
        }

        // The video button is shown only when tuning allows store videos and the ad service
        // reports a video for the gift item.
        bool shouldShowVideoButton = TuningVariables.Instance.ShouldShowVideoAdInStore
            && PlatformServices.Instance.Ads.IsVideoAvailableForItem(_VideoGiftItem);
        _WatchVideoButton.gameObject.SetActive(shouldShowVideoButton);

        for (int i = 0; i < _Items.Count; ++i)
        {
            GameObject thisItemGameObject = Instantiate(_CurrencyMenuItemPrefab) as GameObject;
            thisItemGameObject.transform.parent = _ButtonContainer.transform;
            thisItemGameObject.transform.localScale = Vector3.one;
            // The z of -100 applies only until the first Update, because RepositionItems rewrites
            // localPosition every frame with z set to 0.
            thisItemGameObject.transform.localPosition = new Vector3(0f, 0f, -100f);
            thisItemGameObject.SetActive(true);
            thisItemGameObject.name = "Currency Menu Item " + i;

            CurrencyMenuItem item = thisItemGameObject.GetComponent<CurrencyMenuItem>();
            // Each item receives HandleAttemptIAP as its purchase callback, along with its index
            // and data.
            item.Init(i, _Items[i], HandleAttemptIAP);

            _ItemTransforms.Add(thisItemGameObject.transform);
        }

        _OnClosed = inOnClosed;
        // The notice that buying removes ads is hidden once ads are already removed.
        _BuyingRemovesAdsPrefab.SetActive(!PersistentPlayerData.Instance.ShouldRemoveAds);

        SlideIn();

        // These subscriptions are removed in OnDestroy, so the handlers stay active until the
        // popup object is destroyed.
        PlatformServices.Instance.Ads.OnVideoWatchComplete += HandleVideoWatchComplete;
        PlatformServices.Instance.IAPManager.OnIAPComplete += HandleIAPComplete;
    }

    public void OnDestroy()
    {
        PlatformServices.Instance.Ads.OnVideoWatchComplete -= HandleVideoWatchComplete;
        PlatformServices.Instance.IAPManager.OnIAPComplete -= HandleIAPComplete;
    }

    private void HandleAttemptIAP(ItemData inChosenItem)
    {
        if (!_IsTweening)
        {
            // Only items that require real money go to the store. Anything else, including null,
            // is logged and not bought.
            if (inChosenItem == null || inChosenItem.SpecialRequirement != SpecialRequirement.RealMoney)
            {
                Debug.LogError("User tried to buy: " + inChosenItem);
            }
            else
            {
                // The click blocker covers the popup while the store purchase runs.
                SpawnClickBlocker(ClickBlocker.Reason.Purchase);
                PlatformServices.Instance.IAPManager.Purchase(inChosenItem.IDString, 1);
            }
        }
    }

    private void HandleVideoWatchComplete(Ads.Error inError)
    {
        // Any result other than Ads.Error.None leaves the popup open.
        if (inError == Ads.Error.None)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.SuccessfulIAP);
            DoClose();
        }
    }

    /// <summary>
    /// Closes on any result, success or error.
    /// </summary>
    private void HandleIAPComplete(IAPManager.Error inError)
    {
        DoClose();
    }

    public void WatchVideoForCurrency()
    {
        if (!_IsTweening)
        {
            SpawnClickBlocker(ClickBlocker.Reason.Video);
            // If the video cannot start, the blocker is removed at once and an error dialog is
            // shown. Otherwise the result arrives through HandleVideoWatchComplete.
            bool videoFetchStarted = PlatformServices.Instance.Ads.WatchVideoForItem(_VideoGiftItem, false);

            if (!videoFetchStarted)
            {
                HideClickBlocker();
                SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Couldn't Fetch Video!!"), LM.Localize("Unable to contact Video Network."), "Okay");
            }
        }
    }

    private void SpawnClickBlocker(ClickBlocker.Reason inReason)
    {
        _ClickBlocker = SharedUI.Instance.ShowClickBlocker(_ClickBlockerRoot, inReason);
    }

    private void HideClickBlocker()
    {
        // Unity object truthiness: this is false both for null and for a destroyed blocker.
        if (_ClickBlocker)
        {
            _ClickBlocker.Hide();
            _ClickBlocker = null;
        }
    }

    private void Start()
    {
        // The title and balance labels get the Asian label adjustment only when the current
        // language is flagged as Asian.
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_TitleLabel, 1f);
        SharedUI.Instance.AdjustUILabelForAsian(_SelectedCurrencyLabel, 1f);
    }

    private void SlideIn()
    {
        // Fades the blackout from the 0 alpha set in Init to 0.82 over 0.3 s.
        TweenAlpha blackoutTween = TweenAlpha.Begin(_BlackoutSprite.gameObject, 0.3f, 0.82f);
        blackoutTween.method = UITweener.Method.EaseOut;

        // The panel's placed position is the destination. The panel starts 640 units to the right
        // and slides back into place.
        Vector3 destinationPosition = _BgRectSprite.transform.localPosition;

        TweenPosition bgTween = UITweener.Begin<TweenPosition>(_BgRectSprite.gameObject, 0.3f);
        bgTween.to = destinationPosition;
        bgTween.from = destinationPosition + Vector3.right * 640f;
    }

    private void Show()
    {
        gameObject.SetActive(true);
    }

    private void Update()
    {
        // The N0 format adds group separators and drops decimals. For example, 12345 becomes
        // "12,345" under an English culture.
        _SelectedCurrencyLabel.text = string.Format("{0:N0}", PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(_CurrencyType));
        RepositionItems();
    }

    private void RepositionItems()
    {
        // Each cell is a third of the container's width and half its height, minus 10 each way.
        // Example: a 600×400 container gives 190×190.
        _GridSpacer = new Vector2(_ButtonContainer.width / 3f - 10f, _ButtonContainer.height / 2f - 10f);

        // The first row starts at the left column (-x) and half a cell above center, so two full
        // rows sit symmetrically about the container's center.
        float x = -_GridSpacer.x;
        float y = 0.5f * _GridSpacer.y;

        // numRemainderStart is the index of the first item in a partial last row, and numLastRow
        // is the number of items in that row. Both are 0 when the count is a multiple of 3.
        int numRemainderStart = _ItemTransforms.Count - _ItemTransforms.Count % 3;
        int numLastRow = _ItemTransforms.Count % 3;

        for (int i = 0; i < _ItemTransforms.Count; ++i)
        {
            _ItemTransforms[i].localPosition = new Vector3(x, y, 0f);
            if (i % 3 == 2)
            {
                y -= _GridSpacer.y;

                // After the third item of a row, the next row starts at the left column unless it
                // is the partial last row, which is centered. Example: with 5 items and x = 190,
                // numRemainderStart is 3. At i = 2 the test fails, so x = -95, placing items 3 and
                // 4 at -95 and 95.
                if (i < numRemainderStart - 1)
                {
                    x = -_GridSpacer.x;
                }
                else
                {
                    x = -0.5f * (numLastRow - 1) * _GridSpacer.x;
                }
            }
            else
            {
                x += _GridSpacer.x;
            }
        }
    }

    private void DoClose()
    {
        // This guard makes closing run once, even if both a purchase result and a video result
        // arrive.
        if (!_IsTweening)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);

            _IsTweening = true;

            if (_OnClosed != null)
            {
                // The close callback fires at the start of the slide-out, before the object is
                // destroyed.
                _OnClosed();
            }

            TweenAlpha blackoutTween = TweenAlpha.Begin(_BlackoutSprite.gameObject, 0.3f, 0f);
            blackoutTween.method = UITweener.Method.EaseIn;
            // DestroySelf runs once when the 0.3 s blackout fade finishes, which removes the
            // popup.
            EventDelegate.Add(blackoutTween.onFinished, DestroySelf, true);

            // Slides the panel to x = 640, off to the right, keeping its y and z.
            Vector3 destinationPosition = new Vector3(640f, _BgRectSprite.transform.localPosition.y, _BgRectSprite.transform.localPosition.z);

            TweenPosition bgTween = TweenPosition.Begin(_BgRectSprite.gameObject, 0.3f, destinationPosition);
            bgTween.method = UITweener.Method.EaseIn;
        }
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }
}
