/*
 * Row for a free reward. Init fills the title and description from the item's special requirement
 * and currency bonus, sets the icon, and stretches the main sprite between two anchor transforms.
 * Pressing the action hands the stored item back through the caller's callback.
 */
using System;
using UnityEngine;

public class FreeStuffItem : MonoBehaviour
{
    private Action<ItemData> _OnClicked;
    private ItemData _Item;

    [SerializeField]
    private UILabel _TitleLabel;
    [SerializeField]
    private UILabel _DescriptionLabel;
    [SerializeField]
    private UISprite _IconSprite;
    [SerializeField]
    private UISprite _MainSprite;

    /// <summary>
    /// Takes the first match in this order: exactly one rez token, then any gold, then any hard
    /// currency. An item with both gold and hard bonuses is described by its gold, and one matching
    /// none logs an error and gets an empty description.
    /// </summary>
    private string GetLocalizedDescriptionLabel(ItemData inItem)
    {
        if (inItem.CurrencyBonusOnPurchase.GetCurrentValue(CurrencyType.Rez) == 1)
        {
            return LM.Localize("Get a rez token for FREE!");
        }

        if (inItem.CurrencyBonusOnPurchase.GetCurrentValue(CurrencyType.Gold) > 0)
        {
            // The localized text is a format string that receives the gold amount as its argument.
            return string.Format(LM.Localize("Get xx gold for FREE!"), inItem.CurrencyBonusOnPurchase[CurrencyType.Gold]);
        }

        if (inItem.CurrencyBonusOnPurchase.GetCurrentValue(CurrencyType.Hard) > 0)
        {
            return string.Format(LM.Localize("Get xx Blingonite for FREE!"), inItem.CurrencyBonusOnPurchase[CurrencyType.Hard]);
        }

        Debug.LogError("Free item: " + inItem.IDString + "needs a localized description");
        return string.Empty;
    }

    /// <summary>
    /// Maps the special requirement to a localized title; any requirement not listed leaves the
    /// title empty.
    /// </summary>
    private string GetLocalizedTitleLabel(ItemData inItem)
    {
        string result = string.Empty;
        switch (inItem.SpecialRequirement)
        {
            case SpecialRequirement.SignInFacebook:
                result = LM.Localize("Facebook Connect");
                break;
            case SpecialRequirement.LikeOnFacebook:
                result = LM.Localize("Like Max Axe on FACEBOOK");
                break;
            case SpecialRequirement.LikeNorsaNoFacebook:
                result = LM.Localize("Like NorsaNo on FACEBOOK");
                break;
            case SpecialRequirement.LikeRaldaZo:
                result = LM.Localize("Like PelteRa Entertainment on FACEBOOK");
                break;
            case SpecialRequirement.FollowOnTwitter:
                result = LM.Localize("Follow Max Axe on TWITTER");
                break;
            case SpecialRequirement.VideoAd:
                result = LM.Localize("Watch an exciting and informative video!");
                break;
        }

        return result;
    }

    public void Init(ItemData inItem, Transform inLeftAnchor, Transform inRightAnchor, Action<ItemData> inOnClicked)
    {
        this._TitleLabel.text = this.GetLocalizedTitleLabel(inItem);
        this._DescriptionLabel.text = this.GetLocalizedDescriptionLabel(inItem);
        this._IconSprite.spriteName = inItem.SpriteName;
        this._OnClicked = inOnClicked;
        this._Item = inItem;

        // The main sprite's left and right edges follow the given transforms; ResetAnchors applies
        // the new targets.
        this._MainSprite.leftAnchor.target = inLeftAnchor;
        this._MainSprite.rightAnchor.target = inRightAnchor;
        this._MainSprite.ResetAnchors();

        if (LocalizationManager.Instance.IsAsian)
        {
            this.AdjustForAsian();
        }
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(this._TitleLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(this._DescriptionLabel, 0.7f);
    }

    public void HandleActionPressed()
    {
        // Invoked without a null check, so Init has to be given a callback before the action is
        // pressed.
        this._OnClicked(this._Item);
    }
}
