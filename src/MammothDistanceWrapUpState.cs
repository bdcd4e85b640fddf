/*
 * Shows the mammoth distance as a wrap-up stat with one decimal place and a localized metre
 * suffix. The value is captured at slide-in, and the state finishes after the display time.
 */
using System;
using UnityEngine;

[Serializable]
public class MammothDistanceWrapUpState : WrapUpState
{
	[SerializeField]
	private float	_DisplayDuration	= 3.0f;
	
	private string	_MammothDistance;

	protected override void HandleStartSlidingIn()
	{
		Player player = (MaxAxeGame.Instance != null) ? MaxAxeGame.Instance.Player : null;
		
		float mammothDistance = ((player != null) ? player.MammothDistance : 512.99f );
		// F1 rounds to one decimal, so 42.37 becomes "42.4" before the suffix is added.
		_MammothDistance = mammothDistance.ToString("F1") + LM.Localize("M");
	}
	
	public override string GetStatString()
	{
		return LM.Localize("Mammoth") + ":\u2005\u2005" + _MammothDistance;
	}
	
	public override void DoGUI()
	{
		DrawDidStat( LM.Localize("Mammoth") + ":\u2005\u2005", _MammothDistance );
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
