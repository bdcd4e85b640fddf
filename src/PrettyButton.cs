/*
 * Draws a styled button as one immediate-mode control: a background, drop-shadowed text, optional
 * content and up to two icons. Every inner rect is offset from the button's current top-left
 * corner. DoGUI returns true only on the event in which the button was clicked, and then plays a
 * click sound. When disabled, it draws the same background as a label, so it looks the same but
 * can never report a click.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PrettyButton
{
	[SerializeField] private GUIStyle _ButtonStyle;
	[SerializeField] private string _Text;
	/// <summary>
	/// When true, _Text is localized again on every draw, so it holds the key rather than display
	/// text.
	/// </summary>
	public bool ShouldLocalize			= true;
	[SerializeField] private GUIStyle _TextStyle;
	[SerializeField] private Rect _ButtonRect 			= new Rect(0, 0, 200, 200);
	/// <summary>
	/// Text, content and icon rects are offsets from the button's top-left corner, not screen
	/// positions.
	/// </summary>
	[SerializeField] private Rect _TextRect 			= new Rect(0, 0, 200, 200);
	[SerializeField] private Vector2 _TextShadowOffset 	= new Vector2(4, 4);

	// content 
	[SerializeField] private GUIContent _Content;
	[SerializeField] private GUIStyle _ContentStyle;
	[SerializeField] private Rect _ContentRect 			= new Rect(0, 0, 200, 200);
	[SerializeField] private Vector2 _ContentShadowOffset 	= new Vector2(4, 4);

	// icon 1 members
	[SerializeField] private Texture2D _IconTexture;
	[SerializeField] private Rect _IconRect				= new Rect(0, 0, 200, 200);
	
	// icon 2
	[SerializeField] private Texture2D _Icon2Texture;
	[SerializeField] private Rect _Icon2Rect				= new Rect(0, 0, 200, 200);
	
	[SerializeField] private AudioClip _ClickClip;
	
	public Rect ButtonRect
	{
		get
		{
			return _ButtonRect;
		}
		set
		{
			_ButtonRect = value;
		}
	}
	
	/// <summary>
	/// This setter and ButtonRectX move one coordinate only, which lets a layout place rows and
	/// columns separately.
	/// </summary>
	public float ButtonRectY
	{
		set
		{
			_ButtonRect.y = value;
		}
	}
	
	public float ButtonRectX
	{
		set
		{
			_ButtonRect.x = value;
		}
	}
	
	public string Text
	{
		get
		{
			return _Text;
		}
		set
		{
			_Text = value;
			
			// Setting the text always switches the content back to image-left, which undoes
			// HideContentIcon, so HideContentIcon must be called after setting Text.
			ShowContentIcon();
		}
	}

	public string ContentText
	{
		get
		{
			return _Content.text;
		}
		set
		{
			_Content.text = value;
		}		
	}

	public Texture ContentImage
	{
		get
		{
			return _Content.image;
		}
		set
		{
			_Content.image = value;
		}		
	}
	
	public Texture2D IconTexture
	{
		set
		{
			_IconTexture = value;
		}
	}
	
	public bool IsDisabled
	{
		get;
		set;
	}
	
	public void AdjustForAsian(float inTextRectYOffset)
	{
		SharedUI.Instance.AdjustGUIStyleForAsian(_TextStyle);
		// The shift adds to the current position, so repeated calls keep moving the text down.
		_TextRect.y	+= inTextRectYOffset;
		SharedUI.Instance.AdjustGUIStyleForAsian(_ContentStyle);
	}

	public void AdjustIconRectForAsian(float inXShift, float inYShift, float inX2Shift, float inY2Shift)
	{
		// The shifts are relative as well and add up over repeated calls.
		_IconRect	= new Rect(	_IconRect.x + inXShift, 
								_IconRect.y + inYShift, 
								_IconRect.width, 
								_IconRect.height);

		_Icon2Rect	= new Rect(	_Icon2Rect.x + inX2Shift, 
								_Icon2Rect.y + inY2Shift, 
								_Icon2Rect.width, 
								_Icon2Rect.height);
	}

	public float Height
	{
		get
		{
			return _ButtonRect.height;
		}
	}	
	
	public bool DoGUI()
	{
		return DoGUI(Vector2.zero);
	}

	public void HideContentIcon()
	{
		_ContentStyle.imagePosition	= ImagePosition.TextOnly;
	}
	
	public void ShowContentIcon()
	{
		_ContentStyle.imagePosition	= ImagePosition.ImageLeft;
	}
			
	public bool DoGUI(Vector2 inOffset)
	{
		Rect offsetButtonRect			= UIUtils.GetOffsetRect(_ButtonRect, inOffset);
		bool isPressed;
		
		// disable the buttons
		if (IsDisabled)
		{
			isPressed	= false;

			// draw without a button
			GUI.Label(offsetButtonRect, string.Empty, _ButtonStyle);
		}
		else
		{					
			isPressed						= GUI.Button(offsetButtonRect, string.Empty, _ButtonStyle);
		}
		
		// The offset button's corner becomes the origin for all inner rects.
		Vector2 offset			= new Vector2(offsetButtonRect.x, offsetButtonRect.y);
		string text				= ShouldLocalize ? LM.Localize(_Text) : _Text;
		string withoutColorCode 	= UIUtils.GetWithoutColorTags(text);

		// main text
		UIUtils.LabelWithDropShadow(UIUtils.GetOffsetRect(_TextRect, offset), 
										text,
										withoutColorCode,
										_TextStyle, _TextShadowOffset);
		
		// draw content, if any
		if (!string.IsNullOrEmpty(ContentText))
		{
			UIUtils.LabelWithDropShadow(UIUtils.GetOffsetRect(_ContentRect, offset), 
										_Content, _ContentStyle, 
										_ContentShadowOffset, true);			
		}

		// draw icon 1, if any
		if (_IconTexture != null)
		{
			GUI.DrawTexture(UIUtils.GetOffsetRect(_IconRect, offset), _IconTexture);
		}

		// draw icon 2, if any
		if (_Icon2Texture != null)
		{
			GUI.DrawTexture(UIUtils.GetOffsetRect(_Icon2Rect, offset), _Icon2Texture);
		}

		if (isPressed)
		{
            // Falls back to the shared press sound when the button has no clip of its own.
            UIAudioManager.Instance.PlayUIAudio((_ClickClip != null) ? _ClickClip : SharedUI.Instance.ButtonPressClip);
		}
		
		return isPressed;
	}
}
