/*
 * Runs one play session as a scene singleton: Awake claims the static instance, resets per-game
 * services and spawns the player, and Start hands the screen to the game HUD. Death follows a
 * timed chain: HandlePlayerDied waits DurationBeforeGameOverUI seconds, then offers resurrection,
 * a dice menu or the end of the game. Ending a normal run sends analytics, records stats and the
 * leaderboard score, banks the run's currency, saves and opens the mission update menu. Saga
 * levels end through HandleSagaLevelEnded instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaxAxeGame : MonoBehaviour
{
    public static string ScoreLeaderboardName = "GameScore";

    /// <summary>
    /// Holds the first instance to wake; any later one destroys its own game object in Awake.
    /// </summary>
    static MaxAxeGame _Instance = null;

    /// <summary>
    /// Time since level load, captured by SendStartGameEvent; SendEndGameEvent subtracts it to get
    /// the run duration.
    /// </summary>
    private float _GameStartTime;
    
    [SerializeField]
    private Player _PlayerPreFab;

    [SerializeField]
    private Magnet _MagnetPrefab;
    
    [SerializeField]
    private ComboTable _ComboTable;
    
    /// <summary>
    /// Diamond cost per resurrection, indexed by how many have already been paid for; see
    /// GetCostToResurrect.
    /// </summary>
    [SerializeField]
    public List<int> ResurrectionCost;
    
    [SerializeField]
    private CameraDolly _CameraDolly;
    
    /// <summary>
    /// Serves both as the delay before the post-death flow and as the divisor for the music pitch
    /// velocity, so a zero value would make that velocity infinite.
    /// </summary>
    [SerializeField]
    public float DurationBeforeGameOverUI = 3.0f;
    
    [SerializeField]
    public float ScorePerMeter = 4.0f;
    
    [SerializeField]
    public float ScoreDifficultyMultiplierPower = 1.2f;
    
    [SerializeField]
    private List<GameObject> _PreloadPrefabs;    
    
    GameHUD _GameHUD;
    
	/// <summary>
	/// Copied from the spawned player's AxeHeight, read after its equipment stats are applied.
	/// </summary>
	public float PickupHeight
	{
		get;
		private set;
	}
	
    public HUDChoiceCache HUDChoiceCache
    {
        get;
        private set;
    }

    private void dummy()
    {
        if (_PreloadPrefabs.Count < 0)
        {
            Debug.Log("dummy");
        }
    }
    
    #region Accessors

    public static MaxAxeGame Instance
    {
        get { return _Instance; }
    }

    public Magnet MagnetPrefab
    {
        get { return _MagnetPrefab; }
    }

    public ComboTable ComboTable
    {
        get { return _ComboTable; }
    }

    public GameHUD HUD
    {
        get { return _GameHUD; }
    }

    public CameraDolly CameraDolly
    {
        get { return _CameraDolly; }
    }

    public Player Player
    {
        get;
        private set;
    }
    
    public Player Pet
    {
        get;
        private set;
    }
    #endregion

    #region Init

    /// <summary>
    /// _GameHUD must be fetched before SpawnPlayer, which hands the new player to it, and _Instance
    /// is set before the per-game services are reset.
    /// </summary>
    void Awake()
    {
        if (_Instance == null)
        {
            transform.position = Vector3.zero;
            Debug.Log("Starting new game!");

            Shader.WarmupAllShaders();

            _Instance = this;
            _GameHUD = GetComponent<GameHUD>();

            SpawnPlayer();
            
            // Cache any prefabs necessary for the rest of the game
            PoolingManager.Instance.PrepareForNewGame();

            PersistentPlayerData.Instance.IncrementGamesPlayedCount();
            
            AudioListener.volume = PersistentPlayerData.Instance.SFXLevel;

			MissionEventHandler.Instance.HandleNewGameStarting();
			
			GameClock.Instance.IsPaused = false;
            
            Intro.HasPlayedIntro = true;
            
            SharedUI.Instance.PopupDialog.IsVisible = false;
            
            HUDChoiceCache = new HUDChoiceCache();
            
            TiltController.Instance.IsGyroEnabled = true;
        }
        else
        {
            // A second copy removes itself, leaving the first session untouched.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        PlatformServices.Instance.Ads.HasStartedGameSinceShowingAd = true;
        PlatformServices.Instance.Ads.SetShouldDisplayInterstitial(false);

        LocalizationManager.Instance.EnsureLoaded();

        SharedUI.Instance.EnsureLoaded();

        SendStartGameEvent();

        PersistentPlayerData.Instance.HandleNewGame();

		UIAudioManager.Instance.FadeOutMusic(0.25f);
		
		// Clearing the stack first leaves the game HUD as the only menu.
		MenuManager.Instance.ClearStack();
		MenuManager.Instance.SetTopMenu("NGUIGameHUD", MenuTransitionType.None);
        
        GameplayVideoManager.Instance.StartRecording();
    }

    /// <summary>
    /// The player spawns at the origin, turned 180 degrees of yaw. In the editor, cheat hooks
    /// adjust the spawn position before spawning and the player afterwards.
    /// </summary>
    void SpawnPlayer()
    {
        Quaternion playerRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        
        Vector3 spawnPosition = Vector3.zero;
        if (Application.isEditor)
        {
            CheatManager.Instance.AdjustSpawnPosForLevel(ref spawnPosition);
        }

        GameObject playerPrefab = _PlayerPreFab.gameObject;
        // The serialized player prefab is immediately replaced by the prefab for the saved skin.
        playerPrefab = PlayerSkinManager.Instance.GetPlayerPrefabByName(PersistentPlayerData.Instance.PlayerSkin);

        Player = ((GameObject)Instantiate(playerPrefab, spawnPosition, playerRotation)).GetComponent<Player>();
        Player.ApplyEquipmentStats();
		PickupHeight = Player.AxeHeight;

        // Player and camera dolly are linked both ways, and the dolly starts tracking the player's
        // base.
        Player.CameraDolly = _CameraDolly;
        _GameHUD.SetNewPlayer(Player);

        _CameraDolly.Player = Player;
        _CameraDolly.CameraTrackingMode = CameraTrackingMode.TrackMaxBase;
        
        if (Application.isEditor)
        {
            CheatManager.Instance.AdjustPlayerAfterSpawn(Player);
        }
    }
	
    #endregion

    #region Updating
	
	void Update()
    {
        // Advances the game clock once per frame.
        GameClock.Instance.Update();
    }
    
    #endregion

    #region Game Logic

    /// <summary>
    /// Ignores which choice was picked: it flags the shop as the main menu's purpose, then loads
    /// the main menu scene asynchronously.
    /// </summary>
    private void HandleGoToShopFromTutorialConfirm(int inChoiceIndex, NGUIPopupMenu inPopupDialog)
    {
        PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Shop;
        Application.LoadLevelAsync("MainMenu");
    }

    /// <summary>
    /// Called when the level is ended by beating the boss.
    /// </summary>
    public void HandleSagaLevelEnded(bool inIsPlayerAlive)
    {
        // Flushes pooled objects first. A surviving player's run currency is multiplied and then
        // banked; a dead player's is not.
        PoolingManager.Instance.FlushPoolingParent();
        
        if (inIsPlayerAlive)
        {
            Player.ApplyGoldMultiplier();
            PersistentPlayerData.Instance.PlayerBank.AddInBank(Player.CurrencyBank);
        }

        if (PersistentPlayerData.Instance.TutorialStage == TutorialStage.NeverPlayed)
        {
            // First-time players are topped up to 1000 gold: with 350 gold the bank receives 650,
            // and with 1200 it receives nothing.
            if (PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold) < 1000)
            {
                PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Gold, 1000 - PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold));
            }
            PersistentPlayerData.Instance.UnlockItem("RustyBucket");
            SharedUI.Instance.ShowNGUIPopupDialog(TutorialTextManager.Instance.GetPopupParams("Post First Round Message"), HandleGoToShopFromTutorialConfirm);
        }
        else
        {
            SagaLevelCompleteMenu sagaCompleteMenu = (SagaLevelCompleteMenu) MenuManager.Instance.PushMenu("SagaLevelCompleteMenu", MenuTransitionType.ScrollInFromTop);
            sagaCompleteMenu.Init(inIsPlayerAlive);
        }
    }

    /// <summary>
    /// Called when the player dies; the game over flow starts once the player has finished falling over.
    /// </summary>
    public void HandlePlayerDied()
    {
        // Invoke finds the target by its name string, so renaming HandlePlayerFinishedFallingOver
        // stops the game over flow with no compile-time error.
        Invoke("HandlePlayerFinishedFallingOver", DurationBeforeGameOverUI);
        SetMusicPitchDirection(-1.0f);
    }

    public void SetMusicPitchDirection(float inDirection)
    {
        // Scales the direction by the delay, so -1 with the default 3.0 gives a velocity of about
        // -0.33.
        UIAudioManager.Instance.SetMusicPitchVelocity(inDirection / DurationBeforeGameOverUI);
    }

    #region Analytics

    public void SendStartGameEvent()
    {
        _GameStartTime = Time.timeSinceLevelLoad;
    }

    public void SendEndGameEvent()
    {
        float duration = Time.timeSinceLevelLoad - _GameStartTime;
        // Gold is read here, before HandleGameOverAndShowMenu applies the gold multiplier, so
        // analytics report the unmultiplied amount.
        int goldEarned = Player.CurrencyBank.GetCurrentValue(CurrencyType.Gold);
        // Without streamed-in level info, the run is labeled as ending in the tutorial.
        string tileName = ProceduralStreamingManager.Instance.CurrentStreamedInLevelInfo != null ? ProceduralStreamingManager.Instance.CurrentStreamedInLevelInfo.Name : "Died In Tutorial";

        Analytics.Instance.SendEvent("Game Played",
            "Level Number", PersistentPlayerData.Instance.PlayerLevelIndex + 1, // add 1 for human purposes -- level 1 is selectedlevelindex 0
            "Duration", Analytics.GetBinnedTime(duration),
            "Distance", Analytics.GetBinnedSmallValue(Player.DistanceTravelled),
            "Dice", Analytics.GetBinnedSmallValue(Player.DiceTokenCount),
            "Coins", Analytics.GetBinnedSmallValue(goldEarned),
            "Tile", tileName,
            "Score", Analytics.GetBinnedHugeValue(Player.Score)
        );
    }

    public void HandleGameOverAndShowMenu()
    {
        HUD.ShouldShowScore = false;

        SendEndGameEvent();
        PersistentPlayerData.Instance.RecordLastGame(Player);

        // Runs flagged as cheated never reach the leaderboard, and the value reported is the
        // stored high score rather than this run's score.
        if (!Player.DidCheat)
        {
            PlatformServices.Instance.LeaderboardManager.ReportScore(PersistentPlayerData.Instance.HighScore, MaxAxeGame.ScoreLeaderboardName);
        }

        Player.ApplyGoldMultiplier();
        PersistentPlayerData.Instance.PlayerBank.AddInBank(Player.CurrencyBank);

		MissionEventHandler.Instance.HandleDeath();
		
        // The version stamp is set before Save so it is written in the same save.
        PersistentPlayerData.Instance.LastVersionPlayed = VersionInfo.Instance.Version;
        PersistentPlayerData.Instance.Save();
        
        ShowMissionUpdateMenu();
    }

    #endregion

    void HandlePlayerFinishedFallingOver()
    {
        SpellHelper.DoKillAll(Player, 10000f);

        // Resurrection is offered only if the player can still resurrect and the feature is
        // unlocked; otherwise the flow goes straight to the dice or end-of-game step.
        if (Player.CanResurrect && PersistentPlayerData.Instance.HasUnlockedResurrection)
        {
            ShowRezMenu();
        }
        else
        {
            ShowMenuPostRezOption();
        }
    }

    public void ShowMenuPostRezOption()
    {
        // Outside a saga level, leftover dice tokens lead to the dice menu and having none ends
        // the game; in a saga level the game always ends as a death. Both ending paths pause the
        // game clock first.
        if (SagaManager.Instance.CurrentSagaLevel == null)
        {
            // In the editor, a cheat bonus adds dice tokens before the count is checked.
            if (Application.isEditor && CheatManager.Instance.DiceBonus > 0)
            {
                Player.ReceiveDiceTokens(CheatManager.Instance.DiceBonus, true);
            }
            if (Player.DiceTokenCount > 0)
            {
                ShowDiceMenu();
            }
            else
            {
                GameClock.Instance.IsPaused = true;
                HandleGameOverAndShowMenu();
            }
        }
        else
        {
            GameClock.Instance.IsPaused = true;
            HandleSagaLevelEnded(false);
        }
    }

    void ShowRezMenu()
    {
        MenuManager.Instance.PushMenu("NGUI Rez Menu", MenuTransitionType.ScrollInFromTop);
    }

    void ShowDiceMenu()
    {
        // Clears the stack so the dice menu replaces the HUD; a cheat flag picks the older dice
        // menu.
        MenuManager.Instance.ClearStack();
        if (CheatManager.Instance.UseOldDiceMenu)
        {
            MenuManager.Instance.SetTopMenu("DiceMenu", MenuTransitionType.ScrollInFromTop);
        }
        else
        {
            MenuManager.Instance.SetTopMenu("NGUI Dice Menu", MenuTransitionType.ScrollInFromTop);
        }
    }

    void ShowMissionUpdateMenu()
    {
        // Gameplay recording pauses while the mission update menu shows.
        GameplayVideoManager.Instance.PauseRecording();
        MenuManager.Instance.ClearStack();
        MenuManager.Instance.SetTopMenu("NGUIMissionUpdateMenu", MenuTransitionType.ScrollInFromRight);
    }

    void ShowWrapUpMenu()
    {
        GameplayVideoManager.Instance.ResumeRecording();
        MenuManager.Instance.ClearStack();
        MenuManager.Instance.SetTopMenu("NGUI WrapUp Menu", MenuTransitionType.ScrollInFromRight);
    }
    
    public void GotoMainMenu()
    {
        Application.LoadLevel("MainMenu");
    }

    #endregion
    
    #region Resurrection

    /// <summary>
    /// Gets the number of diamonds it takes to Resurrect, via a lookup table defined in ResurrectionCost.
    /// </summary>
    public int GetCostToResurrect(int inPaidForResurrectionCount)
    {
        // Costs of [1, 2, 4] give 2 for a count of 1 and -1 for a count of 3 or more, meaning
        // there is no further entry; a negative count throws from the list indexer.
        if (inPaidForResurrectionCount < ResurrectionCost.Count)
        {
            return ResurrectionCost[inPaidForResurrectionCount];
        }

        return -1;
    }

    #endregion
    
    #region Application Logic
    public void OnApplicationPause(bool inIsPaused)
    {
        // Only resuming re-enables the gyro; pausing leaves it as it is.
        if (!inIsPaused)
        {
            TiltController.Instance.IsGyroEnabled = true;
        }
    }
    #endregion
}
