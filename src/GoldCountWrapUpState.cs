/*
 * Shows gold earned this run as a wrap-up stat, split into base and bonus when a multiplier above
 * one applies, and finishes after the display time.
 */
using System;
using UnityEngine;

[Serializable]
public class GoldCountWrapUpState : WrapUpState
{
	[SerializeField]
	private float	_DisplayDuration	= 3.0f;
	
	private string	_GoldEarned			= "9001";

	protected override void HandleStartSlidingIn()
	{
		Player player = (MaxAxeGame.Instance != null) ? MaxAxeGame.Instance.Player : null;
		
		// This is a Unity object check. When no player exists, the field keeps its initial text.
		if( player )
		{
			if( player.GoldMultiplier > 1.0f )
			{
				int currentGold = player.CurrencyBank.GetCurrentValue( CurrencyType.Gold );
				// Example: 150 gold at multiplier 1.5 gives base 100 and bonus 50, shown as
				// "100+50". The int cast truncates, so any rounding remainder lands in the bonus.
				int baseGold = (int)((float)currentGold / player.GoldMultiplier);
				int bonusGold = currentGold - baseGold;
				
				_GoldEarned = string.Format( "{0:N0}+{1:N0}", baseGold, bonusGold );
			}
			else
			{
				_GoldEarned = player.CurrencyBank.GoldString;
			}
		}
	}
	
	public override string GetStatString()
	{
		return LM.Localize("Gold") + " :\u2005\u2005" + _GoldEarned;
	}
	
	
	public override void DoGUI()
	{
		DrawDidStat( LM.Localize("Gold") + " :\u2005\u2005", _GoldEarned );
	}
	
	protected override void UpdateDoing()
	{
		if( Time.timeSinceLevelLoad - _TimeSubStateStarted > _DisplayDuration )
		{
			if( OnFinish != null )
			{
				OnFinish();
			}
		}
	}
}
