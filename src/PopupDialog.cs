/*
 * Draws a modal popup in immediate-mode GUI with an optional header, a prompt and up to two option
 * buttons, and slides it horizontally on and off screen. Every Show and ShowWithHeader overload
 * passes its arguments to the five-argument ShowWithHeader. That method stores the texts and the
 * callback, makes the popup visible and puts it straight into the idle stage, so it appears in
 * place unless SlideIn is called afterwards. DoGUI must then run on every GUI event while the
 * popup is visible. On each call it rebuilds the layout, advances any slide, adds idle time on
 * repaint and draws the popup. While idle it also draws the buttons, and a chosen option goes
 * through ChooseOption to the stored delegate.
 */
using System;
using SimpleJSON;
using UnityEngine;

[System.Serializable]
public class PopupDialog
{
	/// <summary>
	/// Only x, y and width are inputs here; UpdateDimensions rebuilds the height from the paddings
	/// and the measured content on every call.
	/// </summary>
	[SerializeField] private Rect _BackgroundRect			= new Rect(0, 0, 640, 100);
	/// <summary>
	/// Recomputed only when there is header text; otherwise it keeps whatever value it last had.
	/// </summary>
	private Rect _HeaderRect								= new Rect(0, 0, 640, 100);
	[SerializeField] private GUIStyle _PromptBackgroundStyle;
	private Rect _PromptBackgroundRect;
	[SerializeField] private GUIStyle _HeaderStyle;
	[SerializeField] private Vector2 _HeaderPadding			= new Vector2(10, 10);
	[SerializeField] private Vector2 _HeaderShadowOffset	= new Vector2(-2, -2);
	[SerializeField] private Vector2 _PromptBackgroundPadding = new Vector2(10,10);
	private Rect _PromptRect;
	[SerializeField] private GUIStyle _PromptStyle;
	[SerializeField] private Vector2 _PromptShadowOffset	= new Vector2(-2, -2);
	[SerializeField] private Vector2 _PromptPadding			= new Vector2(10, 10);
	[SerializeField] private PrettyButton _Option0Button;
	[SerializeField] private PrettyButton _Option1Button;
	[SerializeField] private Vector2 _ButtonPadding			= new Vector2(10, 10);
	[SerializeField] private string _HeaderText;
	/// <summary>
	/// Added to every rect before drawing; the slide drives x, which is 0 whenever the popup is
	/// idle.
	/// </summary>
	[SerializeField] public Vector2 _Offset;
	[SerializeField] public bool _ShouldTint				= true;
	/// <summary>
	/// Seconds the popup must stay idle before its buttons enable, counted with GameClock's paused
	/// delta time.
	/// </summary>
	[SerializeField] private float _DelayBeforeButtonPressable = 1.0f;
		
	private GUIContent _PromptContent						= new GUIContent();
	/// <summary>
	/// Scratch content used only to measure the header's height.
	/// </summary>
	private GUIContent _TestContent							= new GUIContent();
	private SlidingStage _SlidingStage;
	[SerializeField] private float _SlideDuration			= 0.25f;

	private float _StageStartTime;
	private float _TimeIdle;
	/// <summary>
	/// The prompt with its color tags removed, drawn as the drop shadow.
	/// </summary>
	private string _PromptShadow;
	
	/// <summary>
	/// ShowWithHeader resets this to true, so it must be changed after showing, not before.
	/// </summary>
	public bool ShouldHideOnChoice							= true;
	
	[SerializeField] private Texture2D _BouncingArrowTexture;
	[SerializeField] private Rect _BouncingArrowRect		= new Rect(0, 0, 200f, 200f);
	[SerializeField] private DancingUIParams _BouncingArrowDance;
	
	// callback if a button is pressed
	public delegate void HandleOptionDelegate(int inOption);
	/// <summary>
	/// May be null, in which case choosing an option only hides the popup.
	/// </summary>
	private HandleOptionDelegate _HandleOption;

	public bool IsVisible
	{
		get;
		set;
	}

	// properties / change handlers
	public string PromptText
	{
		get
		{
			return _PromptContent.text;
		}
		set
		{
			_PromptContent.text	= value;
			
			// cache shadow text for performance
			_PromptShadow		= UIUtils.GetWithoutColorTags(_PromptContent.text);
			
			// Recomputes the layout at once so that the new text's height takes effect before the
			// next DoGUI.
			UpdateDimensions();
		}
	}

	public bool HasOption0
	{
		get
		{
			return _Option0Button.Text != string.Empty;
		}
	}
	
	public string Option0Text
	{
		set
		{
			_Option0Button.Text = value;
			UpdateDimensions();
		}
	}

	public bool ShouldPause
	{
		get;
		set;
	}

	public bool ShouldDrawArrow
	{
		get;
		set;
	}

	/// <summary>
	/// Each call multiplies the header padding again, so a second call compounds it: (10,10)
	/// becomes (24,24), then (57.6,57.6).
	/// </summary>
	public void AdjustForAsian()
	{
		SharedUI.Instance.AdjustGUIStyleForAsian(_HeaderStyle);
		SharedUI.Instance.AdjustGUIStyleForAsian(_PromptStyle);
		_HeaderPadding *= 2.4f;

		_Option0Button.AdjustForAsian(5f);
		_Option1Button.AdjustForAsian(5f);
	}
	
	/// <summary>
	/// Stacks the sections top to bottom, adding each one's height to _BackgroundRect.height. For
	/// example, with default paddings, no header, a 40-high prompt and one 50-high button: 10, then
	/// +20 = 30, then the prompt box (40+20) plus 10 gives 100, the buttons add 50+20 = 170, and
	/// the bottom padding brings it to 180.
	/// </summary>
	private void UpdateDimensions()
	{
		// set widths based on text sizes
		_BackgroundRect.height = _HeaderPadding.y;

		// header
		if (_HeaderText != null && _HeaderText.Length > 0)
		{
			_TestContent.text = _HeaderText;
			_HeaderRect = new Rect(	_BackgroundRect.x + _HeaderPadding.x, 
									_BackgroundRect.y + _HeaderPadding.y,
									_BackgroundRect.width - _HeaderPadding.x * 2, 0);
			
			_HeaderRect.height		= _HeaderStyle.CalcHeight(_TestContent, _HeaderRect.width);
			_BackgroundRect.height	+= _HeaderRect.height;
		}
		else
		{
			// With no header, two more paddings are reserved so the prompt box does not sit
			// against the top edge.
			_BackgroundRect.height	+= _HeaderPadding.y * 2;
		}
		
		// set the prompt background rect
		_PromptBackgroundRect.y	= _BackgroundRect.y + _BackgroundRect.height;
		_PromptBackgroundRect.x	= _BackgroundRect.x + _PromptBackgroundPadding.x;
		_PromptBackgroundRect.width = _BackgroundRect.width - _PromptBackgroundPadding.x * 2;
		
		// prompt
		_PromptRect.x	= _PromptBackgroundRect.x + _PromptPadding.x;
		_PromptRect.y	= _PromptBackgroundRect.y + _PromptPadding.y;
		_PromptRect.width = _PromptBackgroundRect.width - _PromptPadding.x * 2;
		
		_PromptRect.height		= _PromptStyle.CalcHeight(_PromptContent, _PromptRect.width);
		_PromptBackgroundRect.height = _PromptRect.height + _PromptPadding.y * 2;
		
		_BackgroundRect.height	+= _PromptBackgroundRect.height + _PromptBackgroundPadding.y;
		
		// buttons
		if (_Option0Button.Text != null && _Option0Button.Text.Length > 0)
		{
			// Both buttons get the same row Y, even when the second one has no text.
			_Option0Button.ButtonRectY	= _BackgroundRect.y + _BackgroundRect.height + _ButtonPadding.y;
			_Option1Button.ButtonRectY	= _BackgroundRect.y + _BackgroundRect.height + _ButtonPadding.y;

			if (_Option1Button.Text == null || _Option1Button.Text.Length == 0)
			{
				// A lone button is centered; for example, a 200-wide button in a 640-wide
				// background sits at x + 220.
				_Option0Button.ButtonRectX = _BackgroundRect.x + (_BackgroundRect.width - _Option0Button.ButtonRect.width) * .5f;
			}
			else
			{
				_Option0Button.ButtonRectX = _BackgroundRect.x + _ButtonPadding.x;
				// With two buttons, option 0 is pinned to the left padding and option 1 to the
				// right padding.
				_Option1Button.ButtonRectX = _BackgroundRect.x + _BackgroundRect.width - _ButtonPadding.x - _Option1Button.ButtonRect.width;
			}

			_BackgroundRect.height += _Option0Button.ButtonRect.height + _ButtonPadding.y * 2;
		}
		
		// Bottom padding matches the top padding that started the height.
		_BackgroundRect.height += _HeaderPadding.y;
	}
	
	/// <summary>
	/// The header is set before PromptText because the setter's layout pass reads _HeaderText.
	/// Option 1 is assigned last and without its own layout pass, so its placement is picked up by
	/// the next DoGUI.
	/// </summary>
	public void ShowWithHeader(string inHeader, string inPrompt, string inOption0, string inOption1, HandleOptionDelegate inHandleOption)
	{
		_HeaderText = inHeader;
		this.PromptText = inPrompt;
		this.Option0Text = inOption0;
		_Option1Button.Text = inOption1;
		
		_HandleOption = inHandleOption;
				
		// reset animation parameters
		IsVisible	= true;
		// Offset and stage are reset so the popup starts idle and in place, and clearing _TimeIdle
		// restarts the button delay.
		_Offset		= Vector2.zero;
		_SlidingStage = SlidingStage.Idle;
		_TimeIdle	= 0;
		ShouldHideOnChoice = true;
	}
	
	public void ShowWithHeader(string inHeader, string inPrompt, string inOption0, HandleOptionDelegate inHandleOption)
	{
		ShowWithHeader(inHeader, inPrompt, inOption0, string.Empty, inHandleOption);
	}
	
	public void ShowWithHeader(string inHeader, string inPrompt, string inOption0)
	{
		ShowWithHeader(inHeader, inPrompt, inOption0, string.Empty, null);
	}
	
	public void ShowWithHeader(string inHeader, string inPrompt)
	{
		ShowWithHeader(inHeader, inPrompt, string.Empty, string.Empty, null);
	}
	
	public void Show(PopupParams inParams, HandleOptionDelegate inHandleOption)
	{
		ShowWithHeader(inParams.Header, inParams.Prompt, inParams.Option0, inParams.Option1, inHandleOption);
	}
	
	public void Show(string inPrompt)
	{
		ShowWithHeader(string.Empty, inPrompt, string.Empty, string.Empty, null);
	}
	
	public void Show(string inPrompt, string inOption0, string inOption1, HandleOptionDelegate inHandleOption)
	{
		ShowWithHeader(string.Empty, inPrompt, inOption0, inOption1, inHandleOption);
	}
	
	public void Show(string inPrompt, string inOption0, HandleOptionDelegate inHandleOption)
	{
		ShowWithHeader(string.Empty, inPrompt, inOption0, string.Empty, inHandleOption);
	}
	
	public void Show(HandleOptionDelegate inHandleOption)
	{
		ShowWithHeader(string.Empty, string.Empty, string.Empty, string.Empty, inHandleOption);
	}
	
	public void SlideIn()
	{
		SlideIn(0)	;
	}
	
	/// <summary>
	/// A duration of 0 keeps the current _SlideDuration; any other value replaces it for later
	/// slides as well.
	/// </summary>
	public void SlideIn(float inDuration)
	{
		if (inDuration != 0)
		{
			_SlideDuration = inDuration;
		}
		
		_StageStartTime = Time.timeSinceLevelLoad;
		_SlidingStage	= SlidingStage.SlidingIn;	

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);
	}
	
	public void SlideOut()
	{
		SlideOut(0);
	}
	
	public void SlideOut(float inDuration)
	{
		if (inDuration != 0)
		{
			_SlideDuration = inDuration;
		}
		
		_StageStartTime = Time.timeSinceLevelLoad;
		_SlidingStage	= SlidingStage.SlidingOut;
        
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
	}
	
	/// <summary>
	/// t runs from 0 to 1 over _SlideDuration, and the shared bounce curve maps it to d. For
	/// example, 0.125 s into a 0.25 s slide gives t = 0.5, and sliding in sets the offset x to (1 -
	/// curve(0.5)) * 640.
	/// </summary>
	private void UpdateSlide()
	{
		// update offset based on sliding stage
		float t	= Mathf.Clamp01((Time.timeSinceLevelLoad - _StageStartTime) / _SlideDuration);
		float d	= SharedUI.Instance.SlideBounceCurve.Evaluate(t);
		
		switch (_SlidingStage)
		{
			case SlidingStage.SlidingIn:
				_Offset.x = (1f - d) * 640;
				if (t >= 1)
				{
					// Going idle restarts the idle timer, which begins the button delay.
					_SlidingStage	= SlidingStage.Idle;
					_TimeIdle		= 0;

					// reset offset x to 0 so that all points after this
					// can use _BackgroundRect.x as starting values
					_Offset.x		= 0;

					// pause after sliding in if needed
					if (ShouldPause)
					{
						GameClock.Instance.IsPaused = true;
					}
				}
				break;
			case SlidingStage.SlidingOut:
				// Sliding out moves left by up to 640 and then hides the popup.
				_Offset.x = -d * 640;
				if (t >= 1)
				{
					IsVisible		= false;
					_SlidingStage	= SlidingStage.Idle;
					_TimeIdle		= 0;
				}
				break;
		}	
	}
	
	private bool IsButtonPressable
	{
		get
		{
			// Buttons accept input only after the slide has finished and the idle delay has
			// passed.
			return _SlidingStage == SlidingStage.Idle && _TimeIdle > _DelayBeforeButtonPressable;
		}
	}
	
	/// <summary>
	/// IMGUI calls this several times per frame, once for each event.
	/// </summary>
	public void DoGUI()
	{
		if (IsVisible)
		{
			// The layout is rebuilt on every call, so changes to texts or styles show up without a
			// new Show.
			UpdateDimensions();
			UpdateSlide();

			// count up idle time
			if (Event.current.type == EventType.Repaint)
			{
				// Idle time is added only on Repaint so that it is counted once per frame instead
				// of once per event.
				_TimeIdle += GameClock.Instance.PausedDeltaTime;
			}
			
			// draw background tinter
			if (_ShouldTint)
			{
				SharedUI.Instance.DrawFullScreenTint();
			}
			
			// draw background
			SharedUI.Instance.DrawVellum(UIUtils.GetOffsetRect(_BackgroundRect, _Offset));
			
			// draw header
			UIUtils.LabelWithDropShadow(UIUtils.GetOffsetRect(_HeaderRect, _Offset), _HeaderText, _HeaderStyle, _HeaderShadowOffset);
			
			// draw prompt background
			GUI.Label(UIUtils.GetOffsetRect(_PromptBackgroundRect, _Offset), string.Empty, _PromptBackgroundStyle);
			
			// draw prompt
			UIUtils.LabelWithDropShadow(UIUtils.GetOffsetRect(_PromptRect, _Offset), _PromptContent.text, _PromptShadow, _PromptStyle, _PromptShadowOffset);
			
			// Buttons and the arrow are hidden for the whole slide.
			if (_SlidingStage == SlidingStage.Idle)
			{
				// draw buttons
				if (_Option0Button.Text != string.Empty)
				{
					_Option0Button.IsDisabled = !IsButtonPressable;
					// Escape picks option 0 on its KeyDown event. The button's disabled flag is
					// not checked on this path.
					if (_Option0Button.DoGUI(_Offset) || (Input.GetKeyDown(KeyCode.Escape) && Event.current.type == EventType.KeyDown))
					{
						ChooseOption(0);
					}
				}
				if (_Option1Button.Text != string.Empty)
				{
					_Option1Button.IsDisabled = !IsButtonPressable;
					if (_Option1Button.DoGUI(_Offset))
					{
						ChooseOption(1);
					}
				}

				// draw arrow over option 0
				if (ShouldDrawArrow && HasOption0)
				{
					// The arrow is placed relative to the button's top-left corner: a 200x200
					// arrow sits 50 to the left and 100 above it.
					_BouncingArrowRect.x	= _Option0Button.ButtonRect.x - _BouncingArrowRect.width * .25f;
					_BouncingArrowRect.y	= _Option0Button.ButtonRect.y - _BouncingArrowRect.height * .5f;
					_BouncingArrowDance.DrawTextureNoScaleRealTime(_BouncingArrowRect, _BouncingArrowTexture);
				}
			}
		}
	}
	
	/// <summary>
	/// The popup is hidden before the callback runs, so a callback that shows this dialog again
	/// leaves it visible.
	/// </summary>
	private void ChooseOption(int inOptionIndex)
	{
		// set false immediately to prevent another popup from appearing within this one
		if (ShouldHideOnChoice)
		{
			IsVisible = false;
		}
		
		if (_HandleOption != null)
		{
			_HandleOption(inOptionIndex);
		}
	}
}
