/*
 * Chooses which level scene to load when a game starts, then loads it. The singleton is loaded
 * from an asset and holds tutorial, random-start and warm-up level lists. A fresh start outside a
 * multiplayer match first tries the tutorial level for the player's tutorial stage. Otherwise it
 * picks a random start level different from the last one played. Single-player names get the
 * NextTileSetName suffix unless it is the default theme. Both start methods record the chosen
 * level with PersistentPlayerData before asking Unity to load it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialStartLevel 
{
	public string LevelName;
	public TutorialStage TutorialStageRequiredToSkip;
}

public class StartLevelManager : ScriptableObject
{
	private static StartLevelManager _Instance = null;
	public static StartLevelManager Instance
	{
		get
		{
			// Loaded lazily from the StartLevelTable resource, and the tile set is reset to the
			// default theme only on this first load.
			if (_Instance == null)
			{
				_Instance = Resources.Load("StartLevelTable", typeof(StartLevelManager)) as StartLevelManager;
				_Instance.ResetTileSetName();
			}
			return _Instance;
		}
	}

	[SerializeField] private List<TutorialStartLevel> _TutorialStartLevels;
	[SerializeField] private List<string> _RandomStartLevelNames;
	[SerializeField] private List<string> _WarmupLevelNames;

	/// <summary>
	/// Theme suffix for level names; GetThemedLevelName leaves names unchanged while this equals
	/// the default theme.
	/// </summary>
	public string NextTileSetName {get; set;}
	
	public string GetWarmUpLevelName()
	{
		string levelName = string.Empty;

		// In the editor, a test level from CheatManager takes precedence; if it is empty, the
		// random pick below runs.
		if (Application.isEditor)
		{	
			levelName = CheatManager.Instance.SecondLevelToTest;
		}

		// Redraws until the pick differs from the last warm-up level. For example, with names A
		// and B and last level A, only B is accepted.
		while (string.IsNullOrEmpty(levelName))
		{
			int nextLevelIndex = UnityEngine.Random.Range(0, _WarmupLevelNames.Count);

			if (_WarmupLevelNames[nextLevelIndex] != PersistentPlayerData.Instance.LastWarmupLevel)
			{
				levelName = GetThemedLevelName(_WarmupLevelNames[nextLevelIndex]);
			}
		}
		
		return levelName;
	}

	private static string _DefaultTheme = "Forest";
	private string GetThemedLevelName(string inLevelName)
	{
		if (NextTileSetName != _DefaultTheme)
		{
			// For example, a level named Cave with NextTileSetName Snow becomes Cave_Snow.
			return inLevelName + "_" + NextTileSetName;
		}
		
		return inLevelName;
	}
	
	public string GetNextTutorialLevelName()
	{
		TutorialStage tutorialStage = PersistentPlayerData.Instance.TutorialStage;

		// Entries are checked in list order, and the first whose required stage is above the
		// player's current stage wins, so list order decides which entry applies. Once the player
		// has reached every entry's stage, the empty string is returned.
		foreach(TutorialStartLevel tutorialStartLevel in _TutorialStartLevels)
		{
			if (tutorialStage < tutorialStartLevel.TutorialStageRequiredToSkip)
			{
				return GetThemedLevelName(tutorialStartLevel.LevelName);
			}
		}

		return string.Empty;
	}
		
	private string GetFreshStartLevelName()
	{
		string nextLevelName = null;

		if (MultiplayerManager.Instance.CurrentMatch == null)
		{
			nextLevelName = GetNextTutorialLevelName();
		}

		// Runs when no tutorial level applies or when in a match, drawing at random until the pick
		// differs from the last start level.
		while (string.IsNullOrEmpty(nextLevelName))
		{
			int nextLevelIndex = UnityEngine.Random.Range(0, _RandomStartLevelNames.Count);
			
			if (_RandomStartLevelNames[nextLevelIndex] != PersistentPlayerData.Instance.LastStartLevel)
			{
				// Levels chosen during a match are not themed.
				if (MultiplayerManager.Instance.CurrentMatch == null)
				{
					nextLevelName = GetThemedLevelName(_RandomStartLevelNames[nextLevelIndex]);
				}
				else
				{
					nextLevelName = _RandomStartLevelNames[nextLevelIndex];
				}
			}
		}
		
		return nextLevelName;
	}
	
	public void StartGame(string inStartLevelName = null)
	{
		PoolingManager.Instance.ValidatePools();
		MenuManager.Instance.ClearStack();

		// A null or empty name falls back to a fresh pick.
		if (string.IsNullOrEmpty(inStartLevelName))
		{
			inStartLevelName = Instance.GetFreshStartLevelName();
		}

		// The chosen level is recorded before the load call.
		PersistentPlayerData.Instance.HandleGameStarted(inStartLevelName);
		
		Application.LoadLevel(inStartLevelName);
	}
	
	public void StartGameAsync()
	{
		// Unlike StartGame, this also clears the top menu, skips pool validation and takes no
		// level name.
		MenuManager.Instance.ClearTopAndStack();
		string freshLevelName = Instance.GetFreshStartLevelName();
		PersistentPlayerData.Instance.HandleGameStarted(freshLevelName);
		Application.LoadLevelAsync(freshLevelName);
	}
	
	public void ResetTileSetName()
	{
		NextTileSetName = _DefaultTheme;
	}
}
