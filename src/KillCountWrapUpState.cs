/*
 * Shows the permanent record's total kill count as a wrap-up stat. The count is captured with n0
 * grouping at slide-in, and the state finishes after the display time.
 */
using System;
using UnityEngine;

[Serializable]
public class KillCountWrapUpState : WrapUpState
{
	[SerializeField]
	private float	_DisplayDuration	= 3.0f;
	
	private string	_KillCount;

	protected override void HandleStartSlidingIn()
	{
        Player player = (MaxAxeGame.Instance != null) ? MaxAxeGame.Instance.Player : null;
		_KillCount = ((player != null) ? player.PermaRecord.TotalKillCount.ToString("n0") : "12" );
	}
	
	public override void DoGUI()
	{
		DrawDidStat( LM.Localize("Slayed") + ":\u2005\u2005", _KillCount );
	}
	
	public override string GetStatString ()
	{
		return LM.Localize("Slayed") + ":\u2005\u2005" + _KillCount;
	}
	
	protected override void UpdateDoing()
	{
		// Elapsed time is measured on the level-load clock against the base state's start stamp.
		// OnFinish is raised only if something has subscribed.
		if( Time.timeSinceLevelLoad - _TimeSubStateStarted > _DisplayDuration )
		{
			if( OnFinish != null )
			{
				OnFinish();
			}
		}
	}
}
