/*
 * A serializable IMGUI purchase popup. Show stores the header, prompt, cost, callback and up to
 * two item textures, then starts a slide-in. DoGUI must run on every GUI pass: it advances the
 * slide and draws the background, texts, textures, buy button and cancel button. SlideIn, SlideOut
 * and UpdateSlide share _SlidingStage, _StageStartTime and _Offset. The callback gets true on buy
 * and false on cancel, and the popup stops drawing only once a slide-out finishes.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System;

[System.Serializable]
public class InstantPurchase
{
	string _PromptText;
	/// <summary>
	/// Derived from _PromptText in the PromptText setter, so assign the prompt through that
	/// property to keep the two in step.
	/// </summary>
	string _PromptShadow;

	[SerializeField] Rect _BackgroundRect = new Rect( 0, 0, 640, 100 );
	[SerializeField] GUIStyle _PromptBackgroundStyle;
	[SerializeField] Rect _PromptBackgroundRect = new Rect( 0, 0, 400, 200 );
	[SerializeField] GUIStyle _HeaderStyle;
	[SerializeField] PrettyButton _PurchaseButton;
	Rect _HeaderRect = new Rect( 0, 0, 640, 100 );
	[SerializeField] Vector2 _HeaderShadowOffset = new Vector2( -2, -2 );
	[SerializeField] string _HeaderText;
	[SerializeField] GUIStyle _PromptStyle;
	Rect _PromptRect = new Rect( 0, 0, 200, 200 );
	[SerializeField] Vector2 _PromptShadowOffset = new Vector2( -2, -2 );
	[SerializeField] Vector2 _CancelButtonOffset = new Vector2( 0, 0 );
	/// <summary>
	/// Horizontal slide displacement that DoGUI adds to the caller's offset; UpdateSlide rewrites
	/// its x on every call.
	/// </summary>
	[SerializeField] public Vector2 _Offset;

	[SerializeField] Texture2D _ItemTexture;
	[SerializeField] Rect _ItemTextureRect = new Rect( 0, 0, 120, 120 );
	[SerializeField] Texture2D _Item2Texture;
	[SerializeField] Rect _Item2TextureRect = new Rect( 0, 0, 120, 120 );
	
	SlidingStage _SlidingStage;
	/// <summary>
	/// A non-zero duration passed to SlideIn or SlideOut overwrites this field, and the new value
	/// is kept for later slides.
	/// </summary>
	[SerializeField] float _SlideDuration = 0.25f; //sec
	float _StageStartTime;

	public class Params
    {
		public string Header;
		public string Prompt;
		public string Option;
    }

	bool _IsVisible;
	/// <summary>
	/// DoGUI calls this directly from both buttons, so Show must supply a callback before the popup
	/// is drawn.
	/// </summary>
	HandlePurchaseDelegate _HandlePurchase;
	public delegate void HandlePurchaseDelegate( bool inDidBuy );

	/// <summary>
	/// Write-only; it forwards to the purchase button's label, so _PurchaseButton must already be
	/// assigned.
	/// </summary>
	public string Cost
    {
		set
		{
			_PurchaseButton.Text = value;
		}
    }
		
	public string PromptText
	{
		get
		{
			return _PromptText;
		}
		set
		{
			_PromptText = value;
			_PromptShadow = UIUtils.GetWithoutColorTags( _PromptText );
		}
	}

	public bool IsVisible
	{
		get
		{
			return _IsVisible;
		}
	}

	public void Show( string inHeader, string inPrompt, string inCost, HandlePurchaseDelegate inHandlePurchase )
    {
		Show( inHeader, inPrompt, inCost, inHandlePurchase, null );
    }

	public void Show( string inHeader, string inPrompt, string inCost, HandlePurchaseDelegate inHandlePurchase, Texture2D inItemTexture )
    {
		// With a single texture, the same texture is drawn in both item slots.
		Show( inHeader, inPrompt, inCost, inHandlePurchase, inItemTexture, inItemTexture );
	}

	public void Show( string inHeader, string inPrompt, string inCost, HandlePurchaseDelegate inHandlePurchase, Texture2D inItemTexture, Texture2D inItem2Texture )
	{
		_HeaderText = inHeader;
		// Goes through the property so the shadow text is recomputed.
		PromptText = inPrompt;
		Cost = inCost;
		_HandlePurchase = inHandlePurchase;
		Debug.Log( "Setting visible to true..." );
		_IsVisible = true;

		_Offset = new Vector2( 0, 0 );
		
		_ItemTexture = inItemTexture;
		_Item2Texture = inItem2Texture;
		
		_Offset = new Vector2( 0, 0 );
		
		SlideIn();
	}

	public void SlideIn()
    {
		SlideIn( 0 );
    }

	/// <summary>
	/// Passing zero keeps the current _SlideDuration. Setting _IsVisible here makes DoGUI draw the
	/// popup during the slide-in.
	/// </summary>
	public void SlideIn( float inDuration )
    {
		if( inDuration != 0 )
        {
			_SlideDuration = inDuration;
        }
		_IsVisible = true;
		_StageStartTime = Time.timeSinceLevelLoad;
		_SlidingStage= SlidingStage.SlidingIn;
		UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.PopUpSlideInClip );
    }

	public void SlideOut()
    {
		SlideOut( 0 );
    }

	/// <summary>
	/// _IsVisible stays true so the popup keeps drawing while it leaves; UpdateSlide clears it when
	/// the slide ends.
	/// </summary>
	public void SlideOut( float inDuration )
    {
		if( inDuration != 0 )
		{
			_SlideDuration = inDuration;
		}
		_StageStartTime = Time.timeSinceLevelLoad;
		_SlidingStage= SlidingStage.SlidingOut;
		UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.PopUpSlideOutClip );
    }

	void UpdateSlide()
    {
		// Normalised progress clamped to 0..1. For example, 0.1 s after the start with a 0.25 s
		// duration gives 0.4.
		float elapsed = Mathf.Clamp01( ( Time.timeSinceLevelLoad - _StageStartTime ) / _SlideDuration );
		float value = SharedUI.Instance.SlideBounceCurve.Evaluate( elapsed );
		switch( _SlidingStage )
        {
			case SlidingStage.SlidingIn:
				// Moves from 640 to 0 as the curve goes from 0 to 1; a curve value of 0.25 gives x
				// = 480.
				_Offset.x = ( 1 - value ) * 640;

				if( elapsed >= 1 )
                { 
					Debug.Log("Setting sliding stage to idle...");
					_SlidingStage = SlidingStage.Idle;
					// Snaps exactly to 0 so the last curve sample cannot leave a small residual
					// offset.
					_Offset.x = 0;
				}
			break;
			case SlidingStage.SlidingOut:
				// Moves leftward from 0 to -640 as the curve value rises.
				_Offset.x = -value * 640;
				
				if( elapsed >= 1 )
                { 
					Debug.Log("Setting sliding stage to idle...");
					_IsVisible = false;
					_SlidingStage = SlidingStage.Idle;
				}
			break;
		}
    }

	void DoCancelButtonGUI( Vector2 inOrigin )
    {
		//Cancel Button
		if( SharedUI.Instance.DoCancelButton( _CancelButtonOffset + inOrigin ) || ( Input.GetKeyDown( KeyCode.Escape ) && Event.current.type == EventType.KeyDown ) )
		{
			GameClock.Instance.IsPaused = false;

			SlideOut();
			// Unlike the buy path, the slide-out starts before the callback runs.
			_HandlePurchase( false );
		}
	}

	public void DoGUI( Vector2 inOffset )
	{
		if( IsVisible )
		{
			UpdateSlide();
			inOffset += _Offset;
			// Top-left of the shifted background, used as the origin for the cancel button's
			// offset.
			Vector2 origin = new Vector2( _BackgroundRect.x, _BackgroundRect.y ) + inOffset;

			SharedUI.Instance.DrawVellum( UIUtils.GetOffsetRect( _BackgroundRect, inOffset ) ); //Background
			GUI.Label( UIUtils.GetOffsetRect( _PromptBackgroundRect, inOffset ), string.Empty, _PromptBackgroundStyle ); //Promp background
			UIUtils.LabelWithDropShadow( UIUtils.GetOffsetRect( _HeaderRect, inOffset ), _HeaderText, _HeaderStyle, _HeaderShadowOffset ); //Header

			UIUtils.LabelWithDropShadow( UIUtils.GetOffsetRect( _PromptRect, inOffset ), _PromptText, _PromptShadow, _PromptStyle, _PromptShadowOffset ); //Prompt

			if( _ItemTexture != null )
				GUI.Label( UIUtils.GetOffsetRect( _ItemTextureRect, inOffset ), _ItemTexture );

			if( _Item2Texture != null )
				GUI.Label( UIUtils.GetOffsetRect( _Item2TextureRect, inOffset ), _Item2Texture );

			//Buy button
			if( _PurchaseButton.DoGUI( inOffset ) )
			{
				_HandlePurchase( true );
				SlideOut();
			}

			DoCancelButtonGUI( origin );
		}
	}

}
