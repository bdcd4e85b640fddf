/*
 * Shows the axe throw count as a wrap-up stat. The count is captured once at slide-in, and the
 * state raises OnFinish once a set display time has passed.
 */
using System;
using UnityEngine;

[Serializable]
public class AxeThrowCountWrapUpState : WrapUpState
{
	[SerializeField]
	private float	_DisplayDuration	= 3.0f;
	
	private string	_AxeThrowCount;

	protected override void HandleStartSlidingIn()
	{
        Player player = (MaxAxeGame.Instance != null) ? MaxAxeGame.Instance.Player : null;
		// The count is taken once with n0 grouping. Without a running game or player, a fixed
		// string is shown instead.
		_AxeThrowCount = ((player != null) ? player.AxeThrowCount.ToString("n0") : "102" );
	}
	
	public override void DoGUI()
	{
		DrawDidStat( LM.Localize("Axes") + ":\u2005\u2005", _AxeThrowCount );
	}
	
	public override string GetStatString()
	{
		return LM.Localize("Axes") + ":\u2005\u2005" + _AxeThrowCount;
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
