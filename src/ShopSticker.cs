/*
 * Drives a shop item's sticker. UpdateFromStatus shows it with new or affordable colours and
 * localized text, or hides it for any other status. Text reads and writes the label directly.
 */
using UnityEngine;

public class ShopSticker : MonoBehaviour
{
	[SerializeField]
	private UILabel		_Label;
	[SerializeField]
	private Color		_NewTextColor		= new Color( 0.8f, 0.12f, 0.12f, 1.0f );
	[SerializeField]
	private Color		_NewBGColor			= Color.white;
	[SerializeField]
	private Color		_AvailableTextColor	= Color.white;
	[SerializeField]
	private Color		_AvailableBGColor	= new Color( 0.0f, 0.6f, 0.2f, 1.0f );

	public void Start()
	{
		// The Asian-language label adjustment is applied once, when the component starts.
		if( LocalizationManager.Instance.IsAsian == true )
		{
			SharedUI.Instance.AdjustUILabelForAsian( _Label, 0.7f );
		}
	}
	
	public string Text
	{
		get
		{
			return _Label.text;
		}
		
		set
		{
			_Label.text = value;
		}
	}
	
	public void UpdateFromStatus( ShopStickerType inStickerType )
	{
		switch( inStickerType )
		{
		case ShopStickerType.New:
			gameObject.SetActive( true );
			_Label.color = _NewTextColor;
			// Needs a UISprite on the same GameObject for the background colour.
			GetComponent<UISprite>().color = _NewBGColor;
			_Label.text = LM.Localize ("new!");
			break;
		case ShopStickerType.Affordable:
			gameObject.SetActive( true );
			_Label.color = _AvailableTextColor;
			GetComponent<UISprite>().color = _AvailableBGColor;
			_Label.text = LM.Localize ("affordable");
			break;
		default:
			gameObject.SetActive( false );
			break;
		}
	}
}
