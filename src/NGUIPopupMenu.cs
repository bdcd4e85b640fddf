/*
 * Fills a popup from a PopupParams, slides it in from the right and reports the player's button
 * press back to whoever showed it. Show sets the title, prompt and buttons, resizes the background
 * to fit, and can also pause the game clock, fade in a dark backdrop, show the dancing arrow and
 * play a slide-in sound. Each button press runs HandleOption0 or HandleOption1: they hide the
 * popup first, unless ShouldHideOnChoice is false, and then call the stored delegate with 0 or 1.
 * Hide slides the popup off to the left and destroys the object when that tween ends.
 */
using UnityEngine;

public class NGUIPopupMenu : MonoBehaviour
{
    // Make a delegate so we can call back to the guy who spawns us
    public delegate void HandleOptionDelegate(int inOption, NGUIPopupMenu inPopupMenu);
    /// <summary>
    /// Set on each Show and called after the hide has started; the object lives until the slide-out
    /// tween finishes, so the callback can still use the menu it is given.
    /// </summary>
    private HandleOptionDelegate _HandleOptionDelegate;

    [SerializeField]
    private UIWidget _Background;
    [SerializeField]
    private UIWidget _DarkBackground;

    [SerializeField]
    private UILabel _PromptLabelWithButtons;
    [SerializeField]
    private UILabel _PromptLabelWithoutButtons;
    [SerializeField]
    private UIWidget _PromptFrameWithButtons;  // Reference to the background frame for the two buttons.
    [SerializeField]
    private UIWidget _PromptFrameWithoutButtons;  // Reference to the background frame for single button mode.
    [SerializeField]
    private UILabel _TitleLabel;  // Black bar title.

    [SerializeField]
    private int _HeightForTitle = 64;  // Height (pixels) of the title label.
    [SerializeField]
    private int _HeightForButtons = 80;  // Height (pixels) of the buttons.
    [SerializeField]
    private int _HeightForPadding = 80;  // Height (pixels) of padding between title and buttons.

    // Option 0 is used for the positive or only option.
    [SerializeField]
    private UIWidget _Option0Button;  // Reference to the button widget.
    [SerializeField]
    private UISprite _Option0CancelSprite;  // Red button art.
    [SerializeField]
    private UISprite _Option0OkaySprite;  // Green button art.

    // Option 1 is used for a negative (or any non-single.) option
    [SerializeField]
    private GameObject _Option1Button;  // Object that listens for the button press.

    [SerializeField]
    private GameObject _DancingArrow;

    /// <summary>
    /// Show sets this to true at its end, so a caller that wants the popup to stay open after a
    /// choice must clear it after calling Show.
    /// </summary>
    public bool ShouldHideOnChoice { get; set; }

    private bool _ShouldDarkenBackground;

    /// <summary>
    /// When set, _RawPrompt is a format string and is formatted again on every frame so the
    /// countdown stays current.
    /// </summary>
    private bool _ShouldFormatPromptWithTimeUntilTomorrow;
    private string _RawPrompt;

    private void Start()
    {
        // Runs once Unity starts the component, so the height is fitted again to whatever prompt
        // text the label holds by then.
        AutoResize();
    }

    private void CenterOption0()
    {
        // Stretches the single button across the frame, 100 pixels in from each side, when there
        // is no second button next to it.
        _Option0Button.rightAnchor.Set(1, -100);
        _Option0Button.leftAnchor.Set(0, 100);
    }

    private void AutoResize()
    {
        // Example with the default sizes: a prompt printed 100 pixels tall gives 100 + 64 + 80 =
        // 244, or 324 once the 80-pixel button row is added.
        int newHeight = (int)_PromptLabelWithButtons.printedSize.y + _HeightForTitle + _HeightForPadding;

        // Uses activeInHierarchy, so the button counts as present only while it and all its
        // parents are active.
        if (_Option0Button.gameObject.activeInHierarchy)
        {
            newHeight += _HeightForButtons;
            
            _PromptFrameWithButtons.gameObject.SetActive(true);
            _PromptFrameWithoutButtons.gameObject.SetActive(false);
        }
        else
        {
            _PromptFrameWithButtons.gameObject.SetActive(false);
            _PromptFrameWithoutButtons.gameObject.SetActive(true);
        }
        
        _Background.height = newHeight;
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_PromptLabelWithButtons, 0.9f);
        SharedUI.Instance.AdjustUILabelForAsian(_PromptLabelWithoutButtons, 0.9f);
        SharedUI.Instance.AdjustUILabelForAsian(_TitleLabel, 0.7f);
    }

    // Upon a popup menu being spawned (or more specifically, needing an update), this status method
    // copies the passed-in inPopupParams info onto the NGUIPopupMenu state.
    public void Show(PopupParams inPopupParams, HandleOptionDelegate inHandleOption)
    {
        if (!string.IsNullOrEmpty(inPopupParams.HeaderColor))
        {
            // The color is wrapped in brackets as an NGUI color tag in front of the header text.
            _TitleLabel.text = "[" + inPopupParams.HeaderColor + "]" + inPopupParams.Header;
        }
        else
        {
            _TitleLabel.text = inPopupParams.Header;
        }
        
        _RawPrompt = inPopupParams.Prompt;
        _ShouldFormatPromptWithTimeUntilTomorrow = inPopupParams.ShouldFormatPromptWithTimeUntilTomorrow;
        UpdatePrompt();

        // Vector3.zero means no override, so the popup cannot be moved to exactly the origin this
        // way.
        if (inPopupParams.PositionOverride != Vector3.zero)
        {
            _Background.transform.localPosition = inPopupParams.PositionOverride;
        }

        if (!string.IsNullOrEmpty(inPopupParams.Option0))
        {
            // With only Option0, it gets the green okay art; with two options it gets the red
            // cancel art.
            if (string.IsNullOrEmpty(inPopupParams.Option1))
            {
                _Option0OkaySprite.gameObject.SetActive(true);
                _Option0CancelSprite.gameObject.SetActive(false);
            }
            else
            {
                _Option0CancelSprite.gameObject.SetActive(true);
                _Option0OkaySprite.gameObject.SetActive(false);
            }
            _Option0Button.gameObject.SetActive(true);
        }
        else
        {
            _Option0Button.gameObject.SetActive(false);
        }
        
        if (!string.IsNullOrEmpty(inPopupParams.Option1))
        {
            _Option1Button.SetActive(true);
        }
        else
        {
            _Option1Button.SetActive(false);
            // With no second button, Option0 is re-anchored to the center of the frame.
            CenterOption0();
        }

        _HandleOptionDelegate = inHandleOption;

        // Adjust font size for Asian Languages so that they look a little bit better (because of danger of running off widget)
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }

        AutoResize();

        
        // The tween starts from the current position, so it ends where the popup was laid out and
        // starts 640 units to the right of the origin on x.
        TweenPosition tween = UITweener.Begin<TweenPosition>(_Background.gameObject, 0.25f);
        Vector3 position = tween.value;
        tween.to = position;
        tween.from = new Vector3(640, position.y, position.z);
        tween.method = UITweener.Method.EaseIn;

        if (inPopupParams.ShouldPause)
        {
            PauseGame();
        }

        _ShouldDarkenBackground = inPopupParams.ShouldDarkenBackground;

        if (_ShouldDarkenBackground)
        {
            // Fades the backdrop from fully clear up to the alpha it already has.
            TweenAlpha backgroundTween = UITweener.Begin<TweenAlpha>(_DarkBackground.gameObject, 0.25f);
            backgroundTween.from = 0f;
            backgroundTween.to = backgroundTween.value;
            backgroundTween.method = UITweener.Method.EaseIn;
        }
        else
        {
            _DarkBackground.gameObject.SetActive(false);
        }

        _DancingArrow.SetActive(inPopupParams.ShouldShowDancingArrow);

        if (inPopupParams.ShouldPlaySlideInAudio)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);
        }

        ShouldHideOnChoice = true;
    }

    public void Update()
    {
        if (_ShouldFormatPromptWithTimeUntilTomorrow)
        {
            UpdatePrompt();
        }
    }

    public void Hide()
    {
        TweenPosition tween = UITweener.Begin<TweenPosition>(_Background.gameObject, 0.25f);
        Vector3 position = tween.value;
        tween.from = position;
        tween.to = new Vector3(-640, position.y, position.z);
        tween.method = UITweener.Method.EaseIn;
        // The object is destroyed only after the slide-out ends, which gives the tween and the
        // option callback time to run.
        EventDelegate.Set(tween.onFinished, delegate() { Destroy(gameObject); });

        if (_ShouldDarkenBackground)
        {
            TweenAlpha backgroundTween = UITweener.Begin<TweenAlpha>(_DarkBackground.gameObject, 0.25f);
            backgroundTween.from = backgroundTween.value;
            backgroundTween.to = 0f;
            backgroundTween.method = UITweener.Method.EaseIn;
        }

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
    }

    public void HandleOption0()
    {
        // The popup starts hiding before the delegate runs, so anything the delegate does to the
        // popup happens while it slides out.
        HandleChoice();

        if (_HandleOptionDelegate != null)
        {
            _HandleOptionDelegate(0, this);
        }
    }

    public void HandleOption1()
    {
        HandleChoice();

        if (_HandleOptionDelegate != null)
        {
            _HandleOptionDelegate(1, this);
        }
    }

    private void HandleChoice()
    {
        if (ShouldHideOnChoice)
        {
            Hide();
        }
    }

    private void PauseGame()
    {
        GameClock.Instance.IsPaused = true;
    }

    private void UpdatePrompt()
    {
        string formattedPrompt = _RawPrompt;
        if (_ShouldFormatPromptWithTimeUntilTomorrow)
        {
            // Puts the time left until tomorrow in place of the {0} slot in the raw prompt.
            formattedPrompt = string.Format(_RawPrompt, Utils.GetTimeUntilTomorrow());
        }

        _PromptLabelWithButtons.text = formattedPrompt;
        _PromptLabelWithoutButtons.text = formattedPrompt;
    }
}
