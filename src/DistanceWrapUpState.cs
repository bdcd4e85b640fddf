/*
 * Shows distance travelled as a wrap-up stat. The value is formatted once at slide-in, and the
 * state finishes after the configured display time.
 */
using System;
using UnityEngine;

[Serializable]
public class DistanceWrapUpState : WrapUpState
{
	[SerializeField]
	private float		_DisplayDuration	= 3.0f;

	private string		_DistanceTravelled;

	protected override void HandleStartSlidingIn()
	{
		Player player = (MaxAxeGame.Instance != null) ? MaxAxeGame.Instance.Player : null;
		
		// n0 gives group separators and no decimals under the current culture. The localized metre
		// suffix is appended to both the real value and the fixed fallback.
		_DistanceTravelled = ((player != null) ? player.DistanceTravelled.ToString("n0") : "45" ) + LM.Localize("M");
	}

    public override void DoGUI()
    {
        DrawDidStat(LM.Localize("Distance") + ":\u2005\u2005", _DistanceTravelled);
    }
	
	public override string GetStatString()
	{
		return LM.Localize("Distance") + ":\u2005\u2005" + _DistanceTravelled;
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
