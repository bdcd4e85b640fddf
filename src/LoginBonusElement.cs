/*
 * Displays one day's login bonus as a tile with its image, day label and reward amount, and plays
 * two scale-down animations that Update drives by real time. A start time of zero marks an
 * animation as idle, so each Animate call only stamps a start time and a duration. The
 * completed-sprite animation also arms a one-shot press callback and can report its end to the
 * caller.
 */
using UnityEngine;
using System;

public class LoginBonusElement : MonoBehaviour 
{
    [SerializeField] UISprite _Sprite;
    [SerializeField] UISprite _CompletedSprite;

    [SerializeField] UILabel  _DayLabel;
    [SerializeField] UILabel  _BonusLabel;
    public Transform          TappyHandLocation;

    Action _OnAnimationComplete;
    Action<LoginBonusManager.BonusInfo> _OnPressed;
    public LoginBonusManager.BonusInfo BonusInfo { get; private set; }

    /// <summary>
    /// Zero means idle, and Update sets these back to zero when an animation ends.
    /// </summary>
    float _CompletedAnimationStartTime = 0f;
    float _CompletedAnimationDuration;
    float _RewardAnimationStartTime = 0f;
    float _RewardAnimationDuration;

    public void InitFromInfo(LoginBonusManager.BonusInfo inBonusInfo)
    {
        BonusInfo = inBonusInfo;
        _Sprite.spriteName = BonusInfo.ImageName;
        // The sprite size is ImageSize rounded up, so 40.2 by 39.8 becomes 41 by 40.
        _Sprite.SetDimensions(Mathf.CeilToInt(BonusInfo.ImageSize.x), Mathf.CeilToInt(BonusInfo.ImageSize.y));
        _DayLabel.text = LM.Localize("Day") + " " + BonusInfo.Day;
        _CompletedSprite.gameObject.SetActive(false);
        UpdateBonusLabel();
    }

    public void UpdateBonusLabel()
    {
        CurrencyCollection rewardBeforeDoubling = BonusInfo.GetFinalCalculatedReward(false);
        CurrencyType dominantCurrency = BonusInfo.DominantRewardCurrency;
        int rewardBeforeDoublingDominantCurrency = rewardBeforeDoubling.GetCurrentValue(dominantCurrency);
        // Shows the dominant currency's colour prefix, a plus sign and the amount computed with
        // false, such as "+50" after the colour code.
        _BonusLabel.text = CurrencyPrefabMap.Instance.GetCurrencyInfo(dominantCurrency).NGUIColor +"+" + rewardBeforeDoublingDominantCurrency.ToString();
    }

    void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_DayLabel, 0.7f);
    }

    void Start()
    {
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }
    }

    public void AnimateBonusReward( float inAnimationTime )
    {
        _RewardAnimationStartTime = Time.realtimeSinceStartup;
        _RewardAnimationDuration = inAnimationTime;
    }

    /// <summary>
    /// Callers pass null for either callback when they want no completion notice or no press
    /// handling.
    /// </summary>
    public void AnimateCompletedSprite(float inAnimationTime, Action inOnAnimationComplete, Action<LoginBonusManager.BonusInfo> inOnPressed)
    {
        _CompletedSprite.gameObject.SetActive(true);
        _CompletedAnimationStartTime = Time.realtimeSinceStartup;
        _CompletedAnimationDuration = inAnimationTime;

        _OnAnimationComplete = inOnAnimationComplete;
        _OnPressed = inOnPressed;
    }

    public void OnPressed()
    {
        if (_OnPressed != null)
        {
            _OnPressed( BonusInfo );
            // Cleared after one call, so repeated presses deliver the bonus only once per
            // AnimateCompletedSprite.
            _OnPressed = null;
        }
    }

    void Update()
    {
        if (_RewardAnimationStartTime > 0f)
        {
            // With a 0.6 second duration, 0.3 seconds in gives t of 0.5 and a scale of 2;
            // Vector3.Lerp clamps any t past 1 to the end scale of 1.
            float t = (Time.realtimeSinceStartup - _RewardAnimationStartTime) / _RewardAnimationDuration;
            _BonusLabel.transform.localScale = Vector3.Lerp(new Vector3(3f, 3f), new Vector3(1f, 1f), t);
            if (t >= 1f)
            {
                _RewardAnimationStartTime = 0f;
            }
        }

        if (_CompletedAnimationStartTime > 0f)
        {
            float t = (Time.realtimeSinceStartup - _CompletedAnimationStartTime) / _CompletedAnimationDuration;
            _CompletedSprite.transform.localScale = Vector3.Lerp(new Vector3(3f, 3f), new Vector3(1f, 1f), t);
            if (t >= 1f)
            {
                // Setting the start time back to zero stops the next Update from firing the
                // callback again.
                _CompletedAnimationStartTime = 0f;
                if (_OnAnimationComplete != null)
                {
                    _OnAnimationComplete();
                }
            }
        }
    }
}
