#define ALLOW_LOGGING

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Strictly for input.  This should not contain logic, only references to handlers and small
/// testing functions.
/// </summary>
public class CheatManager : ScriptableObject
{
	private static CheatManager _Instance = null;
	public static CheatManager Instance
	{
		get
		{
			if (_Instance == null && _Instance == null)
			{
				// Created with CreateInstance, so a fresh instance holds the field defaults below.
				_Instance = ScriptableObject.CreateInstance<CheatManager>();
			}
			return _Instance;
		}
	}

	
	#region Generic
	[Header ("Generic")]
	public	bool					ShouldLoaderJustUseWhatsLocal = false;
	public	string					TestServerURL = null;
	public	string					TestFacebookID;				// Set the id that's used in the backend.
	public	bool					ShouldIgnoreSave = false;
	public	bool					ShouldForceShowCloudChoice = false;
	#endregion
	
	
	
	#region GamePlay
	[Header ("Game Play")]
	public	string					SecondLevelToTest = null;
	public	string					ChoosableEventToForce = null;
	public	string					BackupChoosableEventToForce = null;
	public	bool					ShouldForceCollectableSpawn = false;
	public	bool					ShouldDrawTileInfo = false;
	public	bool					IgnoreWalkSpeedChanges = false;
	#endregion
	
	
	#region Currency
	[Header ("Currency")]
	public	bool					ShouldUseCurrencyOverride = false;
	public	int						RezCount = 0;
	public	int						BlingCount = 0;
	public	int						GoldCount = 0;
	public	int						ForestTokenCount = 0;
	public	int						WinterTokenCount = 0;
	public	int						EgyptTokenCount = 0;
	#endregion

	#region

	[Header ("Missions")]
	public	string					MissionToTest;
	public	int						PlayerLevelNum;
	public	int						XPThisLevel;
	#endregion
	
	#region Ads
	

	[Header ("Ads")]
	public	bool					ShouldNotUseAdsEditor = false;
	public	bool					IsVideoAdUnavailable = false;
	public	bool					ShouldVideoAdFail = false;
	public	bool					ShouldShowAdOnMainMenu = false;
	public	bool					ShouldAlwaysShowAdWhenRequested = false;
	public	bool					ShouldAllowUnlimitedVideoAds = false;
	public	bool					ForceShowRezFreeButton = false;
	public	bool					ShouldForceComboOffer = false;
	#endregion
	
	#region Daily Bonus
	[Header ("Daily Bonus")]

	public	bool					ShouldForceDailyBonus		= false;
	public	int						ConsecutiveDaysLoggedIn		= 0;
	#endregion

	#region Tutorial
	[Header ("Tutorial")]
	public	TutorialStage			OverrideTutorialStage;
	public	bool					ShouldDieAfterFirstTutorial = false;
	public	bool					ShouldForceBlackheartTutorial = false;
	#endregion
	
	#region Dice
	[Header ("Dice")]
	public	int						DiceBonus = 0;
	public	string					DiceRollName = null;
	public	bool					UseOldDiceMenu = false;
	#endregion

	#region Shop
	[Header ("Shop")]
	public	bool					ShouldForceWelcomeBackTutorial = false;
	public	bool					ShouldForceRelicTutorial = false;
	public	string					ForceHint = null;
	#endregion

	#region Book
	[Header ("Book")]
	public bool						ShouldUnlockAllBookEntries = false;
	#endregion
	
	#region Mammoth
	[Header ("Mammoth")]
	public	float					MammothStartLifeSeconds = 0.0f;
	public	bool					IsMammothInfinite = false;
	public	bool					IsMammothInvulnerable = false;
	public	int						MammothTilesCleared = 0;
	public	bool					ShouldForceMammothTutorial = false;
	public	bool					ShouldEnableRemoteTiltControl = false;
	#endregion
	#region Multiplayer
	[Header ("Multiplayer")]
	public	bool					ShouldEnableMultiplayer = false;
	public	bool					ShouldForceMultiplayerTutorial = false;
	public	string					TournamentPrizeTransactionId = null;
	public	List<string>			TournamentPrizes = null;
	#endregion
	
	#region Campaign
	public	SystemLanguage			OverrideLanguage = SystemLanguage.Unknown;
	public	float					WalkSpeedOverride = 1.0f;
	#endregion
	
	#region WrapUp
	[Header("WrapUp")]
	public	bool					FakeMaxStickers = false;
	/// <summary>
	/// Sized for three entries; indexing past 2 throws.
	/// </summary>
	public	bool[]					ShouldForceMissionComplete = new bool[3];
	#endregion

	#region Callback Testing
	[Header ("Callback Testing")]
	public	float					IAPResponseDelay = 3.0f;
	public	IAPManager.Error		IAPResponseError;
	public	float					VideoResponseDelay = 3.0f;
	#endregion

	public void EnsureLoaded()
	{
		// Doesn't do anything ATM, but
		// _but_ - so that MaxAxeGame can call it and it'll exist in the scene
	}
	
	#region Game Play
	/// <summary>
	/// Adjusts the spawn position based on the current level.  The callers understand the general implications
	/// of the returned value.  For instance, in the basic case, it'll be the first row of tiles.
	/// Sample use cases: We now sometimes spawn in when mid-Mammoth. In a Pattern, the player needs
	/// to start ahead one tile.  So many arbitrary options!
	/// </summary>
	public void AdjustSpawnPosForLevel(ref Vector3 ioSpawnPos)
	{
		// The checks run in order and only the first match applies. For example, a level named
		// "PathSplitMammoth" moves 13 units forward once, not twice.
		string lvlName = Application.loadedLevelName;
		
		// If we're a Path Split, we want to adjust the position to account for the
		// extra tile stuff
		if(lvlName.StartsWith("PathSplit"))
		{
			ioSpawnPos += 13.0f * Vector3.forward;
		}
		else if(lvlName.StartsWith("Pattern"))
		{
			// Pattern levels start one tile ahead, which is 6 units here.
			ioSpawnPos += 6.0f * Vector3.forward;
		}
		else if(_ShouldAutoSpawnMammoth == true)
		{
			ioSpawnPos += 13.0f * Vector3.forward;
		}
	}


	/// <summary>
	/// Used to tweak the player after it's spawned.
	/// </summary>
	/// <param name="inPlayer"> The Player, for convenience </param>
	public void AdjustPlayerAfterSpawn(Player inPlayer)
	{
	}

	public string OverrideInitialTileSetName
	{
		get
		{
			// Always an empty string, never null.
			string ret = string.Empty; 
			return ret;
		}
	}

	public string AdditionalContextFromEventName
	{
		get
		{
			// Never null: a level named for the mammoth ("Start_Mammoth", the test button's level) starts
			// in the procedural Mammoth event's context, every other level in none.
			string ret = string.Empty; 
			if (Application.loadedLevelName.EndsWith("Mammoth"))
			{
				ret = "Mammoth";
			}
			return ret;
		}
	}

	public void ToggleDrawTileInfo()
	{
		ShouldDrawTileInfo = !ShouldDrawTileInfo;
		// The HUD refresh is skipped when no HUD exists, so toggling still works outside gameplay.
		if( NGUIGameHUD.Instance != null )
		{
			NGUIGameHUD.Instance.UpdateDisplayedTileInfo();
		}
	}
	
	/// <summary>
	/// This is called each frame by MaxAxeGame. Use this to create keyboard events for desktop testing
	/// 
	/// Current Key Usage:
	/// 	G - Add 100,000 coins to player
	/// 	K - Kills everything except rare monsters
	/// 	L - Hurts everything that doesn't have health
	/// </summary>
	public void HandleKeyboardInput()
	{
		// No key does anything without both a game and a player. Other keys: 1 to 3 complete
		// missions 0 to 2, 6 toggles tile info, and 7 dumps font glyph info. R gives one forest
		// token, T gives 5 dice tokens, Z kills the mount or the player, M and B cast magnet and
		// knock back, and Q toggles invulnerability.
		if( MaxAxeGame.Instance != null )
		{
			Player player = MaxAxeGame.Instance.Player;
			if( player != null )
			{
				if (Input.GetKeyDown(KeyCode.Alpha1))
				{
					MissionEventHandler.Instance.CheatCompleteMission(0);
				}
				if (Input.GetKeyDown(KeyCode.Alpha2))
				{
					MissionEventHandler.Instance.CheatCompleteMission(1);
				}
				if (Input.GetKeyDown(KeyCode.Alpha3))
				{
					MissionEventHandler.Instance.CheatCompleteMission(2);
				}
				if (Input.GetKeyDown(KeyCode.Alpha6))
				{
					Instance.ToggleDrawTileInfo();
				}


				if( Input.GetKeyDown( KeyCode.Alpha7 ) )
				{
					Utils.DumpCharacterInfo( "Asian", SharedUI.Instance.AsianFont.characterInfo );
					Utils.DumpCharacterInfo( "OffTheDrugs", SharedUI.Instance.OffTheDrugs.characterInfo );
					Utils.DumpCharacterInfo( "BarthowheelDynamic", SharedUI.Instance.BarthowheelDynamic.characterInfo );
				}

				// Give forest token
				if( Input.GetKeyDown( KeyCode.R ) )
				{
					player.ReceiveCurrency( CurrencyType.ForestToken, 1, true );
				}
				
				// Give dice
				if( Input.GetKeyDown( KeyCode.T ) )
				{
					player.ReceiveDiceTokens( 5, true );
				}
				
				if( Input.GetKeyDown( KeyCode.Z ) )
		        {
					// While mounted, Z kills only the mount; otherwise the player takes 1000
					// damage.
					if( player.Mount != null )
					{
						player.Mount.Die();
					}
					else
					{
						player.TakeDamage(1000, null);
					}
		        } 
		        
				if (Input.GetKeyDown(KeyCode.K))
				{
					SpellHelper.DoKillAll( player );
				}
				
				if (Input.GetKeyDown(KeyCode.L))
				{
					SpellHelper.DoHurtAll( player );
				}
				
				if (Input.GetKeyDown(KeyCode.M))
				{
					SpellHelper.DoMagnet( player );
				}
				
				if (Input.GetKeyDown(KeyCode.B))
				{
					SpellHelper.DoKnockBackAll( player );
				}
				
				
				
				if( Input.GetKeyDown( KeyCode.G ) )
		        {
					player.ReceiveCurrency( CurrencyType.Gold, 100000, false );
		        }
				
				if( Input.GetKeyDown( KeyCode.Q ) )
		        {       
					player.Invulnerability.CheatToggle();
		        }
			}
		}
	}

	/// <summary>
	/// Use to decide if there's general logic based on the level.  In practice, it's not always this clean 
	/// (there's a different game state to test different features, so the level is only a convenience).
	/// </summary>
	private bool _ShouldAutoSpawnMammoth
	{
		get 
		{
			string	lvlName = Application.loadedLevelName;
		
			bool	isMammoth = lvlName.EndsWith("Mammoth");
			bool	isNormalMammothStartGame = lvlName.StartsWith("Start");
			bool	isTransitionGame = lvlName.StartsWith("Transition");

			// True only for levels ending in "Mammoth" that start with neither "Start" nor
			// "Transition". For example, "ForestMammoth" is true and "StartMammoth" is false.
			return (isMammoth == true && isNormalMammothStartGame == false && isTransitionGame == false);
		}
	}
	#endregion
}
