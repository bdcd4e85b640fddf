/*
 * Drives a shop hint popup that shows a hint's text, picture and buttons, then acts on the
 * player's choice. Show copies the hint into the labels and picks the buttons, sets up
 * item-specific content and event subscriptions, and slides the panel in. The button handlers
 * route by hint type to buying with soft or hard currency, in-app purchase, video ads, rating,
 * social sign-in or likes, or the free-stuff menu, and most paths end in DoClose. DoClose runs the
 * caller's callback and slides the panel out; the object is destroyed when that slide ends, and
 * OnDestroy removes the event handlers that Show or InitForItem may have added.
 */
using System;
using UnityEngine;

internal class ShopHintPopup : MonoBehaviour
{
    [SerializeField] private GameObject _ItemGlow;
    [SerializeField] private Transform _TurnTable;
    [SerializeField] private UILabel _Header;
    [SerializeField] private UILabel _Title;
    [SerializeField] private UILabel _Body;
    [SerializeField] private UILabel _Stats;
    [SerializeField] private UITexture _HintTexture;
    [SerializeField] private ShopBuyButton _LeftButton;
    [SerializeField] private ShopBuyButton _RightButton;
    [SerializeField] private UIWidgetReplacer _LeftButtonReplacer;
    [SerializeField] private UIWidgetReplacer _RightButtonReplacer;
    [SerializeField] private UISprite _BlackOutSprite;
    [SerializeField] private GameObject _PaperBackground;
    [SerializeField] private UISprite _FreeStuffButton;
    [SerializeField] private Transform _ClickBlockerRoot;

    /// <summary>
    /// Icon-bearing copies of the buy buttons, made only for item hints whose next level has a
    /// cost; they stay null otherwise, which is why UpdateCostButtons checks them.
    /// </summary>
    private ShopBuyButton _LeftButtonWithIcon;
    private ShopBuyButton _RightButtonWithIcon;

    private Hint _Hint;
    private ItemData _Item;
    private Action _OnClose;
    private ShopMenuNGUI _ShopMenu;
    /// <summary>
    /// Set by SlideOut and never cleared, because the object is destroyed once the slide ends; the
    /// button handlers return early while it is true.
    /// </summary>
    private bool _IsTweening;

    /// <summary>
    /// The hint types that format _Body.text expect a {0} placeholder in the body. VideoAd,
    /// SignInFacebook and LikeOnFacebook read _Item, so those hints need a non-null Item.
    /// </summary>
    public void Show(Hint inHint, ShopMenuNGUI inShopMenu, Action inOnClose)
    {
        _Hint = inHint;
        _ShopMenu = inShopMenu;
        _OnClose = inOnClose;

        _ItemGlow.SetActive(false);

        _Header.text = inHint.Header;
        _Title.text = inHint.Title;
        _Body.text = inHint.Body;
        _Stats.text = inHint.StatComparison;
        _Item = inHint.Item;

        _LeftButton.Hide();
        _RightButton.Hide();

        // For item hints, InitForItem may replace this texture with an atlas sprite, or hide it
        // and show a 3D model.
        if (_Hint.IconTexture != null)
        {
            SetHintTexture(_Hint.IconTexture, _Hint.TexCoords);
        }

        // With no first option only the right button shows; otherwise both do. InitForItem hides
        // both again for item hints.
        if (string.IsNullOrEmpty(_Hint.Option1))
        {
            _RightButton.EnableSprite();
            _RightButton.Show();
        }
        else
        {
            _LeftButton.EnableSprite();
            _RightButton.EnableSprite();
            _LeftButton.Show();
            _RightButton.Show();
        }
        switch (_Hint.HintType)
        {
            case Hint.Type.Item:
                InitForItem();
                break;
            case Hint.Type.Message:
                break;
            case Hint.Type.RateApp:
                _Body.text = string.Format(_Body.text, inHint.Blingonite);
                break;
            case Hint.Type.VideoAd:
                // The subscription lets a finished video close the popup; OnDestroy removes it.
                PlatformServices.Instance.Ads.OnVideoWatchComplete += this.HandleVideoWatchComplete;
                _Body.text = string.Format(_Body.text, _Item.CurrencyBonusOnPurchase[CurrencyType.Gold]);
                break;
            case Hint.Type.SignInFacebook:
                _Body.text = string.Format(_Body.text, _Item.CurrencyBonusOnPurchase[CurrencyType.Gold]);
                break;
            case Hint.Type.LikeOnFacebook:
                _Body.text = string.Format(_Body.text, _Item.CurrencyBonusOnPurchase[CurrencyType.Gold]);
                break;
        }

        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }

        SlideIn();
    }

    private void OnDestroy()
    {
        PlatformServices.Instance.Ads.OnVideoWatchComplete -= this.HandleVideoWatchComplete;
        PlatformServices.Instance.IAPManager.OnIAPComplete -= this.HandleIAPComplete;
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= this.UpdateCostButtons;
    }

    /// <summary>
    /// The height follows the UV aspect ratio but is capped at 230. For example, a UV rect 0.5 wide
    /// and 0.25 high on a 300-wide texture gives 0.25/0.5*300 = 150; a square rect would give 300
    /// and be clamped to 230.
    /// </summary>
    private void SetHintTexture(Texture inTexture, Rect inTexCoords)
    {
        _HintTexture.mainTexture = inTexture;
        _HintTexture.uvRect = inTexCoords;
        _HintTexture.height = Mathf.Min(230, (int)((inTexCoords.height / inTexCoords.width) * _HintTexture.width));
        _HintTexture.gameObject.SetActive(true);
    }

    /// <summary>
    /// The callback runs before the slide-out starts, so the caller sees the close while the panel
    /// is still visible.
    /// </summary>
    public void DoClose()
    {
        if (_OnClose != null)
        {
            _OnClose();
        }

        SlideOut();
    }

    public void DoGoToFreeStuff()
    {
        // The new menu is pushed before the popup closes, so the close callback runs after it is
        // on the stack.
        MenuManager.Instance.PushMenu("NGUI Free Stuff Popup", MenuTransitionType.ScrollInFromRight);

        DoClose();
    }

    public void HandleRightButtonPress()
    {
        if (_IsTweening)
        {
            return;
        }

        // RateApp, TiredOfAds and FreeStuff close straight away. VideoAd and the two social hints
        // close later from their callbacks, and an item purchase closes only when it succeeds or
        // currency is converted.
        switch (_Hint.HintType)
        {
            case Hint.Type.Item:
                DoTryBuyItem();
                break;
            case Hint.Type.RateApp:
                GoToRateGame();
                DoClose();
                break;
            case Hint.Type.TiredOfAds:
                DoTiredOfAds();
                DoClose();
                break;
            case Hint.Type.VideoAd:
                DoVideoAd();
                break;
            case Hint.Type.SignInFacebook:
                DoSignInFacebook();
                break;
            case Hint.Type.LikeOnFacebook:
                DoLikeOnFacebook();
                break;
            case Hint.Type.FreeStuff:
                DoGoToFreeStuff();
                break;
            default:
                DoClose();
                break;
        }
    }

    private void DoTryBuyItem()
    {
        // If the item is not a real-money item and there is no shop menu, pressing the button does
        // nothing.
        if (_Item.SpecialRequirement == SpecialRequirement.RealMoney)
        {
            DoTryIAP();
        }
        else if (_ShopMenu != null)
        {
            DoTryBuyItemWithCurrency();
        }
    }

    private void DoTryBuyItemWithCurrency()
    {
        CurrencyCollection cost = ItemUtils.GetCostForNextLevel(_Item);

        // The right button pays with soft currency; the left button handles hard currency.
        bool canAfford = PersistentPlayerData.Instance.PlayerBank.CanAfford(cost, CurrencyOption.Soft);

        if (canAfford)
        {
            _ShopMenu.BuyOrUpgradeItemAndGiveFeedback(_Item, CurrencyOption.Soft);
            DoClose();
        }
        else
        {
            // The glow is turned off while the conversion popup is open. If the player converts,
            // the hint closes; if not, the glow comes back.
            _ItemGlow.SetActive(false);
            _ShopMenu.ShowCurrencyConversionPopup(
              _Item,
              inDidConvert =>
              {
                  if (inDidConvert)
                  {
                      DoClose();
                  }
                  else
                  {
                      _ItemGlow.SetActive(true);
                  }
              });
        }
    }

    // This is so that as we gain gold from ad watching
    // and such the affordability of the item is 
    // indicated on the buttons accordingly.
    private void UpdateCostButtons()
    {
        // Only items with no special requirement have currency costs to refresh. InitForItem calls
        // this once and then subscribes it to bank changes.
        if (_Item != null && _Item.SpecialRequirement == SpecialRequirement.None)
        {
            CurrencyCollection cost = ItemUtils.GetCostForNextLevel(_Item);

            if (_LeftButtonWithIcon != null)
            {
                _LeftButtonWithIcon.SetCost(cost, CurrencyOption.Hard, PersistentPlayerData.Instance.PlayerBank);
            }
            if (_RightButtonWithIcon != null)
            {
                _RightButtonWithIcon.SetCost(cost, CurrencyOption.Soft, PersistentPlayerData.Instance.PlayerBank);
            }
        }
    }

    private void DoTryIAP()
    {
        if (_IsTweening)
        {
            return;
        }

        // The click blocker covers the popup while the store purchase runs; HandleIAPComplete
        // closes the popup on any result.
        SharedUI.Instance.ShowClickBlocker(_ClickBlockerRoot, ClickBlocker.Reason.Purchase);
        PlatformServices.Instance.IAPManager.Purchase(_Item.IDString, 1);
    }

    public void HandleLeftButtonPress()
    {
        if (_IsTweening)
        {
            return;
        }

        switch (_Hint.HintType)
        {
            case Hint.Type.Item:
                // Hard currency is checked here, matching the cost the left icon button shows.
                bool canAfford = PersistentPlayerData.Instance.PlayerBank.CanAfford(ItemUtils.GetCostForNextLevel(_Item), CurrencyOption.Hard);
                if (canAfford)
                {
                    _ShopMenu.BuyOrUpgradeItemAndGiveFeedback(_Item, CurrencyOption.Hard);

                    DoClose();
                }
                else
                {
                    _ItemGlow.SetActive(false);

                    // If the buy-currency popup is shown, its callback turns the item glow back
                    // on.
                    SharedUI.Instance.ShowBuyCurrencyPopupIfAllowed(
                      CurrencyType.Hard,
                      this.transform.parent,
                      () =>
                      {
                          _ItemGlow.SetActive(true);
                      });
                }
                break;
            default:
                DoClose();
                break;
        }

    }

    /// <summary>
    /// Three display paths: an atlas sprite when the item names one, a 3D model on the turntable
    /// when there is neither sprite nor hint texture, or the hint texture already set by Show.
    /// </summary>
    private void InitForItem()
    {
        _ItemGlow.SetActive(true);

        if (!string.IsNullOrEmpty(_Item.SpriteName))
        {
            UIAtlas atlas = _BlackOutSprite.atlas;
            UISpriteData sprite = atlas.GetSprite(_Item.SpriteName);
            float width = atlas.texture.width;
            float height = atlas.texture.height;
            // Sprite rows count down from the top of the atlas, but the UV rect counts up from the
            // bottom, so y is flipped. For example, a 64x32 sprite at (100, 50) in a 512x256 atlas
            // gives x 0.195, y 1 - 82/256 ≈ 0.680, width 0.125 and height 0.125.
            SetHintTexture(atlas.texture, new Rect(sprite.x / width, 1f - ((sprite.y + sprite.height) / height), sprite.width / width, sprite.height / height));
        }
        else
        {
            if (_Hint.IconTexture == null)
            {
                SpawnItem(_Item);
                _HintTexture.gameObject.SetActive(false);
            }
        }
        _LeftButton.Hide();
        _RightButton.Hide();

        if (_Item.IDString == "GoldDoubler3")
        {
            _FreeStuffButton.gameObject.SetActive(true);
        }

        // Real-money items use the plain right button showing a price. Other items swap in icon
        // buttons, but only when a next-level cost exists; with a null cost, no buy button is
        // shown.
        if (_Item.SpecialRequirement == SpecialRequirement.RealMoney)
        {
            _RightButton.DisableSprite();

            // In the editor a fixed price string is shown instead of the store-formatted price.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                _RightButton.CostText = "$9.99";
            }
            else
            {
                _RightButton.CostText = _Item.FormattedRealMoneyPrice;
            }

            _RightButton.Show();
            PlatformServices.Instance.IAPManager.OnIAPComplete += this.HandleIAPComplete;
        }
        else
        {
            CurrencyCollection cost = ItemUtils.GetCostForNextLevel(_Item);

            if (cost != null)
            {
                // ReplaceAndNuke gives back the object whose ShopBuyButton becomes the icon
                // button. The click handler is wired in code to the same routing used by the plain
                // buttons.
                _LeftButtonWithIcon = _LeftButtonReplacer.ReplaceAndNuke().GetComponent<ShopBuyButton>();
                EventDelegate.Add(_LeftButtonWithIcon.GetComponent<UIButton>().onClick, this.HandleLeftButtonPress);
                _LeftButtonWithIcon.Show();

                _RightButtonWithIcon = _RightButtonReplacer.ReplaceAndNuke().GetComponent<ShopBuyButton>();
                EventDelegate.Add(_RightButtonWithIcon.GetComponent<UIButton>().onClick, this.HandleRightButtonPress);
                _RightButtonWithIcon.Show();

                UpdateCostButtons();
                // Keeps affordability on the buttons current while the popup is open; OnDestroy
                // unsubscribes.
                PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += this.UpdateCostButtons;
            }
        }
    }

    private void DoTiredOfAds()
    {
        _ShopMenu.HandleAddBlingoniteButtonPress();

        Analytics.Instance.SendEvent("Accepted TiredOfAds Hint", new object[] { "Level", PersistentPlayerData.Instance.PlayerLevelNum });
    }

    private void DoVideoAd()
    {
        // The blocker stays up until the ad system reports back. Only a watch with no error closes
        // the popup.
        SharedUI.Instance.ShowClickBlocker(_ClickBlockerRoot, ClickBlocker.Reason.Video);
        Analytics.Instance.SendEvent("Video Ad", new object[] { "Level", PersistentPlayerData.Instance.PlayerLevelNum, "Did Watch", "Yes" });
        PlatformServices.Instance.Ads.WatchVideoForItem(_Item, false);
    }

    private void DoSignInFacebook()
    {
        // On a successful login the item is granted and the popup closes. Failure goes to
        // HandleFacebookFail, which leaves the popup open.
        RaldaZoManager.Instance.LoginWithPermissions(RaldaZoManager.DesiredReadPermissions,
                                                         RaldaZoManager.DesiredPostPermissions,
        () =>
        {
            HandleFacebookSuccess(_Item);
        },
        HandleFacebookFail);
    }

    private void DoLikeOnFacebook()
    {
        // Only a confirmed like grants the item and closes the popup; otherwise it stays open.
        RaldaZoManager.Instance.DoesLike(RaldaZoManager.FanPageFacebookID,
        (bool inDoesLike) =>
        {
            if (inDoesLike)
            {
                HandleFacebookSuccess(_Item);
            }
        },
        true);
    }

    private void HandleFacebookSuccess(ItemData inItem)
    {
        if (inItem != null)
        {
            ItemManager.Instance.HandleSpecialRequirementItemObtained(inItem.IDString, 1);
        }

        DoClose();
    }

    private void HandleVideoWatchComplete(Ads.Error inError)
    {
        if (inError == Ads.Error.None)
        {
            DoClose();
        }
    }

    /// <summary>
    /// Closes whatever the error value is, so a failed or cancelled purchase also dismisses the
    /// hint.
    /// </summary>
    private void HandleIAPComplete(IAPManager.Error inError)
    {
        DoClose();
    }

    private void HandleFacebookFail(string inReason)
    {
    }

    private void SlideIn()
    {
        // The paper slides in from x = 640 to its current position over 0.25 s, while the blackout
        // fades from 0 to its current alpha.
        TweenPosition t1 = UITweener.Begin<TweenPosition>(_PaperBackground, 0.25f);
        t1.to = t1.value;
        t1.from = new Vector3(640f, t1.value.y, t1.value.z);
        t1.method = UITweener.Method.EaseIn;

        TweenAlpha t3 = UITweener.Begin<TweenAlpha>(_BlackOutSprite.gameObject, 0.25f);
        t3.to = t3.value;
        t3.from = 0f;
        t3.method = UITweener.Method.EaseIn;

        // Makes sure shared UI is loaded before its slide-in clip is read.
        SharedUI.Instance.EnsureLoaded();

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);
    }

    private void SlideOut()
    {
        _IsTweening = true;

        // The paper tween runs 0.26 s, slightly longer than the 0.25 s fade, so the fade ends
        // before the destroy in its finish callback. Destroying the object runs OnDestroy, which
        // drops the event subscriptions.
        TweenPosition t1 = UITweener.Begin<TweenPosition>(_PaperBackground, 0.26f);
        t1.from = t1.value;
        t1.to = new Vector3(-640f, t1.value.y, t1.value.z);
        t1.method = UITweener.Method.EaseIn;
        t1.onFinished.Add(
          new EventDelegate(() =>
          {
              Destroy(this.gameObject);
          }));

        TweenAlpha t3 = UITweener.Begin<TweenAlpha>(_BlackOutSprite.gameObject, 0.25f);
        t3.to = 0f;
        t3.from = t3.value;
        t3.method = UITweener.Method.EaseIn;

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
    }

    private void SpawnItem(ItemData inItem)
    {
        // Load up the desired item.
        string path = inItem.ItemSlotType.ToString() + "/" + inItem.IDString;
        GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
        if (prefab != null)
        {
            GameObject itemObject = (GameObject)Instantiate(prefab);
            // Moving the model to the NGUI layer makes it render with the UI.
            Utils.SetLayerRecursive(itemObject, LayerMask.NameToLayer("NGUI"));
            if (itemObject != null)
            {
                itemObject.transform.parent = _TurnTable;
                itemObject.transform.localPosition = inItem.DisplayPosition;
                itemObject.transform.localRotation = Quaternion.Euler(inItem.DisplayRotation);
                // A zero DisplayScale keeps the prefab's own scale instead of shrinking the model
                // to nothing.
                if (inItem.DisplayScale != Vector3.zero)
                {
                    itemObject.transform.localScale = inItem.DisplayScale;
                }
            }
        }
    }

    private void AdjustForAsian()
    {
        // The same factor is applied to all three text labels; the stats label is left unchanged.
        SharedUI.Instance.AdjustUILabelForAsian(_Header, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_Title, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_Body, 0.7f);
    }

    private void GoToRateGame()
    {
        // The flag, reward and save all happen before the URL opens, so they are stored even if
        // the app goes to the background.
        PersistentPlayerData.Instance.HasRatedThisVersion = true;
        PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Hard, _Hint.Blingonite);
        PersistentPlayerData.Instance.Save();

        Application.OpenURL(PlatformServices.Instance.IAPManager.RateAppURL);
    }
}
