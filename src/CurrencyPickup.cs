using UnityEngine;


[AddComponentMenu("Target/Currency")]
public class CurrencyPickup : PlayerOrAxeTarget
{
	[SerializeField]
	private int _Value; 
	[SerializeField]
	private CurrencyType _CurrencyType = CurrencyType.Hard;
	[SerializeField]
	private string _CalloutKey;
	[SerializeField]
	private AudioClip _CalloutAudio;
	[SerializeField]
	private Color _CalloutColor = Color.white;

	public AudioClip CalloutAudio { get { return _CalloutAudio; } }
	


	// Take damage, but don't drop anything - it has to be destroyed 
	// to count towards missions
	// Emeralds can destroy from range, so we need to count these
	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		// Damage from a living player acts as a pickup. Other damage, including sourceless damage,
		// is ignored, and the pickup never loses health.
		if(inFromPlayer != null && inFromPlayer.IsDead == false)
		{
			HandleHitByPlayer(inFromPlayer);
		}
	}

	public override void HandleHitByPlayer(Player inPlayer)
	{
		string callout = LM.Localize(_CalloutKey);
		MaxAxeGame.Instance.HUD.ComboDisplay.SetString(callout, 1.0f, _CalloutColor); 

		if(_CalloutAudio != null)
		{
			UIAudioManager.Instance.PlayComboAudio( _CalloutAudio, 100f );
		}
		
		// Checked before the grant below, so the tutorial popup depends on the state before this
		// pickup.
		if(inPlayer.CurrencyBank.HasEverReceivedCurrency(_CurrencyType) == false)
		{
			// We'll freeze the game for the player to read it
			PopupParams parms = TutorialTextManager.Instance.GetPopupParams(_CalloutKey);
			SharedUI.Instance.ShowNGUIPopupDialog(parms, HandleTutorialConfirm);
		}
		
		inPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(_CurrencyType, MiniGameType.MaxWalk));
		inPlayer.ReceiveCurrency(_CurrencyType, _Value, true);
		Die (inPlayer);
	}

	void HandleTutorialConfirm( int inChoiceIndex, NGUIPopupMenu inPopupMenu )
	{
		// Unpauses and restores player control only if the game is paused. A null popup is
		// tolerated.
		if( GameClock.Instance.IsPaused )
		{
			GameClock.Instance.IsPaused = false;
			MaxAxeGame.Instance.Player.IsCockBlocked = false;
		}

		if( inPopupMenu )
		{
			inPopupMenu.Hide();
		}
	}
}
