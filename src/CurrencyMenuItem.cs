using System;
using UnityEngine;

public class CurrencyMenuItem : MonoBehaviour
{
    public delegate void MakePurchase(ItemData inPurchased);
    private string _PurchaseAmount;
    private ItemData _ItemData;
    private MakePurchase _OnPurchase;

    [SerializeField]
    private UILabel _NameLabel;
    [SerializeField]
    private UILabel _AmountLabel;
    [SerializeField]
    private UILabel _ValueLabel;
    [SerializeField]
    private UISprite _Sprite;
    [SerializeField]
    private ShopSticker _Sticker;
    [SerializeField]
    private UISprite _GoldDoublerSprite;

    public int Index { get; private set; }
    public string SpriteName { get; private set; }

    public void Init(int inIndex, ItemData inItemData, MakePurchase inOnPurchase)
    {
        this._OnPurchase = inOnPurchase;
        this.Index = inIndex;
        this._ItemData = inItemData;

        this._PurchaseAmount = this._ItemData.FormattedRealMoneyPrice;
        #if UNITY_EDITOR
        this._PurchaseAmount = "$99.99";
        #endif

        switch (inItemData.ItemSlotType)
        {
            case ItemSlotType.Gold:
                this._ValueLabel.text = string.Format("{0:N0}", this._ItemData.CurrencyBonusOnPurchase[CurrencyType.Gold]);
                break;
            case ItemSlotType.HardCurrency:
                this._ValueLabel.text = string.Format("{0:N0}", this._ItemData.CurrencyBonusOnPurchase[CurrencyType.Hard]);
                break;
            case ItemSlotType.ResurrectionToken:
                this._ValueLabel.text = string.Format("{0:N0}", this._ItemData.CurrencyBonusOnPurchase[CurrencyType.Rez]);
                break;
        }

        if (this._ItemData.ItemBonusOnPurchase != null && this._ItemData.ItemBonusOnPurchase.IDString == "GoldDoubler3")
        {
            this._Sticker.Text = "+ " + LM.Localize("Gold Doubler");
            this._Sticker.gameObject.SetActive(true);
            this._GoldDoublerSprite.gameObject.SetActive(true);
        }
        else
        {
            this._Sticker.gameObject.SetActive(false);
            this._GoldDoublerSprite.gameObject.SetActive(false);
        }

        this._NameLabel.text = LM.Localize(this._ItemData.Name);
        this._AmountLabel.text = this._PurchaseAmount;
        this._Sprite.spriteName = this._ItemData.SpriteName;
    }

    private void Start()
    {
        if (LocalizationManager.Instance.IsAsian)
        {
            this.AdjustForAsian();
        }
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(this._NameLabel, 0.9f);
        SharedUI.Instance.AdjustUILabelForAsian(this._AmountLabel, 0.9f);
        SharedUI.Instance.AdjustUILabelForAsian(this._ValueLabel, 0.9f);
    }

    public void HandleButtonPress()
    {
        Debug.Log("HandleButtonPress");
        if (this._OnPurchase != null)
        {
            this._OnPurchase(this._ItemData);
            this._OnPurchase = null;
        }
    }
}
