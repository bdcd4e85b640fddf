/*
 * Drives a shop buy button's labels and sprites. Configure sets the gold label text, an optional
 * icon, shading and disabled text, then shows the button. SetCost and SetHardCostDirectly first
 * clear every label and hide every currency sprite, then fill in the price. Each amount is white
 * when the bank holds enough and red otherwise.
 */
using UnityEngine;

public class ShopBuyButton : MonoBehaviour
{
    [SerializeField]
    UILabel _CostLabel;
    [SerializeField]
    UISprite _CostSprite;
    [SerializeField]
    UILabel _GoldLabel;
    [SerializeField]
    UISprite _GoldSprite;
    [SerializeField]
    UILabel _CurrencyLabel;
    [SerializeField]
    UISprite _CurrencySprite;
    [SerializeField]
    UILabel _DisabledLabel;
    [SerializeField]
    UISprite _ShadeSprite;
    [SerializeField]
    UISprite _Sprite;
    /// <summary>
    /// Backing field for IsShaded. Assign through the property so the shade sprite and disabled
    /// label follow it.
    /// </summary>
    bool _IsShaded;

    public BuyButtonType ButtonType;

    public ShopBuyButton()
    {
    }

    void Awake()
    {
        // Going through the property hides the shade sprite and disabled label when the button
        // wakes.
        IsShaded = false;
    }

    public void Start()
    {
        // Asian locales shrink the gold and disabled labels with a factor of 0.7 through SharedUI.
        if (LocalizationManager.Instance.IsAsian)
            AdjustForAsian();
    }

    void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_GoldLabel, .7f);
        SharedUI.Instance.AdjustUILabelForAsian(_DisabledLabel, .7f);
    }

    public void Configure(string inText)
    {
        // These overloads hide the icon, leave the button unshaded and clear the disabled text.
        Configure(inText, string.Empty, false, string.Empty);
    }

    public void Configure(string inText, string inSpriteName)
    {
        Configure(inText, inSpriteName, false, string.Empty);
    }

    public void Configure(string inText, string inSpriteName, bool inShaded, string inDisabledText)
    {
        _GoldLabel.text = inText;
        // Unity's object test is false for both a null and a destroyed sprite.
        if (_GoldSprite)
        {
            _GoldSprite.gameObject.SetActive(true);
            // A null or empty name hides the icon, "default" keeps the sprite already set, and any
            // other name replaces it.
            if (string.IsNullOrEmpty(inSpriteName))
            {
                _GoldSprite.gameObject.SetActive(false);
            }
            else if (inSpriteName != "default")
            {
                _GoldSprite.spriteName = inSpriteName;
            }
        }
        // Configure leaves the cost and currency labels as they were.
        IsShaded = inShaded;
        DisabledText = inDisabledText;
        Show();
    }

    public void SetHardCostDirectly(int inCost, PlayerBank inBank)
    {
        HideSpritesAndLabels();

        var actualSoftCost = inCost;
        CostText = actualSoftCost.ToString("n0");
        // The cost is compared with the hard balance. For example, a cost of 50 against a balance
        // of 40 shows a red "50".
        _CostLabel.color = inBank[CurrencyType.Hard] >= actualSoftCost ? Color.white : Color.red;
        _CostSprite.spriteName = "BlingoniteIcon";
        _CostSprite.gameObject.SetActive(true);
        _CostLabel.gameObject.SetActive(true);
    }

    public void SetCost(CurrencyCollection inCost, CurrencyOption inCurrencyOption, PlayerBank inBank)
    {
        HideSpritesAndLabels();

        if (inCurrencyOption == CurrencyOption.Soft)
        {
            // With more than one soft currency, gold and one other currency are shown side by side
            // in the gold and currency slots. The cost slot stays empty and hidden.
            if (inCost.SoftCurrencyTypeCount > 1)
            {
                _GoldSprite.gameObject.SetActive(true);
                _CurrencySprite.gameObject.SetActive(true);

                var goldCost = inCost[CurrencyType.Gold];
                GoldText = goldCost.ToString("n0");
                _GoldLabel.color = inBank[CurrencyType.Gold] >= goldCost ? Color.white : Color.red;
                _GoldSprite.spriteName = "GoldBag";

                // Only the first currency that is neither Hard nor Gold is shown. Its icon name is
                // the enum name plus "_Icon".
                foreach(var currencyType in inCost)
                {
                    if (currencyType.Key != CurrencyType.Hard && currencyType.Key != CurrencyType.Gold)
                    {
                        var currencyCost = inCost[currencyType.Key];
                        CurrencyText = currencyCost.ToString("n0");
                        _CurrencyLabel.color = inBank[currencyType.Key] >= currencyCost ? Color.white : Color.red;
                        _CurrencySprite.spriteName = currencyType.Key.ToString() + "_Icon";
                        break;
                    }
                }
            }
            else
            {
                // Every non-hard entry writes the cost slot and nothing breaks the loop, so the
                // last non-hard entry enumerated is the one left on screen.
                foreach (var currencyType in inCost)
                {
                    if (currencyType.Key != CurrencyType.Hard)
                    {
                        var currencyCost = inCost[currencyType.Key];
                        CostText = currencyCost.ToString("n0");
                        _CostLabel.color = inBank[currencyType.Key] >= currencyCost ? Color.white : Color.red;

                        if (currencyType.Key == CurrencyType.Gold)
                        {
                            _CostSprite.spriteName = "GoldBag";
                        }
                        else
                        {
                            _CostSprite.spriteName = currencyType.Key.ToString() + "_Icon";
                        }
                    }
                }
                // The cost slot is shown even if the loop found no soft currency, in which case
                // the label stays empty.
                _CostSprite.gameObject.SetActive(true);
                _CostLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            // Any option other than Soft shows the hard price.
            var hardCost = inCost[CurrencyType.Hard];
            CostText = hardCost.ToString("n0");
            _CostLabel.color = inBank[CurrencyType.Hard] >= hardCost ? Color.white : Color.red;
            _CostSprite.spriteName = "BlingoniteIcon";
            _CostSprite.gameObject.SetActive(true);
            _CostLabel.gameObject.SetActive(true);
        }
    }

    private void HideSpritesAndLabels()
    {
        // Each slot is checked for null, so a button lacking some slots still clears the others.
        // The text properties below have no such check.
        if (_GoldLabel != null)
        {
            _GoldLabel.text = string.Empty;
        }

        if (_CurrencyLabel != null)
        {
            _CurrencyLabel.text = string.Empty;
        }

        if (_CostLabel != null)
        {
            _CostLabel.text = string.Empty;
        }

        if (_GoldSprite != null)
        {
            _GoldSprite.gameObject.SetActive(false);
        }

        if (_CurrencySprite != null)
        {
            _CurrencySprite.gameObject.SetActive(false);
        }

        if (_CostSprite != null)
        {
            _CostSprite.gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public string GoldText
    {
        get
        {
            return _GoldLabel.text;
        }
        set
        {
            _GoldLabel.text = value;
        }
    }

    public string CurrencyText
    {
        get
        {
            return _CurrencyLabel.text;
        }
        set
        {
            _CurrencyLabel.text = value;
        }
    }

    public string CostText
    {
        get
        {
            return _CostLabel.text;
        }
        set
        {
            _CostLabel.text = value;
        }
    }

    public void EnableSprite()
    {
        // This toggles the label and sprite components, not their GameObjects; DisableSprite
        // reverses it.
        _CostLabel.enabled = false;
        _Sprite.enabled = true;
    }

    public void DisableSprite()
    {
        _CostLabel.enabled = true;
        _Sprite.enabled = false;
    }

    public bool IsShaded
    {
        get
        {
            return _IsShaded;
        }
        set
        {
            _IsShaded = value;
            // The shade sprite and the disabled label always share the shaded state.
            if (_ShadeSprite != null)
            {
                _ShadeSprite.gameObject.SetActive(_IsShaded);
            }
            if (_DisabledLabel != null)
            {
                _DisabledLabel.gameObject.SetActive(_IsShaded);
            }
        }
    }

    public string DisabledText
    {
        get
        {
            return _DisabledLabel.text;
        }
        set
        {
            _DisabledLabel.text = value;
        }
    }
}
