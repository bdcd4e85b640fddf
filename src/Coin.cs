/*
 * Handles a coin target that pays gold when the player runs into it and counts toward records and
 * missions when a living player destroys it. Collision and damage are separate routes, and each
 * does its own counting. A Damsel-type coin destroyed by a player also grants one Rez token.
 */
using UnityEngine;


[AddComponentMenu("Target/Coin")]
public class Coin : PlayerOrAxeTarget
{
	[SerializeField]
	private CoinType _CoinType;
	public CoinType CoinType { get { return _CoinType; } }

	[SerializeField]
	private GemType _GemType;
	public GemType TypeOfGem { get { return _GemType; } }
	

	
	/// <summary>
	/// Adds the token straight to the persisted bank and shows a red callout for one second.
	/// </summary>
	private void RewardResurrectionToken(Player inPlayer)
	{
		MaxAxeGame.Instance.HUD.ComboDisplay.SetString(LM.Localize("REZ TOKEN!!!"), 1.0f, Color.red); 
		PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Rez, 1);

		// GA
		Analytics.Instance.SendEvent( "RecievedResurrectionToken", "Level", PersistentPlayerData.Instance.PlayerLevelNum);
	}

	private void Awake()
	{
	}
	
	// Take damage, but don't drop anything - it has to be destroyed 
	// to count towards missions
	// Emeralds can destroy from range, so we need to count these
	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		base.TakeDamage(inDamage, inFromPlayer, inCombo);
		// Counting needs both zero health after the base damage and a living attacker; damage with
		// a null or dead player destroys without credit.
		if(Health<=0 && inFromPlayer!=null && inFromPlayer.IsDead == false)
		{
			inFromPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(this.CoinType, MiniGameType.MaxWalk));
			
			MissionEventHandler.Instance.HandleCoinHit(this);
			// A Damsel coin is the only kind that gives a Rez token.
			if( CoinType == global::CoinType.Damsel )
			{
				RewardResurrectionToken( inFromPlayer );
			}
		}
	}
	
	public override void HandleHitByPlayer(Player inPlayer)
	{
		base.HandleHitByPlayer (inPlayer);
		// Gold is paid only when CoinValue is above zero and the coin is not set to destroy on
		// collision; otherwise only the base handling runs.
		if(CoinValue > 0 && _ShouldDestroyOnPlayerCollision == false )
		{
			inPlayer.ReceiveCurrency(CurrencyType.Gold, CoinValue, true);
			inPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(this.CoinType, MiniGameType.MaxWalk));
			
			MissionEventHandler.Instance.HandleCoinHit(this);
			
			// Dying here keeps a collected coin from paying out twice.
			Die (inPlayer);
		}
	}

	public override bool IsComboTarget()
	{
		return true;
	}
}
