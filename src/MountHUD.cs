/*
 * Drives a mount's HUD: a life bar whose fill, colour and pulsing follow remaining life seconds,
 * plus magnet and boot meters shown only while their value is positive. ActivateForMount must run
 * before LifeSeconds is set. It stores the starting life used as the divisor and captures the
 * tweened objects' base colour and scale, which Deactivate restores. The pulse tweens start once
 * when life drops below the flashing threshold and stop only in Deactivate.
 */
using UnityEngine;

public class MountHUD : MonoBehaviour
{
	public bool BGSet = false;
	bool _IsPulsing = false;
    float _StartLifeSeconds = 0;
    
    [SerializeField]
    UIProgressBar _LifeMeter;
    [SerializeField]
    UISprite _Bar;
    [SerializeField]
    TweenColor _TweenColor;
    [SerializeField]
    TweenScale _TweenScale;
    [SerializeField]
    GameObject _MagnetGO;
    [SerializeField]
    GameObject _BootGO;
    [SerializeField]
    UISprite _MagnetMeter;
    [SerializeField]
    UISprite _BootMeter;
    [SerializeField]
    GameObject _PeanutSplash;

    Color _BaseColor;
    Vector3 _BaseSize;
    /// <summary>
    /// The same alpha is applied to all three bar colours.
    /// </summary>
    byte _HealthBarAlpha = 190;
    [SerializeField]
    float _LifeRemainingToStartFlashing = 5.0f;
    [SerializeField]
    float _LifeFlashFrequency = 5.0f;
    bool _IsFlashedOn = true;

    public void Awake()
    {
        _MagnetGO.SetActive(false);
        _BootGO.SetActive(false);
    }

    public void RestartBootMeter()
    {
        _BootGO.SetActive(true);
    }
    
    public void RestartMagnetMeter()
    {
        _MagnetGO.SetActive(true);
    }

    /// <summary>
    /// A value of 0 or less hides the magnet meter as well as emptying it.
    /// </summary>
    public float MagnetValue
    {
        set
        {
            _MagnetMeter.fillAmount = value;
            _MagnetGO.SetActive(value > 0);
        }
    }
    
    public float BootValue
    {
        set
        {
            _BootMeter.fillAmount = value;
            _BootGO.SetActive(value > 0);
        }
    }

    public float LifeSeconds
    {
        set
        {
            // Before ActivateForMount _StartLifeSeconds is 0, so this division gives infinity or
            // NaN.
            float valuePercent = value / _StartLifeSeconds;
            
            // The splash plays only when the new fraction is above the current bar value, meaning
            // life went up.
            if (valuePercent > _LifeMeter.value && _PeanutSplash != null)
            {
                _PeanutSplash.particleSystem.Play();
            }
            
            _LifeMeter.value = valuePercent;

            // Example: start 30 and threshold 5 give 25 × 0.3 + 5 = 12.5. The bar is green above
            // 14.5 and blends yellow to green as life falls from 14.5 to 12.5. It is yellow down
            // to 7, blends red to yellow from 7 to 5, and is red below that.
            float color3time = (_StartLifeSeconds - _LifeRemainingToStartFlashing) * 0.3f + _LifeRemainingToStartFlashing;

            Color32 green = new Color32((byte)0, (byte)255, (byte)65, (byte)_HealthBarAlpha);
            Color32 yellow = new Color32((byte)255, (byte)246, (byte)000, (byte)_HealthBarAlpha);
            Color32 red = new Color32((byte)255, (byte)0, (byte)0, (byte)_HealthBarAlpha);
            
            if (value > color3time + 2)
            {
                _Bar.color = green;
            }
            else if(value > _LifeRemainingToStartFlashing + 2)
            {
                float t = Mathf.Max(0, (value - color3time) / 2.0f);
                _Bar.color = Color.Lerp(yellow, green, t);
            }
            else
            {
                float t = Mathf.Max(0, (value - _LifeRemainingToStartFlashing) / 2.0f);
                _Bar.color = Color.Lerp(red, yellow, t);
            }

            if (value < _LifeRemainingToStartFlashing)
            {
                // With frequency 5, life 4.9 gives step 24 (off) and 4.7 gives step 23 (on), so
                // the state flips every 0.2 seconds of life.
                int flashstep = (int)(value * _LifeFlashFrequency);
                SetFlashState((flashstep & 1) == 0 ? false : true);
                
                if(_IsPulsing == false)
                {
                    _IsPulsing = true;
                    _TweenColor.enabled = true;
                    _TweenColor.PlayForward();
                    _TweenScale.enabled = true;
                    _TweenScale.PlayForward();
                }
            }
        }
    }

    public void ActivateForMount(RunningMount inMount, float inStartLifeSeconds)
    {
        _StartLifeSeconds = inStartLifeSeconds;

        _BaseColor = _TweenColor.gameObject.GetComponent<UISprite>().color;
        _BaseSize = _TweenScale.gameObject.transform.localScale;
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        _TweenColor.enabled = false;
        _TweenColor.gameObject.GetComponent<UISprite>().color = _BaseColor;
        
        _TweenScale.enabled = false;
        _TweenScale.gameObject.transform.localScale = _BaseSize;
        
        _IsPulsing = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only stores the flag when it differs from the current one.
    /// </summary>
    public void SetFlashState(bool inShouldBeOn)
    {
        if (_IsFlashedOn != inShouldBeOn)
        {
            _IsFlashedOn = inShouldBeOn;
        }
    }
}
