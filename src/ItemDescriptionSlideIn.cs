/*
 * Slides an item-description panel sideways by setting the widget's left and right anchor offsets
 * to one shared value each frame. That value comes from time and either the in curve or the out
 * curve, and the same value drives the label alphas. HandleItemInfoButtonPressed toggles the panel
 * only when no tween is running, swapping the info and close nubs. DelayedDescriptionText reaches
 * the flavour label only when the slider hides.
 */
using UnityEngine;

public class ItemDescriptionSlideIn : MonoBehaviour 
{

	[SerializeField] float _TweenDuration = 1f;
	[SerializeField] UISprite _DescriptionAreaBgRect;
	[SerializeField] UISprite _FlavorFrame;
	[SerializeField] UILabel _FlavorLabel;
	[SerializeField] UILabel _ItemNameLabel;
	[SerializeField] UILabel _ItemStatsLabel;
	[SerializeField] UILabel _ActionLabel;
	[SerializeField] GameObject _InfoNub;
	[SerializeField] GameObject _CloseNub;

	[SerializeField] AnimationCurve _InCurve;
	[SerializeField] AnimationCurve _OutCurve;

	/// <summary>
	/// Queued text applied in HideSlider; an empty string means nothing is pending.
	/// </summary>
	public string DelayedDescriptionText = string.Empty;
	public bool IsOpen = false;

	float _ClosedXPos;
		
	TweenState _TweenState;
	
	float _StartTweenTime;

	UIWidget _Widget;
	
	public void Start()
	{
		_Widget = GetComponent<UIWidget>();

		// The curve value is multiplied by the background width. A width of 300 and a curve value
		// of 0.5 give 150.
		_ClosedXPos = _DescriptionAreaBgRect.width;
		ModuleXPosition = _ClosedXPos;
		HideSlider();
		
		_InfoNub.SetActive( true );
		_CloseNub.SetActive( false );
	}
	
	public void SlideIn()
	{		
		IsOpen = true;
		ShowSlider();
		
		_InfoNub.SetActive( false );
		_CloseNub.SetActive( true );
		
		_TweenState = TweenState.TweeningIn;
		_StartTweenTime = Time.time;
	}
	
	public void SlideOut()
	{
		IsOpen = false;
		
		_TweenState = TweenState.TweeningOut;
		_StartTweenTime = Time.time;
	}
	
	void Update()
	{
		if( _TweenState != TweenState.None )
		{
			float animationEvalPoint;

			if (_TweenState == TweenState.TweeningIn)
			{
				animationEvalPoint = _InCurve.Evaluate((Time.time - _StartTweenTime) / _TweenDuration);
			}
			else
			{
				animationEvalPoint = _OutCurve.Evaluate((Time.time - _StartTweenTime) / _TweenDuration);
			}

			// The same curve value also sets the three label alphas below.
			ModuleXPosition = (int)(_ClosedXPos * animationEvalPoint);
			
			_ItemNameLabel.alpha = animationEvalPoint;
			_ItemStatsLabel.alpha = animationEvalPoint;
			_ActionLabel.alpha = animationEvalPoint;
			
			if( Time.time >= _StartTweenTime + _TweenDuration )
			{
				TweenComplete();
				
			}
		}
	}
	
	void TweenComplete()
	{
		// Only a finished slide-out restores the info nub and hides the flavour frame.
		if( _TweenState == TweenState.TweeningOut )
		{
			_InfoNub.SetActive( true );
			_CloseNub.SetActive( false );
			HideSlider();
		}
		
		_TweenState = TweenState.None;
	}
	
	void ShowSlider()
	{
		_FlavorFrame.gameObject.SetActive( true );
	}
	
	void HideSlider()
	{
		if( DelayedDescriptionText != string.Empty )
		{
			_FlavorLabel.text = DelayedDescriptionText;
			DelayedDescriptionText = string.Empty;
		}
		_FlavorFrame.gameObject.SetActive( false );
	}
	
	public void HandleItemInfoButtonPressed()
	{
		// Presses during a tween are ignored, so a slide cannot be reversed halfway.
		if( _TweenState == TweenState.None )
		{
			if( IsOpen )
			{
				SlideOut();
			}
			else
			{
				SlideIn();
			}
		}
	}
	
	float ModuleXPosition
	{
		set
		{
			int val = (int)Mathf.Round(value);
			// Both anchors get the same offset, so the widget shifts without resizing.
			_Widget.leftAnchor.absolute = val;
			_Widget.rightAnchor.absolute = val;
		}
	}
	
	enum TweenState
	{
		None,
		TweeningIn,
		TweeningOut
	}
}
