/*
 * Shows a slide-in offer for one real-money item, listing its bonus currencies and its price
 * beside a reference price taken from a second item. Show fills the labels, slides the panel in
 * from the right and subscribes to the IAP completion event. DoPurchase blocks input and starts
 * the purchase, and the completion handler passes the result to SharedUI and closes. Closing
 * slides the panel off to the left, destroys it once the tween ends and runs the caller's close
 * callback.
 */
using UnityEngine;

public class NGUIInstantPurchase : MonoBehaviour
{
	public delegate void HandlePurchaseDelegate( bool inDidBuy, NGUIInstantPurchase inNGUIInstantPurchase );
	System.Action _OnClose;
	int _FrameCounter;
	int _ColorCounter;

	//Initialized through editor
	[SerializeField] Transform _ClickBlockerRoot;
	[SerializeField] UILabel _TitleLabel;
	[SerializeField] UILabel _DisclaimerLabel;
	[SerializeField] UILabel _CostLabel;
	[SerializeField] UILabel _OGCostLabel;
	[SerializeField] UILabel _BlingoniteLabel;
	[SerializeField] UILabel _RezLabel;
	[SerializeField] Color[] _Colors;

	[SerializeField] int _FlickerSpeed = 1;

	ItemData _ItemToPurchase;

	public void Show( string inHeader, ItemData inItem, ItemData inItemForPriceOnly, System.Action inOnClose )
	{
		_TitleLabel.text = inHeader;
		_BlingoniteLabel.text = inItem.CurrencyBonusOnPurchase.GetCurrentValue( CurrencyType.Hard ).ToString();
		_RezLabel.text = inItem.CurrencyBonusOnPurchase.GetCurrentValue( CurrencyType.Rez ).ToString();
		// An empty formatted price falls back to a fixed display string, so the label is never
		// blank.
		_CostLabel.text = string.IsNullOrEmpty( inItem.FormattedRealMoneyPrice ) ? "$4.99" : inItem.FormattedRealMoneyPrice;
		_OGCostLabel.text = string.IsNullOrEmpty( inItemForPriceOnly.FormattedRealMoneyPrice ) ? "$9.99" : inItemForPriceOnly.FormattedRealMoneyPrice;
		_ItemToPurchase = inItem;
		_OnClose = inOnClose;

		if ( LocalizationManager.Instance.IsAsian )
		{ 
			AdjustForAsian();
		}

		// Begin starts from the panel's current spot; copying it into "to" makes the panel end
		// where it was placed and enter from 640 units to the right.
		TweenPosition theTween = UITweener.Begin< TweenPosition >( gameObject, 0.25f );
		theTween.to = theTween.value;
		theTween.from = new Vector3( 640, 0 ,0 );
		theTween.method = UITweener.Method.EaseIn;

		UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.PopUpSlideInClip );

		PlatformServices.Instance.IAPManager.OnIAPComplete += HandleIAPComplete;
	}

	public void OnDestroy()
	{
		PlatformServices.Instance.IAPManager.OnIAPComplete -= HandleIAPComplete;
	}

	void AdjustForAsian()
	{
		SharedUI.Instance.AdjustUILabelForAsian( _TitleLabel, 0.7f );
		SharedUI.Instance.AdjustUILabelForAsian( _DisclaimerLabel, 0.7f );
		SharedUI.Instance.AdjustUILabelForAsian( _CostLabel, 0.7f );
	}

	void Update()
	{
		// Cycles the title through _Colors, advancing one colour every _FlickerSpeed frames; with
		// a speed of 3 and four colours, each colour holds 3 frames and the cycle repeats every
		// 12. With a speed of 0 or less the counter never matches, so the colour never changes.
		_TitleLabel.color = _Colors[_ColorCounter];
		_FrameCounter++;

		if ( _FrameCounter == _FlickerSpeed )
		{
			_FrameCounter = 0;
			_ColorCounter++;
			_ColorCounter = _ColorCounter % _Colors.Length;
		}
	}
	
	protected void DoClose()
	{
		TweenPosition theTween = UITweener.Begin< TweenPosition >( gameObject, 0.25f );
		theTween.from = theTween.value;
		theTween.to = new Vector3( -640, 0 ,0 );
		theTween.method = UITweener.Method.EaseIn;
		theTween.onFinished.Add( new EventDelegate( delegate() {
			Destroy( gameObject );
		} ) );

		UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.PopUpSlideOutClip );

		// The callback runs at once, before the slide-out tween finishes.
		if ( _OnClose != null )
		{
			_OnClose();
		}
	}

	void DoCancel()
	{
		// The purchase path closes without touching this pause flag; only cancelling clears it.
		GameClock.Instance.IsPaused = false;
		DoClose();
	}

	void DoPurchase()
	{
		SharedUI.Instance.ShowClickBlocker( _ClickBlockerRoot, ClickBlocker.Reason.Purchase );
		PlatformServices.Instance.IAPManager.Purchase( _ItemToPurchase.IDString, 1 );
	}

	void HandleIAPComplete( IAPManager.Error inError )
	{
		SharedUI.Instance.NGUIHandleIAPComplete( inError );
		DoClose();
	}
}
