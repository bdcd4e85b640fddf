/*
 * Pauses the game clock and builds the mission displays and the player level display, with skip
 * controls shown for each active mission. Resume is ignored during a menu transition; otherwise it
 * pops the menu, unpauses, and resumes gameplay recording. Returning to the main menu asks for
 * confirmation first, and only the second option ends the game and loads MainMenu.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIPauseMenu : BaseMenu 
{
	[SerializeField] private List<UIWidgetReplacer> _MissionDisplayReplacers; 
	[SerializeField] private UIWidgetReplacer _PlayerLevelDisplayReplacer;
	
	protected List<NGUIMissionDisplay> _MissionDisplays = new List<NGUIMissionDisplay>();
	
	void Start()
	{
		InitBaseMenu();
		GameClock.Instance.IsPaused = true;
		
		ActiveMissionData[] inActiveMissions = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData;
		for(int i = 0, limit = _MissionDisplayReplacers.Count; i < limit; ++i)
		{
			NGUIMissionDisplay lMissionDisplay = _MissionDisplayReplacers[i].ReplaceAndNuke().GetComponent<NGUIMissionDisplay>();
			_MissionDisplays.Add(lMissionDisplay);
			if (i < inActiveMissions.Length)
			{
				ActiveMissionData lActiveMissionData = inActiveMissions[i];
				if (lActiveMissionData != null)
				{
					lMissionDisplay.Init(lActiveMissionData.Mission, lActiveMissionData.IsCachedComplete);	
					lMissionDisplay.SetSkipVisible(true);
				}
				else
				{
					// An empty slot is cleared in the tracker and its display is initialised
					// empty.
					PersistentPlayerData.Instance.MissionDataTracker.ClearMissionOfDifficulty((MissionDifficulty)i);
					lMissionDisplay.Init(null, false);
				}
			}
		}
		
		// The display is created, but no reference is kept.
		_PlayerLevelDisplayReplacer.ReplaceAndNuke().GetComponent<NGUIPlayerLevelDisplay>();
		
		SharedUI.Instance.EnsureLoaded();
		TileUniverse.Instance.EnsureLoaded();
		
		if (LocalizationManager.Instance.IsAsian)
		{
			AdjustForAsian();
		}
	}

	private void AdjustForAsian()
	{
	}
	
	public void DoResume()
	{
		if (!IsTransitioning)
		{
		  UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.ButtonPressClip);
		  MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToTop, true);
		  GameClock.Instance.IsPaused = false;
	      GameplayVideoManager.Instance.ResumeRecording();
		}
	}
	
	public void TryToGoToMainMenu()
	{
		SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Sure?"), LM.Localize("Are you sure you want to return to the Menu"), "No", "Yes", GoToMainMenu);
	}
	
	private void GoToMainMenu(int inOption, NGUIPopupMenu inPopupMenu)
	{
		// Option 1 is the second button, labelled "Yes".
		if(inOption == 1)
		{
			MaxAxeGame.Instance.SendEndGameEvent();
			MissionEventHandler.Instance.HandleGameEnded ();
			SagaManager.Instance.SetNextSagaLevel(null);
			Application.LoadLevel ("MainMenu");
		}
	}
}
