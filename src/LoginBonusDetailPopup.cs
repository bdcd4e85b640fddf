/*
 * Shows the detail popup for one login bonus, where the player either takes the base reward or
 * watches a video for the reward computed with the flag set. Init must run first, because both
 * choices read the stored bonus info and report through the stored callback: false after
 * accepting, true after a completed video. The popup listens for video completion from Start until
 * OnDestroy. A click blocker covers the UI while a video is being fetched.
 */
using UnityEngine;
using System;

public class LoginBonusDetailPopup : MonoBehaviour 
{
    [SerializeField] UILabel                 _BonusDetailDescription;
    [SerializeField] UILabel                 _BonusDoublingDescription;
    [SerializeField] UISprite                _BonusSprite;
    [SerializeField] Transform               _ClickBlockerRoot;
    ClickBlocker                             _ClickBlocker;
    LoginBonusManager.BonusInfo              _BonusInfo;
    Action<bool>                             _OnRecieveReward;

    void Start()
    {
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }

        PlatformServices.Instance.Ads.OnVideoWatchComplete += HandleVideoWatchCompleted;
    }

    void OnDestroy()
    {
        PlatformServices.Instance.Ads.OnVideoWatchComplete -= HandleVideoWatchCompleted;
    }

    void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_BonusDetailDescription, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_BonusDoublingDescription, 0.7f);
    }

    public void Init( LoginBonusManager.BonusInfo inBonusInfo, Action<bool> inOnRecieveReward)
    {
        _BonusInfo = inBonusInfo;
        _OnRecieveReward = inOnRecieveReward;
        // The reward computed with false is what accepting grants, and its amount in the dominant
        // currency is the number this text shows.
        CurrencyCollection currencyReward = _BonusInfo.GetFinalCalculatedReward(false);
        int dominantCurrencyReward = currencyReward.GetCurrentValue(inBonusInfo.DominantRewardCurrency);
        // Joins the description line, the currency colour prefix, the amount and the localized
        // currency name, so an amount of 50 reads as the colour code, then "50 ", then the name.
        _BonusDetailDescription.text = LM.Localize("BonusDetailDescription") + "\n" + 
            CurrencyPrefabMap.Instance.GetCurrencyInfo(inBonusInfo.DominantRewardCurrency).NGUIColor + dominantCurrencyReward + " " +
            LM.Localize(CurrencyPrefabMap.Instance.GetCurrencyInfo(inBonusInfo.DominantRewardCurrency).Name);
        _BonusDoublingDescription.text = LM.Localize("BonusDoublingDescription");
        _BonusSprite.spriteName = inBonusInfo.ImageName;
    }

    public void HandleWatchVideo()
    {
        SpawnClickBlocker(ClickBlocker.Reason.Video);
        Debug.Log("You want to watch a video");
        ItemData itemData = ItemManager.Instance.GetItemByID( "RuntimeCurrencyGiver" );
        // Loads the reward computed with true onto the shared RuntimeCurrencyGiver item, and that
        // item is what the video call receives.
        itemData.CurrencyBonusOnPurchase = _BonusInfo.GetFinalCalculatedReward(true);
        bool didLoad = PlatformServices.Instance.Ads.WatchVideoForItem(itemData, true);
        // On a failed load the blocker is removed and an error dialog is shown, while the popup
        // stays open with both choices still available.
        if (!didLoad)
        {
            HideClickBlocker();
            SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Couldn't Fetch Video!!"), LM.Localize("Unable to contact Video Network."), "Okay");           
        }
    }

    void SpawnClickBlocker(ClickBlocker.Reason inReason)
    {
        _ClickBlocker = SharedUI.Instance.ShowClickBlocker(_ClickBlockerRoot, inReason);
    }

    void HideClickBlocker()
    {
        if (_ClickBlocker)
        {
            _ClickBlocker.Hide();
            _ClickBlocker = null;
        }
    }

    void HandleVideoWatchCompleted( Ads.Error inError )
    {
        // An error leaves the popup in place; only a clean finish reports true and destroys it.
        if (inError == Ads.Error.None)
        {
            _OnRecieveReward(true);
            Destroy(gameObject);
        }
    }

    public void HandleAccept()
    {
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.SuccessfulIAP);
        // Grants the reward computed with false, records the day's bonus and saves, all before the
        // callback runs and the popup is destroyed.
        PersistentPlayerData.Instance.PlayerBank.AddCurrency(_BonusInfo.GetFinalCalculatedReward(false));
        PersistentPlayerData.Instance.DailyLoginTracker.RecordBonusReceived(false);
        PersistentPlayerData.Instance.Save();
        _OnRecieveReward(false);
        Destroy(gameObject);
    }
}
