/*
 * Counts this run's gold into the total. At slide-in it splits the run's gold into base and bonus
 * and works out the total before the run. Each UpdateDoing then lerps the shown total from that
 * start to the saved bank total. Meanwhile the run figure drains base first, then bonus. OnFinish
 * follows once the display time passes.
 */
using System;
using UnityEngine;

[Serializable]
public class TallyCoinsWrapUpState : WrapUpState
{
	[SerializeField]
	private float		_CoinCountDuration	= 1.5f;
	
	[SerializeField]
	private float		_DisplayDuration	= 2.5f;
	
	[SerializeField]
	private AudioClip	_CoinCountClip;
	
	private float 		_StartTotalCoinCount;
	private float 		_EndTotalCoinCount;
	private int			_StartCoinCount;
	private int			_StartCoinCountBonus;
	
	private string		_CurrentCoinCount;
	
	public  NGUIWrapUpMenu NGUIWrapUp;
	private bool _HasPlayedAudio;
	
	public override bool ShouldAllowNavigation ()
	{
		return false;
	}

	protected override void HandleStartSlidingIn()
	{
		Player player = (MaxAxeGame.Instance != null) ? MaxAxeGame.Instance.Player : null;

		if( player != null )
		{
			int currentCoinCount	= player.CurrencyBank.GetCurrentValue( CurrencyType.Gold );
			
			// Example: 150 gold at multiplier 1.5 gives base 100 and bonus 50.
			_StartCoinCount			= (int)( currentCoinCount / player.GoldMultiplier );
			_StartCoinCountBonus	= currentCoinCount - _StartCoinCount;
			
			_EndTotalCoinCount 		= PersistentPlayerData.Instance.PlayerBank.GetCurrentValue( CurrencyType.Gold );
		}
		else
		{
			_StartCoinCount			= 63000;
			_StartCoinCountBonus	= 10000;
			_EndTotalCoinCount 		= _StartCoinCount + _StartCoinCountBonus + 9001;
		}
		
		// This equals the bank total minus this run's gold, which is the total before the run was
		// added.
		_StartTotalCoinCount	= _EndTotalCoinCount - _StartCoinCount - _StartCoinCountBonus;
		
		UpdateCurrentCoinCountString ( 0 );
	}
	
	public override string GetStatString()
	{
		return LM.Localize("Gold") + " :\u2005\u2005" + _CurrentCoinCount;
	}
	
	public override void DoGUI()
	{
		DrawDidStat( LM.Localize("Gold") + " :\u2005\u2005", _CurrentCoinCount );
	}
	
	private void UpdateCurrentCoinCountString( int inCoinsCounted )
	{
		// Counted coins drain base first, then bonus. With base 100 and bonus 20, 110 counted
		// shows "0+10" and 120 counted shows "0".
		int remainingCoinCount = _StartCoinCount - inCoinsCounted;
		int bonusCount = _StartCoinCountBonus;
		if( remainingCoinCount < 0 )
		{
			bonusCount += remainingCoinCount;
			remainingCoinCount = 0;
		}
		
		if ( bonusCount > 0 )
		{
			_CurrentCoinCount = string.Format( "{0:N0}+{1:N0}", remainingCoinCount, bonusCount );
		}
		else
		{
			_CurrentCoinCount = remainingCoinCount.ToString("n0");
		}
	}

	protected override void HandleStartSlidingOut()
	{
	}
	
	protected override void UpdateDoing()
	{
		if( !_HasPlayedAudio )
		{
			UIAudioManager.Instance.PlayUIAudio( _CoinCountClip );
			_HasPlayedAudio = true;
		}
		
		float coinCountDuration	= _CoinCountDuration;
		float displayDuration	= _DisplayDuration;
		
		float timeDoingState 	= Time.timeSinceLevelLoad - _TimeSubStateStarted;
		
		// Counting completes after _CoinCountDuration. The total then holds until
		// _DisplayDuration, which is one second later with the defaults.
		float coinLerpValue		= Mathf.Clamp01( timeDoingState / coinCountDuration );
		
		int displayCoins 		= (int)Mathf.Lerp( _StartTotalCoinCount, _EndTotalCoinCount, coinLerpValue );
		
		if( NGUIWrapUp )
		{
			NGUIWrapUp.OverrideTotalGold( displayCoins );
		}
		
		// Subtracting the start total from the lerped total gives the coins counted so far, which
		// keeps the run figure in step with the total.
		UpdateCurrentCoinCountString( (int) ( displayCoins - _StartTotalCoinCount ) );
		
		if( timeDoingState > displayDuration )
		{
			if( OnFinish != null )
			{
				OnFinish();
			}
		}
	}
}
