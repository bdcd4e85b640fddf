/*
 * An NGUI currency-inventory panel that opens and closes sideways. Awake hides the panel and
 * defers setup by 0.03 s. That setup builds the item grid, computes open and closed positions, and
 * tweens the background into view before revealing the panel. Two paths move the panel. Open and
 * Close tween the background, driven by HandleArrowBarPress. The touch handlers instead drag the
 * whole transform, and Update finishes that move at a fixed speed. _IsOpen is shared by both
 * paths. During the Axe or Helmet shop tutorial, the input handlers play a wrong-button sound
 * instead of acting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InventoryDropdown : MonoBehaviour 
{
	/// <summary>
	/// Raised on an allowed arrow-bar press, and again when a drag-driven opening reaches its end.
	/// </summary>
	public Action OnPressed;
	
	
	bool _IsTouched;
	bool _IsOpening;
	bool _IsClosing;
	float _MouseStartTouchX;
	float _MouseLastTouchX;
	/// <summary>
	/// Pointer speed at release; positive values mean rightward movement, toward the closed side.
	/// </summary>
	float _MouseSpeedPerSecond;

	UIPanel _Panel;
	
	Vector2 _DragStart = Vector2.zero;
	/// <summary>
	/// Background local positions set in GetPositionsAfterAnchorsSet and used as Open and Close
	/// tween targets.
	/// </summary>
	Vector3 _OpenPosition = Vector3.zero;
	Vector3 _ClosedPosition = Vector3.zero;
	
	bool _IsOpen;
	
	TweenPosition _Tween;
	
	/// <summary>
	/// Panel x-limits for dragging. Setup rescales the open value, and the closed value is used as
	/// serialized.
	/// </summary>
	[SerializeField] float _OpenPositionForPanel;
	[SerializeField] float _ClosePositionForPanel;
	
	[SerializeField] UISprite _Background;
	[SerializeField] UISprite _LeftArrow;
	[SerializeField] UISprite _RightArrow;
	[SerializeField] GameObject _InventoryItemPrefab;
	[SerializeField] Transform _ArrowBarPrefab;
	[SerializeField] AudioClip _OpenClip;
	[SerializeField] AudioClip _CloseClip;
	[SerializeField] ShopMenuNGUI _ShopMenu;

	[SerializeField] UILabel _TotalLabel;

	List<InventoryItem> _Items = new List<InventoryItem>();
	
	void Update()
	{
		
		if( _IsTouched )
		{
			UpdatePositionWhileTouched();
		}
		
		if( _IsOpening )
		{
			// Moves at 6000 units per second, independent of frame rate, so at 60 fps one step is
			// 100 units. The position is clamped once it passes the target.
			transform.localPosition -= new Vector3(Time.deltaTime * 6000f, 0, 0);
			if (transform.localPosition.x <= _OpenPositionForPanel)
			{
				transform.localPosition = new Vector3(_OpenPositionForPanel, transform.localPosition.y, 0);
				_IsOpening = false;
				_IsOpen = true;
				// _IsOpen is updated first, so the arrows reflect the new state.
				ToggleArrowSprites();

				if (OnPressed != null)
				{
					OnPressed();
				}
			}
		}
		
		if( _IsClosing )
		{
			transform.localPosition += new Vector3( Time.deltaTime * 6000f, 0, 0 );
			if( transform.localPosition.x >= _ClosePositionForPanel )
			{
				transform.localPosition = new Vector3( _ClosePositionForPanel, transform.localPosition.y, 0 );
				_IsClosing = false;
				_IsOpen = false;
				ToggleArrowSprites();
			}
		}
	}
	
	void Awake()
	{
		_Panel = GetComponent<UIPanel>();
		_Panel.alpha = 0f;

		// Reading the background's size and position is deferred by 0.03 s instead of happening in
		// Awake.
		Invoke("GetPositionsAfterAnchorsSet", 0.03f);
	}

	void GetPositionsAfterAnchorsSet()
	{
		PopulateInventory();
		SetArrowBarPosition();
		_OpenPosition = _Background.transform.localPosition;
		// The closed spot lies one background width plus 5 to the right; a width of 400 gives
		// +405.
		_ClosedPosition = _OpenPosition + new Vector3(_Background.width + 5, 0 , 0);
		_OpenPositionForPanel *= (float)Screen.width / (float)Screen.height;
		// Example: with a serialized open value of 100 on a 1920x1080 screen, the ratio gives
		// about 177.8. With a closed value of 600 and a width of 400, adding 600 - 400 gives about
		// 377.8.
		_OpenPositionForPanel += _ClosePositionForPanel - _Background.width;

		// Overshoots the closed spot by 30 units. When the tween finishes, ShowArrowBar reveals
		// the panel and settles back in 0.2 s.
		_Tween = TweenPosition.Begin( _Background.gameObject, 0.7f, _ClosedPosition + new Vector3(30, 0, 0) );
		EventDelegate.Add(_Tween.onFinished, ShowArrowBar);
	}

	void ShowArrowBar()
	{
		_Panel.alpha = 1f;
		_Tween = TweenPosition.Begin( _Background.gameObject, 0.2f, _ClosedPosition );
	}

	public void Open()
	{	
		_Tween = TweenPosition.Begin( _Background.gameObject, 0.3f, _OpenPosition );
		_Tween.method = UITweener.Method.EaseInOut;
		// Clearing onFinished drops earlier callbacks such as ShowArrowBar. The arrow update waits
		// until the tween ends, by which time HandleArrowBarPress has already flipped _IsOpen.
		_Tween.onFinished.Clear();
		EventDelegate.Add(_Tween.onFinished, ToggleArrowSprites);
	}

	public void Close()
	{
		ToggleArrowSprites();
		_Tween = TweenPosition.Begin( _Background.gameObject, 0.3f, _ClosedPosition );
		_Tween.method = UITweener.Method.EaseInOut;
	}

	public void ToggleArrowSprites()
	{
		// Both arrows always show the same sprite, chosen from _IsOpen at the moment of the call.
		_LeftArrow.spriteName = _IsOpen ? "UpArrow" : "DownArrow";
		_RightArrow.spriteName = _IsOpen ? "UpArrow" : "DownArrow";
	}

	void HideMenu()
	{
		gameObject.SetActive(false);
	}

	public void HandleArrowBarPress()
	{	
		if(_ShopMenu.ShopTutorialType == ShopTutorialType.Axe || _ShopMenu.ShopTutorialType == ShopTutorialType.Helmet)
		{
			UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
		}
		else
		{
			if (OnPressed != null)
			{
				OnPressed();
			}

			if( _IsOpen )
			{
				UIAudioManager.Instance.PlayUIAudio( _CloseClip );
				Close();
			}
			else
			{
				UIAudioManager.Instance.PlayUIAudio( _OpenClip );
				Open();
			}
			// Flipped after Open or Close has been called, not when their tweens finish.
			_IsOpen = !_IsOpen;
		}
	}

	void PopulateInventory()
	{
		_Items = new List<InventoryItem>();
		// Each index from 3 up is cast straight to CurrencyType, so enum values are expected to
		// run consecutively from 0; the first three are skipped.
		System.Array currencies = System.Enum.GetValues( typeof( CurrencyType ) );
		int positionInList = 0;
		int lastWidthCurrencyItemOffset = 0;
		for( int i = 3; i < currencies.Length; i++ )
		{
			GameObject itemObj = Instantiate(_InventoryItemPrefab) as GameObject;
			itemObj.transform.parent = _Background.transform;
			itemObj.transform.localScale = Vector3.one;

			itemObj.name = "InventoryItem" + i;
			InventoryItem item = itemObj.GetComponent<InventoryItem>();
			CurrencyType type = (CurrencyType)i;
			UISprite sprite = item.Init( type );
			int itemHeight = sprite.height;
			
			sprite.SetAnchor(_Background.gameObject);
			
			// Items fill two per row, left then right. When the count is odd, the last item is
			// centred. Example: with 5 items, position 4 is centred, spanning half of item 3's
			// width on each side of the middle.
			if(positionInList % 2 != 0) //Odd: right item, anchored from middle to right
			{
				sprite.leftAnchor.relative = 0.5f;
				sprite.rightAnchor.relative = 1f;
				sprite.leftAnchor.absolute = 10;
				sprite.rightAnchor.absolute = -25;
			}
			else if (positionInList == (currencies.Length - 3) - 1 ) //Currently the last object: centered and anchored evenly from middle
			{
				sprite.leftAnchor.relative = 0.5f;
				sprite.rightAnchor.relative = 0.5f;
				sprite.leftAnchor.absolute = -lastWidthCurrencyItemOffset/2;
				sprite.rightAnchor.absolute = lastWidthCurrencyItemOffset/2;
			}
			else //Even: left item, anchored from middle to left
			{
				sprite.leftAnchor.relative = 0;
				sprite.rightAnchor.relative = 0.5f;
				sprite.leftAnchor.absolute = 25;
				sprite.rightAnchor.absolute = -10;
			}
			// Rows sit 90 units apart: positions 0 and 1 get 0, positions 2 and 3 get -90.
			int heightOffset = (int)(-90 * Mathf.Floor( positionInList/2.0f ));
			sprite.topAnchor.relative = 1;
			sprite.bottomAnchor.relative = 1;
			sprite.topAnchor.absolute = heightOffset - 25;
			sprite.bottomAnchor.absolute = heightOffset - 25 - itemHeight;
			sprite.UpdateAnchors();
			
			// Kept so the centred last item can copy the width of the item before it.
			lastWidthCurrencyItemOffset = sprite.width;
			
			positionInList++;	

			InventoryItem printItem = itemObj.GetComponent<InventoryItem>();
			_Items.Add(printItem);
		}

		_TotalLabel.text = LM.Localize( "Total:" ) + " " + PersistentPlayerData.Instance.PlayerBank.RelicCount + " / " + PersistentPlayerData.Instance.PlayerBank.MaxRelicCount;
	}

	void SetArrowBarPosition()
	{
		// Integer halves of the background size. A 400x300 background puts the bar at (-190,
		// -150).
		_ArrowBarPrefab.transform.localPosition = new Vector3( -_Background.width/2 + 10, -_Background.height/2, 0);
	}

	public void HandleArrowBarTouched()
	{	
		if(_ShopMenu.ShopTutorialType == ShopTutorialType.Axe || _ShopMenu.ShopTutorialType == ShopTutorialType.Helmet)
		{
			UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.TutorialWrongButtonClip );
		}
		else
		{
			_IsTouched = true;
			_MouseStartTouchX = Input.mousePosition.x;
			// Drags are measured from this panel position and the starting pointer x.
			_DragStart = (Vector2)transform.localPosition;
		}
	}
	
	public void HandleArrowBarReleased()
	{
		if( _ShopMenu.ShopTutorialType == ShopTutorialType.Axe || _ShopMenu.ShopTutorialType == ShopTutorialType.Helmet)
		{
			UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
		}
		else
		{
			// Uses only the last frame's pointer movement. Moving 2 px in 0.016 s gives 125 per
			// second.
			_MouseSpeedPerSecond = ( Input.mousePosition.x - _MouseLastTouchX ) / Time.deltaTime;
		
			// Movement within 0.1 unit counts as a tap and toggles the panel.
			if( Mathf.Abs( transform.localPosition.x - _DragStart.x ) <= 0.1f )
			{
				if( _IsOpen )
				{
					UIAudioManager.Instance.PlayUIAudio( _CloseClip );
					_IsClosing = true;
				}
				else
				{
					UIAudioManager.Instance.PlayUIAudio( _OpenClip );
					_IsOpening = true;
				}
			}
			else if( _MouseSpeedPerSecond > 50f || ( _MouseSpeedPerSecond >= -50 
				&& transform.localPosition.x - _OpenPositionForPanel >= _ClosePositionForPanel - transform.localPosition.x ) ) //arbitrary comparison
			{
				UIAudioManager.Instance.PlayUIAudio( _CloseClip );
				_IsClosing = true;
			}
			else
			{
				UIAudioManager.Instance.PlayUIAudio( _OpenClip );
				_IsOpening = true;
			}
		}
		// Cleared in every branch, including the tutorial block.
		_IsTouched = false;
	}
	
	void UpdatePositionWhileTouched()
	{
		Vector2 newOffset = _DragStart;
        float width = Screen.width;
        float height = ( width / Screen.height ) * 960;
		// Equals 960 / Screen.height, so on a 1080-pixel-high screen each pointer pixel moves the
		// panel about 0.89 units.
		float scaleX = height / width;
		newOffset.x += ( Input.mousePosition.x - _MouseStartTouchX ) * scaleX;
		
		// Clamped only on the open side; dragging past the closed side is not limited here.
		if( newOffset.x < _OpenPositionForPanel )
		{
			newOffset.x = _OpenPositionForPanel;
		}
		
		transform.localPosition = newOffset;
		_MouseLastTouchX = Input.mousePosition.x;
	}

	public void UpdateInventoryItems()
	{
		// Refreshes the labels of the items built by PopulateInventory, then recomputes the relic
		// total.
		foreach( InventoryItem item in _Items )
		{
			item.UpdateCurrencyAmount();
		}
		_TotalLabel.text = LM.Localize( "Total:" ) + " " + PersistentPlayerData.Instance.PlayerBank.RelicCount + " / " + PersistentPlayerData.Instance.PlayerBank.MaxRelicCount;
	}
}
