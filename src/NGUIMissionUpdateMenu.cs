/*
 * Shows the player's active missions, then animates the XP from each completed mission into the
 * player level display one bone at a time, and handles level-ups with an unlock grid. After that
 * it replaces the finished missions with new ones, saves, and waits for the Next button. Start
 * builds the displays and arms Next, and Update then polls CheckForCompletedMissions while
 * _CompletedMission is null. Finding a completed mission starts ShowSingleCompletedMission, which
 * runs ShowLevelUp as needed and then ShowNewMissionsActivating. That last step sets
 * _CompletedMission back to null, which resumes polling, and re-arms Next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NGUIMissionUpdateMenu : BaseMenu
{
	/// <summary>
	/// One replacer per mission slot, and slot i is treated as MissionDifficulty i throughout the
	/// class.
	/// </summary>
	[SerializeField] private List<UIWidgetReplacer> _MissionDisplayReplacers; 
	[SerializeField] private UIWidgetReplacer _PlayerLevelDisplayReplacer;
	private NGUIPlayerLevelDisplay _PlayerLevelDisplay;
	[SerializeField] private UIWidgetReplacer _UnlockGridDisplayReplacer;
	private NGUIUnlockGridDisplay _UnlockGridDisplay;
	[SerializeField] private NGUIPlayerLevelBone _SlidableBonePrefab = null;
	[SerializeField] private UIButton _NextButton;
	[SerializeField] private UIWidget _NextButtonTutorialFinger;
	[SerializeField] private GameObject _DescriptionTextBG;
	[SerializeField] private UILabel _DescriptionText;
	[SerializeField] private UILabel _DescriptionTitle;
	private NGUIPlayerLevelBone _SlidingBone = null;
	/// <summary>
	/// Difficulty slot currently being swapped by ShowNewMissionsActivating.
	/// </summary>
	private int _MissionSlideIndex;
	/// <summary>
	/// Captured by SlideMissionDisplayOut and reused by SlideMissionDisplayIn, so a slide in must
	/// follow a slide out to land at the right spot.
	/// </summary>
	private Vector3 _MissionSlideRootPosition;
	private Vector3 _PlayerLevelDisplayRootPosition;
	private Vector3 _UnlockGridDisplayRootPosition;
	/// <summary>
	/// The single pending Next action; null means presses do nothing.
	/// </summary>
	private Action _OnNext = null;
	/// <summary>
	/// Set by SetClickedNext and polled each frame by ShowLevelUp while it waits for the player.
	/// </summary>
	private bool _HasClickedNext = false;
	/// <summary>
	/// Guards the description tweens so show and hide only run on an actual state change.
	/// </summary>
	private bool _IsDescriptionShown;
	
	/// <summary>
	/// Indexed by mission difficulty slot, in the same order as the replacers.
	/// </summary>
	protected List<NGUIMissionDisplay> _MissionDisplays = new List<NGUIMissionDisplay>();
	/// <summary>
	/// -1 means no mission is currently being tallied.
	/// </summary>
	private int _CompletedMissionIndex = -1;
	/// <summary>
	/// Per slot, how many XP bones have been moved for the mission being shown, which is also the
	/// index of the next bone to take. Slot indices must stay below 3.
	/// </summary>
	private int[] _XPAlreadyAwardedForThisMission = new int[3];
	
	[Header("Audio")]
	[SerializeField] private AudioClip _BoneSlideAudioClip;
	[SerializeField] private AudioClip _LevelUpClip;
	[SerializeField] private AudioClip _NewLevelSlideClip;
	[SerializeField] private AudioClip _LevelBonusSlideInClip;
	[SerializeField] private AudioClip _LevelBonusSlideOutClip;
	[SerializeField] private AudioClip _OldMissionSlideOut;
	[SerializeField] private AudioClip _NewMissionSlideIn;
	
	/// <summary>
	/// Non-null while a completion sequence is running; Update only searches for completed missions
	/// when it is null.
	/// </summary>
	private Mission _CompletedMission { get; set;}
	
	[Header("Timing")]
	[SerializeField] private float _BoneSlideDuration = 0.35f;
	[SerializeField] private float _DelayAfterTransitionIn = 0.5f;
	[SerializeField] private float _DelayBeforeBonusDisplay = 1f;
	[SerializeField] private float _DelayBeforeLevelUp = 0.3f;
	[SerializeField] private float _DelayBeforeNewTitle = 0.2f;
	[SerializeField] private float _DelayBetweenAddingXP = 0.25f;
	[SerializeField] private float _DelayBetweenMissionSlides = 0.25f;
	[SerializeField] private float _LevelBonusSlideDuration = 0.25f;
	[SerializeField] private float _LevelSlideInDuration = 0.25f;
	[SerializeField] private float _LevelUpMessageGrowDuration = 0.7f;
	[SerializeField] private float _MissionSlideDuration = 0.25f;
	[SerializeField] private float _NewTitleShrinkDuration = 0.5f;
	[SerializeField] private float _TitleSlideOutDuration = 0.25f;
	[SerializeField] private float _PreLockBreakDuration = 0.5f;
	
	
	
	public void Start()
	{
		InitBaseMenu();
		GameClock.Instance.IsPaused = false;
		ActiveMissionData[] inActiveMissions = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData;
		// Slots past the end of the active mission array still get a display, but it is not
		// initialised.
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
				}
				else
				{
					// An empty slot is cleared in the tracker for difficulty i and its display is
					// initialised empty.
					PersistentPlayerData.Instance.MissionDataTracker.ClearMissionOfDifficulty((MissionDifficulty)i);
					lMissionDisplay.Init(null, false);
				}
			}
		}
		
		_PlayerLevelDisplay = _PlayerLevelDisplayReplacer.ReplaceAndNuke().GetComponent<NGUIPlayerLevelDisplay>();
		_UnlockGridDisplay = _UnlockGridDisplayReplacer.ReplaceAndNuke().GetComponent<NGUIUnlockGridDisplay>();
		// Kept hidden until a level-up slides it in.
		_UnlockGridDisplay.gameObject.SetActive(false);
		SharedUI.Instance.EnsureLoaded();
		TileUniverse.Instance.EnsureLoaded();
		
		if (LocalizationManager.Instance.IsAsian)
		{
			AdjustForAsian();
		}
		
		SetSkipVisible(true);
		

		
		// Forcing the flag to true makes HideDescription actually run, so the panel slides off and
		// is deactivated when its tween finishes.
		_IsDescriptionShown = true;
		HideDescription();
		
		// Arms Next immediately; if a completed mission is found, SetupForCompletedMissionIndex
		// hides the button again.
		StartWaitingForNextForNextScreen();
	}

	private void AdjustForAsian()
	{
	}

	/// <summary>
	/// Linear scan from the given slot for the first non-null, complete mission; returns -1 if
	/// there is none. Example: slots [complete, null, complete] scanned from 1 return 2.
	/// </summary>
	private int GetNextCompletedMissionIndex(int inStartLookingIndex)
	{
		for(int i = inStartLookingIndex; i < PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData.Length; ++i)
		{
			ActiveMissionData lActiveMission = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData[i];
			if (lActiveMission != null && lActiveMission.IsComplete())
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Hides Next, which also drops its pending action, and hides the skip controls, so the player
	/// cannot leave mid-tally. The slot's award counter restarts at 0.
	/// </summary>
	private void SetupForCompletedMissionIndex(int inMissionIndex)
	{
		_CompletedMissionIndex = inMissionIndex;
		_CompletedMission = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData[inMissionIndex].Mission;
		_XPAlreadyAwardedForThisMission[inMissionIndex] = 0;
		HideNextButton();
		SetSkipVisible(false);
	}

	public virtual void CheckForCompletedMissions()
	{
		int lCompleteMissionIndex = GetNextCompletedMissionIndex(0);
		if (lCompleteMissionIndex != -1)
		{
			SetupForCompletedMissionIndex(lCompleteMissionIndex);
		}
		// Because Update only calls this while _CompletedMission is null, the coroutine starts
		// only when a completed mission was just found.
		if (_CompletedMission != null)
		{
			StartCoroutine(ShowSingleCompletedMission());
		}
	}
	
	/// <summary>
	/// Normally returns the first completed slot. At player level index 0 or 1 with fewer than 3
	/// active missions, it instead returns the active count to fill the next empty slot, so level 1
	/// with 2 active missions gives 2. The caller keeps looping until this returns -1.
	/// </summary>
	private int GetNextMissionDifficultyIndexToActivate()
	{
		int lResult = GetNextCompletedMissionIndex(0);
		
		if (PersistentPlayerData.Instance.PlayerLevelIndex <= 1)
		{
			int lActiveMissionCount = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionCount;
			if(lActiveMissionCount < 3)
			{
				lResult = lActiveMissionCount;
			}
		}

		return lResult;
	}
	
	/// <summary>
	/// The bone leaves the mission display at the index of bones already awarded (0, 1, 2…). It
	/// lands on the level display at the current XPThisLevel, the next empty slot. A new bone
	/// instance, parented to the menu, is tweened between those two transforms, and the caller
	/// destroys it after the same duration.
	/// </summary>
	private void StartSlidingBone(PlayerLevel inPlayerLevel)
	{
		UIAudioManager.Instance.PlayUIAudio(_BoneSlideAudioClip);
		
		// The display is looked up by the mission's difficulty, while the counter uses the slot
		// index.
		NGUIMissionDisplay lMissionDisplay = _MissionDisplays[(int)_CompletedMission.Difficulty];
		int lBoneIndex = _XPAlreadyAwardedForThisMission[_CompletedMissionIndex];
		Transform lBoneStart = lMissionDisplay.GetBoneTransform(lBoneIndex);
		lMissionDisplay.HideBone(lBoneIndex);
		Transform lBoneStop = _PlayerLevelDisplay.GetBoneTransform(PersistentPlayerData.Instance.XPThisLevel);
		
		_SlidingBone = ((GameObject)UnityEngine.Object.Instantiate(_SlidableBonePrefab.gameObject)).GetComponent<NGUIPlayerLevelBone>();
		_SlidingBone.transform.parent = transform;
		_SlidingBone.SetStatus(true, false);
		
		TweenTransform lTween = _SlidingBone.GetComponent<TweenTransform>();
		lTween.from = lBoneStart;
		lTween.to = lBoneStop;
		lTween.duration = _BoneSlideDuration;
	}
	
	/// <summary>
	/// Records the display's resting position, then eases it 1024 units to the left.
	/// </summary>
	private void SlideMissionDisplayOut(int inMissionIndex)
	{
		UIAudioManager.Instance.PlayUIAudio(_OldMissionSlideOut);

		NGUIMissionDisplay lMissionDisplay = _MissionDisplays[inMissionIndex];
		_MissionSlideRootPosition = lMissionDisplay.transform.localPosition;
		TweenPosition lTweenPosition = UITweener.Begin<TweenPosition>(lMissionDisplay.gameObject, _MissionSlideDuration);
		lTweenPosition.ignoreTimeScale = false;
		lTweenPosition.from = _MissionSlideRootPosition;
		lTweenPosition.to = _MissionSlideRootPosition - new Vector3(1024f, 0f, 0f);
		lTweenPosition.method = UITweener.Method.EaseIn;
	}
	
	/// <summary>
	/// Eases the display from 1024 units right of the recorded resting position back onto it.
	/// </summary>
	private void SlideMissionDisplayIn(int inMissionIndex)
	{
		UIAudioManager.Instance.PlayUIAudio(_NewMissionSlideIn);

		NGUIMissionDisplay lMissionDisplay = _MissionDisplays[inMissionIndex];
		TweenPosition lTweenPosition = UITweener.Begin<TweenPosition>(lMissionDisplay.gameObject, _MissionSlideDuration);
		lTweenPosition.ignoreTimeScale = false;
		lTweenPosition.from = _MissionSlideRootPosition + new Vector3(1024f, 0f, 0f); ;
		lTweenPosition.to = _MissionSlideRootPosition;
		lTweenPosition.method = UITweener.Method.EaseOut;
	}
	
	public override void Update()
	{
		base.Update();
		
		if (_CompletedMission == null)
		{
			CheckForCompletedMissions();
		}
	}
	
	/// <summary>
	/// For each completed mission in ascending slot order, moves one XP per bone until the counter
	/// reaches the mission's Value. Example: Value 3, XPToComplete 5, XPThisLevel 3: the first bone
	/// gives XP 4 and brightens bone 3; the second reaches 5 and triggers ShowLevelUp.
	/// </summary>
	private IEnumerator ShowSingleCompletedMission()
	{
		while(true)
		{
			yield return new WaitForSeconds(_DelayAfterTransitionIn);
			
			while(_XPAlreadyAwardedForThisMission[_CompletedMissionIndex] < _CompletedMission.Value)
			{
				// Looked up on every bone, so bones after a level-up are measured against the new
				// level.
				PlayerLevel lPlayerLevel = PlayerLevelManager.Instance.Levels[PersistentPlayerData.Instance.PlayerLevelIndex];
				
				// start the slide
				StartSlidingBone(lPlayerLevel);
				
				_XPAlreadyAwardedForThisMission[_CompletedMissionIndex]++;
				
				// wait for bone to slide
				yield return new WaitForSeconds(_BoneSlideDuration);
				// The bone is destroyed after waiting the same time its tween runs, so it vanishes
				// on arrival.
				UnityEngine.Object.Destroy(_SlidingBone.gameObject);
				
				// Bone has arrived, actually tally the bonus
				PersistentPlayerData.Instance.AddXP(1);
				int lCurrentXP = PersistentPlayerData.Instance.XPThisLevel; 
				// XP now includes the bone just added, so its slot is XP - 1; XP 4 brightens bone
				// index 3.
				_PlayerLevelDisplay.BrightenBone(lCurrentXP - 1);
				
				// see if one more was enough to ding a level up
				if (lCurrentXP >= lPlayerLevel.XPToComplete)
				{
					yield return new WaitForSeconds(_DelayBeforeLevelUp);
					UIAudioManager.Instance.PlayUIAudio(_LevelUpClip);
					yield return StartCoroutine(ShowLevelUp());
				}
				else
				{
					yield return new WaitForSeconds(_DelayBetweenAddingXP);
				}
			}
			
			// The search resumes after the current slot, so each completed slot is tallied once
			// per run. When none remain, the index is reset and flow moves on to activating new
			// missions.
			int lNextCompletedMissionIndex = GetNextCompletedMissionIndex(_CompletedMissionIndex + 1);
			if (lNextCompletedMissionIndex != -1)
			{
				SetupForCompletedMissionIndex(lNextCompletedMissionIndex);
			}
			else
			{
				_CompletedMissionIndex = -1;
				break;
			}
		}
		
		yield return StartCoroutine(ShowNewMissionsActivating());
	}
	
	/// <summary>
	/// For each slot reported by GetNextMissionDifficultyIndexToActivate, slides the display out,
	/// picks a mission and activates it (or clears the slot), re-initialises the display and slides
	/// it back in. Saves once at the end if anything changed, then ends the sequence so Update can
	/// poll again.
	/// </summary>
	private IEnumerator ShowNewMissionsActivating()
	{
		yield return new WaitForSeconds(_DelayBeforeNewTitle);
		bool lShouldSave = false;
		
		yield return new WaitForSeconds(1f);

		while(true)
		{
			_MissionSlideIndex = GetNextMissionDifficultyIndexToActivate();
			Mission newMission = null;
			if (_MissionSlideIndex > -1)
			{
				MissionDifficulty lMissionDifficulty = (MissionDifficulty)_MissionSlideIndex;
				// An existing mission is replaced by the next one of the same difficulty; an empty
				// slot gets the first mission of that difficulty.
				if (PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData[_MissionSlideIndex] != null)
				{
					SlideMissionDisplayOut(_MissionSlideIndex);

					// wait for mission to slide
					yield return new WaitForSeconds(_MissionSlideDuration);
					
					Mission lOldMission = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData[_MissionSlideIndex].Mission;
					newMission = PersistentPlayerData.Instance.MissionDataTracker.GetNextMissionOfSameDifficulty(lOldMission);
				}
				else
				{
					// Bring it on back
					SlideMissionDisplayOut(_MissionSlideIndex);
					
					// wait for mission to slide
					yield return new WaitForSeconds(_MissionSlideDuration);
					newMission = MissionManager.Instance.GetFirstMissionOfDifficulty(lMissionDifficulty);
				}
				
				// With no mission available, the slot is cleared and its display is initialised
				// empty.
				if (newMission != null)
				{
					PersistentPlayerData.Instance.MissionDataTracker.ActivateNewMission(newMission);
				}
				else
				{
					PersistentPlayerData.Instance.MissionDataTracker.ClearMissionOfDifficulty(lMissionDifficulty);
				}
				
				_MissionDisplays[_MissionSlideIndex].Init(newMission, false);
				// The new mission starts with no bones awarded.
				_XPAlreadyAwardedForThisMission[_MissionSlideIndex] = 0;
				lShouldSave = true;
				
				SlideMissionDisplayIn(_MissionSlideIndex);
				yield return new WaitForSeconds(_MissionSlideDuration);
				
				yield return new WaitForSeconds(_DelayBetweenMissionSlides);
			}
			else
			{
				break;
			}
		}
		
		// Only one save, and only if at least one slot was changed.
		if (lShouldSave)
		{
			PersistentPlayerData.Instance.Save();
		}
		
		yield return new WaitForSeconds(_LevelSlideInDuration);
		
		// at this point, we can allow the user to reset the mission stuff and start over
		_CompletedMission = null;
		SetSkipVisible(true);
		StartWaitingForNextForNextScreen();
	}

	/// <summary>
	/// Until the initial tutorial is passed, Next goes to the main menu's shop; after that it opens
	/// the wrap-up menu.
	/// </summary>
	private void StartWaitingForNextForNextScreen()
	{
		if (!PersistentPlayerData.Instance.HasPassedInitialTutorial)
		{
			StartWaitingForNext(FirstTimeNext);
		}
		else
		{
			StartWaitingForNext(GoToWrapUp);
		}
	}
	
	/// <summary>
	/// Stores the resting position for SlidePlayerLevelDisplayIn, then eases the display 1024 units
	/// left.
	/// </summary>
	private void SlidePlayerLevelDisplayOut()
	{
		_PlayerLevelDisplayRootPosition = _PlayerLevelDisplay.transform.localPosition;
		TweenPosition lTweenPosition = UITweener.Begin<TweenPosition>(_PlayerLevelDisplay.gameObject, _TitleSlideOutDuration);
		lTweenPosition.ignoreTimeScale = false;
		lTweenPosition.from = _PlayerLevelDisplayRootPosition;
		lTweenPosition.to = _PlayerLevelDisplayRootPosition - new Vector3(1024f, 0f, 0f);
		lTweenPosition.method = UITweener.Method.EaseIn;
	}
	
	/// <summary>
	/// Refreshes the display to the current level before it slides back in from the right.
	/// </summary>
	private void SlidePlayerLevelDisplayIn()
	{
		_PlayerLevelDisplay.UpdateToCurrentLevel();
		TweenPosition lTweenPosition = UITweener.Begin<TweenPosition>(_PlayerLevelDisplay.gameObject, _LevelBonusSlideDuration);
		lTweenPosition.ignoreTimeScale = false;
		lTweenPosition.from = _PlayerLevelDisplayRootPosition + new Vector3(1024f, 0f, 0f);
		lTweenPosition.to = _PlayerLevelDisplayRootPosition;
		lTweenPosition.method = UITweener.Method.EaseOut;
	}
	
	/// <summary>
	/// Fills the grid with the finished level's unlocks, then tweens it in from 1024 units right.
	/// It is placed at the start point before activation so that it appears off-screen.
	/// </summary>
	private void SlideInUnlockGridDisplay(PlayerLevel inPlayerLevel)
	{
		_UnlockGridDisplay.InitForLevel(inPlayerLevel, this, _NextButton.gameObject);
		_UnlockGridDisplayRootPosition = _UnlockGridDisplay.transform.localPosition;
		UIAudioManager.Instance.PlayUIAudio(_LevelBonusSlideInClip);
		TweenPosition lTweenPosition = UITweener.Begin<TweenPosition>(_UnlockGridDisplay.gameObject, _LevelBonusSlideDuration);
		lTweenPosition.ignoreTimeScale = false;
		lTweenPosition.from = _UnlockGridDisplayRootPosition + new Vector3(1024f, 0f, 0f);
		lTweenPosition.to = _UnlockGridDisplayRootPosition;
		lTweenPosition.method = UITweener.Method.EaseOut;
		_UnlockGridDisplay.transform.localPosition = _UnlockGridDisplayRootPosition + new Vector3(1024f, 0f, 0f);
		_UnlockGridDisplay.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Eases the grid 1024 units left of its recorded resting position.
	/// </summary>
	private void SlideOutUnlockGridDisplay()
	{
		UIAudioManager.Instance.PlayUIAudio(_LevelBonusSlideOutClip);
		TweenPosition lTweenPosition = UITweener.Begin<TweenPosition>(_UnlockGridDisplay.gameObject, _LevelSlideInDuration);
		lTweenPosition.ignoreTimeScale = false;
		lTweenPosition.from = _UnlockGridDisplayRootPosition;
		lTweenPosition.to = _UnlockGridDisplayRootPosition - new Vector3(1024f, 0f, 0f);
		lTweenPosition.method = UITweener.Method.EaseIn;		
	}
	
	
	private void FirstTimeNext()
	{
		PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Shop;
		Application.LoadLevel("MainMenu");
	}
	
	
	/// <summary>
	/// Grows the level display, shows the next level's name, increments the level, and grants the
	/// old level's items and currency. It then slides in and breaks the locks on the unlock grid,
	/// waits for Next, and swaps in the refreshed level display. The old level is captured before
	/// IncrementLevel so the rewards come from the level just finished.
	/// </summary>
	private IEnumerator ShowLevelUp()
	{
		yield return new WaitForSeconds(_DelayBeforeNewTitle);
		
		PlayerLevel lOldPlayerLevel = PlayerLevelManager.Instance.Levels[PersistentPlayerData.Instance.PlayerLevelIndex];
		
		// Make the level grow
		_PlayerLevelDisplay.GrowLevelUp(_LevelUpMessageGrowDuration);
		yield return new WaitForSeconds(_LevelUpMessageGrowDuration);

		yield return new WaitForSeconds(_DelayBeforeNewTitle);
		
		// Change the title to the next level
		int lNextLevelIndex = PersistentPlayerData.Instance.PlayerLevelIndex + 1;
		// Past the last level the title falls back to "COMING SOON"; with 10 levels and current
		// index 9, index 10 is out of range.
		string lNewTitle = (lNextLevelIndex < PlayerLevelManager.Instance.Levels.Count) ? PlayerLevelManager.Instance.Levels[lNextLevelIndex].Name : "COMING SOON";
		lNewTitle = LM.Localize(lNewTitle);
		_PlayerLevelDisplay.ShowNewLevelName(_NewTitleShrinkDuration, lNewTitle);
		yield return new WaitForSeconds(_NewTitleShrinkDuration);

		// increment the player level
		PersistentPlayerData.Instance.IncrementLevel();

		// Time for the bonus
		yield return new WaitForSeconds(_DelayBeforeBonusDisplay);
		
		// Unlock Items
		ItemUtils.UnlockItems(lOldPlayerLevel.ItemsUnlockedOnCompletion);
		PersistentPlayerData.Instance.PlayerBank.AddCurrency(lOldPlayerLevel.CurrencyCollection);
		
		// Slide in the unlock grid
		SlideInUnlockGridDisplay(lOldPlayerLevel);
		yield return new WaitForSeconds(_LevelBonusSlideDuration);
		
		// Break the locks on the unlock grid
		yield return new WaitForSeconds(_PreLockBreakDuration);
		yield return StartCoroutine(_UnlockGridDisplay.BreakLocks());
		
		if (!PersistentPlayerData.Instance.HasPassedInitialTutorial)
		{
			_NextButtonTutorialFinger.gameObject.SetActive(true);
		}
		// Next is temporarily bound to SetClickedNext, and this loop checks the flag once per
		// frame.
		StartWaitingForNext(SetClickedNext);
		while(!_HasClickedNext)
		{
			yield return null;
		}
		
		SlideOutUnlockGridDisplay();
		SlidePlayerLevelDisplayOut();
		yield return new WaitForSeconds(_TitleSlideOutDuration);
		
		UIAudioManager.Instance.PlayUIAudio(_NewLevelSlideClip);
		SlidePlayerLevelDisplayIn();
		yield return new WaitForSeconds(_LevelSlideInDuration);
	}

	/// <summary>
	/// Clearing _OnNext means presses made while the button is hidden do nothing.
	/// </summary>
	public virtual void HideNextButton()
	{
		_NextButton.gameObject.SetActive(false);
		_OnNext = null;
	}
	
	/// <summary>
	/// Does nothing if no button is assigned; otherwise it resets the click flag and replaces any
	/// pending action.
	/// </summary>
	public void StartWaitingForNext(Action inOnNext)
	{
		if (_NextButton != null)
		{
			_HasClickedNext = false;
			_OnNext = inOnNext;
			_NextButton.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// The action is cleared before it runs, so repeated presses run it once and the callback can
	/// arm a new action itself.
	/// </summary>
	public void HandleNextPushed()
	{
		if (_OnNext != null)
		{
			Action lOnNext = _OnNext;
			_OnNext = null;
			lOnNext();
		}
	}
	
	/// <summary>
	/// Ends the level-up wait in ShowLevelUp and slides away any shown description.
	/// </summary>
	private void SetClickedNext()
	{
		_HasClickedNext = true;
		_NextButton.gameObject.SetActive(false);
		HideDescription();
	}
	
	private void GoToWrapUp()
	{
		MenuManager.Instance.PushMenu("NGUI WrapUp Menu", MenuTransitionType.ScrollInFromRight);
	}
	
	/// <summary>
	/// Applies to every created mission display.
	/// </summary>
	private void SetSkipVisible(bool inIsVisible)
	{
		for(int i = 0, limit = _MissionDisplays.Count; i < limit; ++i)
		{
			_MissionDisplays[i].SetSkipVisible(inIsVisible);
		}
	}
	
	/// <summary>
	/// Fills the labels and slides the panel in if it is hidden.
	/// </summary>
	public void SetDescription(string inTitle, string inDescription)
	{
		_DescriptionTitle.text = inTitle;
		_DescriptionText.text = inDescription;
		
		ShowDescription();
	}
	
	/// <summary>
	/// Tweens x from 1024 to 0 and keeps the current y. It clears finished callbacks, such as the
	/// deactivation added by HideDescription, so they don't hide the panel after it shows.
	/// </summary>
	private void ShowDescription()
	{
		if (_IsDescriptionShown == false)
		{
			_DescriptionTextBG.SetActive(true);
			TweenPosition lTween = UITweener.Begin<TweenPosition>(_DescriptionTextBG, 0.2f);
			lTween.ignoreTimeScale = false;
			lTween.from = new Vector3(1024f, lTween.value.y);
			lTween.to = new Vector3(0f, lTween.value.y);
			lTween.method = UITweener.Method.EaseIn;
			lTween.onFinished.Clear();
			
			_IsDescriptionShown = true;
		}
	}
	
	/// <summary>
	/// Tweens x from 0 to 1024, then deactivates the panel when the tween finishes.
	/// </summary>
	public void HideDescription()
	{
		if (_IsDescriptionShown)
		{
			TweenPosition lTween = UITweener.Begin<TweenPosition>(_DescriptionTextBG, 0.2f);
			lTween.ignoreTimeScale = false;
			lTween.from = new Vector3(0f, lTween.value.y);
			lTween.to = new Vector3(1024f, lTween.value.y);
			lTween.method = UITweener.Method.EaseIn;
			lTween.AddOnFinished(new EventDelegate.Callback(SetDescriptionInactive));
			_IsDescriptionShown = false;
		}
	}
	
	private void SetDescriptionInactive()
	{
		_DescriptionTextBG.SetActive(false);
	}
}
