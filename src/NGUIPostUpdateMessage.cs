/*
 * Shows a one-time message after an update, with a comeback bonus of hard currency. Start works
 * out the bonus and fills the labels, Show pauses the game clock and slides the panel in, and
 * Close grants the bonus, records the version played, saves, unpauses and slides the panel out
 * before destroying it.
 */
using UnityEngine;

public class NGUIPostUpdateMessage : MonoBehaviour
{
    [SerializeField]
    private UILabel _TitleLabel;
    [SerializeField]
    private UILabel _DescriptionLabel;
    [SerializeField]
    private UILabel _ComebackBonusDescriptionLabel;
    [SerializeField]
    private UILabel _ConfirmButtonLabel;
    [SerializeField]
    private UISprite _BlingoNiteSprite;        // So we can hide it if they don't have any HC.

    private int _HardReward;
    /// <summary>
    /// Makes Close act only once, so repeated taps cannot grant the bonus twice.
    /// </summary>
    private bool _Closed;

    public void Show()
    {
        GameClock.Instance.IsPaused = true;

        // Slides in from 640 units right of the origin to the panel's current position.
        TweenPosition tween = UITweener.Begin<TweenPosition>(this.gameObject, 0.25f);
        tween.to = tween.value;
        tween.from = new Vector3(640, 0, 0);
        tween.method = UITweener.Method.EaseIn;

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);
    }

    private void Start()
    {
        CalculateHardReward();

        _TitleLabel.text = LM.Localize("UpdateMessageTitle");
        _DescriptionLabel.text = LM.Localize("UpdateMessageDescription");
        if (_HardReward > 0)
        {
            _BlingoNiteSprite.gameObject.SetActive(true);
            _ComebackBonusDescriptionLabel.text = LM.Localize("UpdateMessageBonus") +
                _HardReward + " " + LM.Localize("Blingonite") + "!";
        }
        else
        {
            _ComebackBonusDescriptionLabel.text = string.Empty;
            _BlingoNiteSprite.gameObject.SetActive(false);
        }

        // Adjust font size by 70% for Asian Language
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_TitleLabel, 0.7f);

        SharedUI.Instance.AdjustUILabelForAsian(_DescriptionLabel, 0.7f);

        SharedUI.Instance.AdjustUILabelForAsian(_ComebackBonusDescriptionLabel, 0.7f);

        SharedUI.Instance.AdjustUILabelForAsian(_ConfirmButtonLabel, 0.7f);
    }

    /// <summary>
    /// Adds to _HardReward rather than setting it, so it must run only once; Start is its only
    /// caller.
    /// </summary>
    private void CalculateHardReward()
    {
        // Add up the ending blingonite value for each previous level.
        for (int i = 0; i < PersistentPlayerData.Instance.PlayerLevelIndex; ++i)
        {
            _HardReward += PlayerLevelManager.Instance.Levels[i].CurrencyCollection.GetCurrentValue(CurrencyType.Hard);
        }

        // Each HC is -- 10 HC reward for the update message, and the ending HC (scaled value) of each subsequent level.
        _HardReward += 10;
    }

    public void Close()
    {
        if (_Closed)
        {
            return;
        }
        _Closed = true;

        PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Hard, _HardReward);
        // Storing the current version here records that this message has already been shown for
        // that version.
        PersistentPlayerData.Instance.LastVersionPlayed = VersionInfo.Instance.Version;
        PersistentPlayerData.Instance.Save();

        GameClock.Instance.IsPaused = false;

        Hide();
    }

    private void Hide()
    {
        TweenPosition tween = UITweener.Begin<TweenPosition>(this.gameObject, 0.25f);
        tween.from = tween.value;
        tween.to = new Vector3(-640, 0, 0);
        tween.method = UITweener.Method.EaseIn;
        tween.onFinished.Add(new EventDelegate(delegate()
            {
                Destroy(this.gameObject);
            }
        ));

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
    }
}
