/*
 * Shows the ForestToken balance as a wrap-up stat under the MetalSlugName localized label. The
 * balance is captured at slide-in, and the state finishes once the display time passes.
 */
using System;
using UnityEngine;

[Serializable]
public class ForestTokenCountWrapUpState : WrapUpState
{
	[SerializeField]
	private float	_DisplayDuration	= 3.0f;
	
	private string	_TokenCount;

	protected override void HandleStartSlidingIn()
	{
		Player player = (MaxAxeGame.Instance != null) ? MaxAxeGame.Instance.Player : null;
		
		// Reads the current ForestToken value. With no game instance or player, a fixed count is
		// used so the stat still has text.
		int tokenCount = ((player != null) ? player.CurrencyBank.GetCurrentValue(CurrencyType.ForestToken) : 5 );
		_TokenCount = tokenCount.ToString();
	}
	
	public override string GetStatString()
	{
		return LM.Localize("MetalSlugName") + ":\u2005\u2005" + _TokenCount;
	}
	
	public override void DoGUI()
	{
        DrawDidStat(LM.Localize("MetalSlugName") + ":\u2005\u2005", _TokenCount);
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
