/*
 * Popup offered when the player cannot afford an item's next level. It works out the gold and
 * token shortfall between the bank and that cost, prices it in hard currency, and lets the player
 * spend hard currency to cover it. Show sets up the confirm button, builds the body text while
 * summing the hard price, spawns the item model on a turntable and slides the panel in. Confirming
 * either opens the buy-currency popup when hard currency is short, or tops up the shortfall and
 * hands the purchase to the shop menu. Every close path slides the panel out and destroys it when
 * the tween finishes.
 */
#define ALLOW_LOGGING

using System;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyConversionPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel _Header;
    [SerializeField]
    private UILabel _Body;
    [SerializeField]
    private UIWidgetReplacer _ConfirmButtonReplacer;
    private ShopBuyButton _ConfirmButton;
    [SerializeField]
    private Transform _TurnTable;
    [SerializeField]
    private GameObject _ItemGlow;
    [SerializeField]
    private UISprite _BlackOutSprite;
    [SerializeField]
    private GameObject _PaperBackground;
    /// <summary>
    /// Running hard-currency price of the shortfall; it is added to in CalculateNeededHardCurrency
    /// and charged in ConvertHardToNeededSoftAndBuyItem.
    /// </summary>
    private int _HardCurrencyNeeded = 0;

    private ShopMenuNGUI _ShopMenu;
    private ItemData _Item;
    private Action<bool> _OnDone;

    private void Start()
    {
        if (LocalizationManager.Instance.IsAsian)
        {
            this.AdjustForAsian();
        }

        // Refreshes the confirm button whenever the bank reports a currency change; OnDestroy
        // removes the handler again.
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += this.UpdateConfirmButton;
    }

    private void OnDestroy()
    {
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= this.UpdateConfirmButton;
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(this._Body, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(this._Header, 0.7f);
    }

    private void CalculateNeededHardCurrency(CurrencyCollection inCost, ref string ioConversionBody)
    {
        // Bank minus cost leaves a negative entry for each currency the player is short of; below,
        // only negative Gold and token entries are priced.
        CurrencyCollection slashBalance = PersistentPlayerData.Instance.PlayerBank - inCost;

        // Loop through the deficit and calculate how much the player should be charged for the
        // deficit.
        ioConversionBody += LM.Localize("CurrencyConversionBodyStart") + "\n";
        // Set after the first shortfall is written, so each later one is joined with a plus sign.
        bool includePlus = false;
        foreach (KeyValuePair<CurrencyType, int> pair in slashBalance.Entries)
        {
            if (pair.Key == CurrencyType.Gold && pair.Value < 0)
            {
                if (includePlus)
                {
                    ioConversionBody += " +";
                }
                else
                {
                    includePlus = true;
                }

                // Writes the amount with thousands separators and the localized currency name
                // between narrow spaces, using NGUI color tags to switch to red and back to white.
                ioConversionBody
                    += "\u2005[FF0000]"
                    + Math.Abs(pair.Value).ToString("n0")
                    + "\u2005"
                    + LM.Localize("Gold")
                    + "[FFFFFF]";

                // Gold converts at GoldPerHard, rounded to nearest and never less than 1. With
                // GoldPerHard at 100, a 330 shortfall costs 3, and a 20 shortfall costs 1 rather
                // than 0.
                this._HardCurrencyNeeded += Math.Max(1, Mathf.RoundToInt(Math.Abs(pair.Value) / (float)TuningVariables.Instance.GoldPerHard));
            }
            else if (pair.Key >= CurrencyType.ForestToken && pair.Value < 0)
            {
                // Token currencies are those at or after ForestToken in the enum; each missing
                // token costs a flat HardPerCollectable, so 2 missing at 5 each adds 10.
                this._HardCurrencyNeeded += TuningVariables.Instance.HardPerCollectable * Math.Abs(pair.Value);

                if (includePlus)
                {
                    ioConversionBody += " +";
                }
                else
                {
                    includePlus = true;
                }

                switch (pair.Key)
                {
                    case CurrencyType.ForestToken:
                        ioConversionBody += "\u2005[FF0000]" + Math.Abs(pair.Value) + "\u2005" + LM.Localize("MetalSlugName") + "[FFFFFF]";
                        break;
                    case CurrencyType.WinterToken:
                        ioConversionBody += "\u2005[FF0000]" + Math.Abs(pair.Value) + "\u2005" + LM.Localize("FlamingSnowballName") + "[FFFFFF]";
                        break;
                    case CurrencyType.EgyptToken:
                        ioConversionBody += "\u2005[FF0000]" + Math.Abs(pair.Value) + "\u2005" + LM.Localize("Anu-bustName") + "[FFFFFF]";
                        break;
                }
            }
        }

        // Pushes the final total to the button, which relies on Show having already assigned
        // _ConfirmButton.
        this.UpdateConfirmButton();

        // The closing line is prefixed with the hard currency's NGUI color string from the
        // currency map.
        ioConversionBody += "\n\n" + CurrencyPrefabMap.Instance.GetCurrencyInfo(CurrencyType.Hard).NGUIColor + LM.Localize("CurrencyConversionBodyFinish");
    }

    private void UpdateConfirmButton()
    {
        this._ConfirmButton.SetHardCostDirectly(
            this._HardCurrencyNeeded,
            PersistentPlayerData.Instance.PlayerBank);
    }

    public void Show(ShopMenuNGUI inShop, ItemData inCantAfford, Action<bool> inOnDone)
    {
        this._OnDone = inOnDone;
        // Swaps the placeholder for the real buy button; this has to happen before
        // CalculateNeededHardCurrency, which updates that button.
        this._ConfirmButton = this._ConfirmButtonReplacer.ReplaceAndNuke().GetComponent<ShopBuyButton>();
        this._Item = inCantAfford;
        this._ShopMenu = inShop;

        // Cost of the next level. The same call is made again on confirm, so the shortfall is then
        // recomputed against the bank as it is at that time.
        CurrencyCollection slashCost = ItemUtils.GetCostForNextLevel(this._Item);

        string conversionBody = string.Empty;
        this.CalculateNeededHardCurrency(slashCost, ref conversionBody);
        this.SetItemGlowEnabled(true);
        this.SpawnItem(this._Item);

        this._Header.text = LM.Localize("CurrencyConversionHeader");
        this._Body.text = conversionBody;

        this.SlideIn();
    }

    public void SetItemGlowEnabled(bool inShouldShow)
    {
        this._ItemGlow.SetActive(inShouldShow);
    }

    /// <summary>
    /// Puts an object and its whole hierarchy on one layer; GetComponentsInChildren also returns
    /// the root's own Transform, so the root is set twice.
    /// </summary>
    private void UpdateLayer(GameObject inObject, int inLayer)
    {
        inObject.layer = inLayer;

        Transform[] children = inObject.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            child.gameObject.layer = inLayer;
        }
    }

    private void SpawnItem(ItemData inItem)
    {
        // The model prefab is looked up under Resources as slot type, slash, ID string.
        // Resources.Load gives null when nothing is at that path, and then no model is shown.
        string prefabPath = inItem.ItemSlotType.ToString() + "/" + inItem.IDString;
        GameObject itemPrefab = Resources.Load(prefabPath, typeof(GameObject)) as GameObject;

        if (itemPrefab != null)
        {
            GameObject item = (GameObject)GameObject.Instantiate(itemPrefab);
            // The spawned model goes onto the NGUI layer, object and children alike.
            this.UpdateLayer(item, LayerMask.NameToLayer("NGUI"));

            if (item != null)
            {
                // Parented to the turntable, then placed with the item's display position and
                // Euler rotation in local space.
                item.transform.parent = this._TurnTable;
                item.transform.localPosition = inItem.DisplayPosition;
                item.transform.localRotation = Quaternion.Euler(inItem.DisplayRotation);

                // A zero DisplayScale is treated as unset, so the prefab keeps its own scale.
                if (inItem.DisplayScale != Vector3.zero)
                {
                    item.transform.localScale = inItem.DisplayScale;
                }
            }
        }
    }

    private void ConvertHardToNeededSoftAndBuyItem()
    {
        // The shortfall is taken from the current bank before the hard charge. Each negative Gold
        // or token entry is topped up by exactly its deficit, so those balances land at zero and
        // the cost becomes payable in soft currency.
        CurrencyCollection slashCost = PersistentPlayerData.Instance.PlayerBank - ItemUtils.GetCostForNextLevel(this._Item);
        // Charges the hard price worked out when the popup was shown.
        PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Hard, -this._HardCurrencyNeeded);
        foreach (KeyValuePair<CurrencyType, int> pair in slashCost.Entries)
        {
            if (pair.Key == CurrencyType.Gold && pair.Value < 0)
            {
                PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Gold, Math.Abs(pair.Value));
            }
            else if (pair.Key >= CurrencyType.ForestToken && pair.Value < 0)
            {
                PersistentPlayerData.Instance.PlayerBank.AddCurrency(pair.Key, Math.Abs(pair.Value));
            }
        }

        // Reports success before the panel starts closing and before the shop performs the
        // purchase.
        if (this._OnDone != null)
        {
            this._OnDone.Invoke(true);
        }

        this.DoCloseHelper();
        // The shop does the actual buy or upgrade with the soft currency just added.
        this._ShopMenu.BuyOrUpgradeItemAndGiveFeedback(this._Item, CurrencyOption.Soft);
    }

    public void HandleConfirmButtonPress()
    {
        // When hard currency is short, the glow is hidden and the buy-currency popup opens under
        // this popup's parent. Its callback restores the glow, and the OnCurrencyChange handler
        // from Start refreshes the button on any bank change.
        if (this._HardCurrencyNeeded > PersistentPlayerData.Instance.PlayerBank[CurrencyType.Hard])
        {
            this.SetItemGlowEnabled(false);
            SharedUI.Instance.ShowBuyCurrencyPopupIfAllowed(
                CurrencyType.Hard,
                base.transform.parent,
                () =>
                {
                    this.SetItemGlowEnabled(true);
                });
        }
        else
        {
            this.ConvertHardToNeededSoftAndBuyItem();
        }
    }

    private void SlideIn()
    {
        // The panel tweens over 0.25 s from x = 640 to where it already sits, keeping y and z.
        TweenPosition tweenPosition = UITweener.Begin<TweenPosition>(this._PaperBackground, 0.25f);
        tweenPosition.to = tweenPosition.value;
        tweenPosition.from = new Vector3(640f, tweenPosition.value.y, tweenPosition.value.z);
        tweenPosition.method = UITweener.Method.EaseIn;

        // The blackout fades from 0 to its current alpha over the same time.
        TweenAlpha tweenAlpha = UITweener.Begin<TweenAlpha>(this._BlackOutSprite.gameObject, 0.25f);
        tweenAlpha.to = tweenAlpha.value;
        tweenAlpha.from = 0f;
        tweenAlpha.method = UITweener.Method.EaseIn;

        // Makes SharedUI load before its slide-in clip is read.
        SharedUI.Instance.EnsureLoaded();
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);
    }

    private void SlideOut()
    {
        // Reverse of SlideIn: the panel moves from where it is out to x = 640, and the blackout
        // fades to 0.
        TweenPosition tweenPosition = UITweener.Begin<TweenPosition>(this._PaperBackground, 0.25f);
        tweenPosition.from = tweenPosition.value;
        tweenPosition.to = new Vector3(640f, tweenPosition.value.y, tweenPosition.value.z);
        tweenPosition.method = UITweener.Method.EaseIn;
        // The popup object is destroyed only once the position tween has finished.
        tweenPosition.onFinished.Add(new EventDelegate(() =>
        {
            GameObject.Destroy(this.gameObject);
        }));

        TweenAlpha tweenAlpha = UITweener.Begin<TweenAlpha>(this._BlackOutSprite.gameObject, 0.25f);
        tweenAlpha.to = 0;
        tweenAlpha.from = tweenAlpha.value;
        tweenAlpha.method = UITweener.Method.EaseIn;

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
    }

    /// <summary>
    /// Cancel path: reports false to the caller and slides out without touching the bank.
    /// </summary>
    public void DoClose()
    {
        if (this._OnDone != null)
        {
            this._OnDone.Invoke(false);
        }

        this.DoCloseHelper();
    }

    /// <summary>
    /// Closing step shared by the cancel and confirm paths.
    /// </summary>
    private void DoCloseHelper()
    {
        this.SlideOut();
    }
}
