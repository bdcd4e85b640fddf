using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/** Controls the tutorial path overlay and inserting the tutorial monsters as needed. */
public class Tutorial : MonoBehaviour
{
	[System.Serializable]
	class Stage
	{
		public GameObject GroupPrefab;
		public string ActivatedPopupKey;
		public string FailedPopupKey;
		public int ComboCountRequired;
		public GameObject ComboRewardPrefabRequired;
		public StageAdvanceStyle StageAdvanceStyle;
		public bool ShouldPlayerIdle;
		public bool ShouldAllowComboEvenIfFailed;
		public string HandAnimation  = string.Empty;
		public float DelayAtStartOfStage = 1.0f;
		public float TimeRequiredToKillAllTargets = 3.0f;

		/// <summary>
		/// Only the three combo styles react to combos. MultiShot, Automatic and FromConfirmation
		/// stages ignore them.
		/// </summary>
		public bool CaresAboutCombos { get { return StageAdvanceStyle == StageAdvanceStyle.FromCombo || StageAdvanceStyle == StageAdvanceStyle.FromComboButAbortOnFail || StageAdvanceStyle == StageAdvanceStyle.FromComboButIgnoreFail; } }
		/// <summary>
		/// The combo must reach ComboCountRequired. If a reward prefab is also set, the combo entry
		/// must exist and give that exact prefab. Example: required 3 with no prefab, so a 4-hit
		/// combo passes; with a prefab set, a null entry always fails.
		/// </summary>
		public bool IsSatisfiedByCombo(Combo inCombo, ComboTable.ComboEntry inComboEntry)
		{
			return inCombo.Count >= ComboCountRequired && // Do they have the right size combo?
				 (ComboRewardPrefabRequired == null || // Check to see if a specific type of combo is required (like a fire or heart combo.)
				(inComboEntry != null && ComboRewardPrefabRequired == inComboEntry.ComboRewardPrefab)); // The combo entry must give the required reward.
		}
	}

	/// <summary>
	/// Order matters: IsShowingHand treats every state from Visible onward as showing.
	/// </summary>
	public enum HandState
	{
		Invisible,
		Visible,
		DrawingPath,
		DrawingSecondaryPath
	}
	
	public enum StageAdvanceStyle
	{
		FromCombo,				// Player needs to make a combo to proceed.
		FromComboButIgnoreFail,	// Player needs to make a combo, but failing doesn't waste the tutorial session.
		FromConfirmation,		// Player needs to tap the confirmation button on a popup (a la training ground).
		Automatic,				// Automatically proceed to the next stage.
		FromComboButAbortOnFail,// Player needs to make a combo, but will be exited from the tutorial gracefully.
		MultiShot,				// Player needs to kill all tracked targets quickly enough.
	}
	
	public TutorialStage TutorialStageToSetOnCompletion;

	private float _TutorialBoxTimeStart;
	private NGUIPopupMenu _CurrentPopup;
	
	[SerializeField]
	private GameObject _PathHand;
	
	[SerializeField]
	private List<Stage> _TutorialStages = new List<Stage>();
	/// <summary>
	/// -1 means no stage is active yet, so the first activation never counts as a retry.
	/// </summary>
	private int _CurrentStageIndex = -1;
	
	private float _CachedScore;
	private int _CachedCoinCount;
	
	private Stage _CurrentStage;
	private GameObject _ActiveGroup;
	
	private Player _Player;
	
	private HandState _StateOfHand;
	
	private AxePath _AxePath;
	private AxePath _SecondaryAxePath;
	
	private bool _HasPlayerCockedAxe;
	private bool _ShouldSlideOutPopupWhenCocked;
	
	public HandState StateOfHand
	{
		get { return _StateOfHand; } 
		set
		{
			_StateOfHand = value;
			if (NGUIGameHUD.Instance != null)
			{
				if (value == HandState.Invisible)
				{
					NGUIGameHUD.Instance.SetPointingFingerVisible(false);
					// Also moves the finger far off screen so no stale position shows if it
					// becomes visible before TutorialHand updates it.
					NGUIGameHUD.Instance.SetPointingFingerViewSpacePosition(-10000f * Vector3.one);
				}
				else
				{
					NGUIGameHUD.Instance.SetPointingFingerVisible(true);
				}
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		transform.localPosition = Vector3.zero;
		
		_Player = MaxAxeGame.Instance.Player;
		
		_AxePath = ((GameObject)GameObject.Instantiate(_Player.AxePathPrefab)).GetComponent<AxePath>();
		_AxePath.InitForPlayer(_Player);
		_AxePath.transform.parent = transform;
		_AxePath.transform.localPosition = Vector3.zero;
		
		_SecondaryAxePath = ((GameObject)GameObject.Instantiate(_Player.AxePathPrefab)).GetComponent<AxePath>();
		_SecondaryAxePath.InitForPlayer(_Player);
		_SecondaryAxePath.transform.parent = transform;
		_SecondaryAxePath.transform.localPosition = Vector3.zero;
		
		_Player.OnComboEnded = HandlePlayerComboEnded;
		
		StartCoroutine(ActivateTutorialStage(0));
	}
	
	void OnDestroy()
	{
		if (_Player != null)
		{
			// A freshly built delegate for the same method on this instance compares equal, so the
			// callback is cleared only if it still points here.
			if (_Player.OnComboEnded == new ComboEndedDelegate(HandlePlayerComboEnded))
			{
				_Player.OnComboEnded = null;
			}
		}
	}
	
	void AdvanceTutorialStage()
	{
		int nextStageIndex = _CurrentStageIndex + 1;
		if (nextStageIndex < _TutorialStages.Count)
		{
			StartCoroutine(ActivateTutorialStage(nextStageIndex));
		}
		else
		{
			// Enum values compare by number, so the saved tutorial stage only ever moves forward.
			if (TutorialStageToSetOnCompletion > PersistentPlayerData.Instance.TutorialStage)
			{
				PersistentPlayerData.Instance.TutorialStage = TutorialStageToSetOnCompletion;
			}
			EndTutorial();
		}
	}
	
	void ReplayTutorialStage()
	{
		StartCoroutine(ActivateTutorialStage(_CurrentStageIndex));
	}

	public void SpawnCurrentGroup()
	{
		// Destroying the previous group keeps retries from stacking monster groups.
		if (_ActiveGroup != null)
		{
			GameObject.Destroy(_ActiveGroup);
		}
		if (_CurrentStage.GroupPrefab != null)
		{
			_ActiveGroup = (GameObject)GameObject.Instantiate(_CurrentStage.GroupPrefab);
			// Parented beside the tutorial rather than under it, so the group outlives the Destroy
			// in EndTutorial.
			_ActiveGroup.transform.parent = transform.parent;
			_ActiveGroup.transform.localPosition = Vector3.zero;
		}
	}
	
	IEnumerator ActivateTutorialStage(int inIndex)
	{
		int oldStageIndex = _CurrentStageIndex;
		
		_CurrentStage = _TutorialStages[inIndex];
		_CurrentStageIndex = inIndex;
		
		if(_CurrentStage.ShouldPlayerIdle)
		{
			_Player.GoIdle();
		}
		else
		{
			_Player.StopIdle();
		}
		
		// Replays pass the current index again, which is what makes this a retry.
		bool isRetry = oldStageIndex == _CurrentStageIndex;
		if (isRetry)
		{
			// Restores the stage-start score and gold so a failed attempt's gains are discarded.
			_Player.ForceScoreAndCoinCount(_CachedScore, _CachedCoinCount);
		}
		
		// Snapshot taken after any restore, so every retry rewinds to the same values.
		_CachedScore = _Player.Score;
		_CachedCoinCount = _Player.CurrencyBank.GetCurrentValue(CurrencyType.Gold);
		
		// Later stages wait before spawning. The first stage spawns first and then waits, so its
		// group is visible during the pause.
		if (isRetry || inIndex > 0)
		{
			// wait a little for the player to kill any last monsters.
			yield return new WaitForSeconds(_CurrentStage.DelayAtStartOfStage);
		}
						
		SpawnCurrentGroup();
		
		if (!isRetry && inIndex == 0)
		{
			// Give the player a moment to see the first monster group.
			yield return new WaitForSeconds(_CurrentStage.DelayAtStartOfStage);
		}
		
		string popupKey = isRetry ? _CurrentStage.FailedPopupKey : _CurrentStage.ActivatedPopupKey;
		// Example: stage 2 retried gives "<level>.2.retry". A first attempt leaves a trailing dot.
		string tutorialStageDescriptor = string.Format("{0}.{1}.{2}", Application.loadedLevelName, inIndex, isRetry ? "retry" : string.Empty);
		// Track when the tutorial stage is activated
		Analytics.Instance.SendEvent("Activate Tutorial Stage", "Stage", tutorialStageDescriptor, "Level", PersistentPlayerData.Instance.PlayerLevelNum);
		
		// Popup phase:
		// Check to see if their is a popup preceding this stage.
		PopupParams popupParams = TutorialTextManager.Instance.GetPopupParams(popupKey);
		// If this is the type of stage where we display popups as a confirmation, then we need to pause and display the confirmation popup before going
		// to the next step.
		if (_CurrentStage.StageAdvanceStyle == StageAdvanceStyle.FromConfirmation)
		{
			// A confirmation stage advances only through HandleTutorialConfirm. With no popup
			// params nothing here moves it on.
			if (popupParams != null)
			{	
				// Track tutorial box start
				_TutorialBoxTimeStart = Time.realtimeSinceStartup;
				ShowPopup(popupParams, (inChoiceIndex, inPopupMenu) => HandleTutorialConfirm(popupKey, inChoiceIndex, inPopupMenu));
				_ShouldSlideOutPopupWhenCocked = false;
			}
		}
		else
		{
			// Otherwise, display the popup to teach the player something without pausing. The popup is transient and disappears when the player
			// cocks the axe.
			if (popupParams != null)
			{
				// Turned back on only in EndTutorial.
				_Player.IsCombat101Enabled = false;
				ShowPopup(popupParams, null);
				_ShouldSlideOutPopupWhenCocked = true;
			}
			if (_PathHand != null)
			{
				// Blocks cocking during the half-second lead-in before the hand animation. For
				// Automatic stages the block stays set until a later stage or EndTutorial clears
				// it.
				_Player.IsCockBlocked = true;
				_HasPlayerCockedAxe = false;
				yield return new WaitForSeconds(0.5f);
				PlayCurrentStageHandAnimation();
			}
			
			if (_CurrentStage.StageAdvanceStyle == StageAdvanceStyle.Automatic)
			{
				// Just advance onto the next tutorial stage immediately if this is a popup-less stage, no confirmation required.
				AdvanceTutorialStage();
			}
			else
			{
				_Player.IsCockBlocked = false;
			}
		}
	}

	public void HandleAllTrackedTargetsKilled(float inTimeToKillAllTargets)
	{
		if(_CurrentStage.StageAdvanceStyle == StageAdvanceStyle.MultiShot)
		{
			// The limit is inclusive: with 3.0, a 3.0 s clear advances and 3.1 s replays.
			if(inTimeToKillAllTargets <= _CurrentStage.TimeRequiredToKillAllTargets)
			{
				AdvanceTutorialStage();
			}
			else
			{
				Debug.Log("Uhoh, going to replay cuz you failed");
				ReplayTutorialStage();
			}
		}
	}
	
	public bool HandlePlayerComboEnded(Combo inCombo, ComboTable.ComboEntry inComboEntry)
	{
		// Re-arms the cock detection in Update for the next swing.
		_HasPlayerCockedAxe = false;
		
		if (_CurrentStage.CaresAboutCombos)
		{
			bool isStageAdvancing = _CurrentStage.IsSatisfiedByCombo(inCombo, inComboEntry);
			
			if (isStageAdvancing)
			{
				AdvanceTutorialStage();
			}
			else
			{
				// On failure, abort styles end the tutorial, IgnoreFail leaves the stage running,
				// and FromCombo replays it.
				switch (_CurrentStage.StageAdvanceStyle)
				{
				case StageAdvanceStyle.FromComboButAbortOnFail:
					EndTutorial();
					break;
				case StageAdvanceStyle.FromComboButIgnoreFail:
					break;
				default:
					ReplayTutorialStage();
					break;
				}
			}
			// The result is false only when the combo fell short and ShouldAllowComboEvenIfFailed
			// is off.
			return isStageAdvancing || _CurrentStage.ShouldAllowComboEvenIfFailed;
		}
		return true;
	}
	
	private void PlayCurrentStageHandAnimation()
	{
		HidePath();
		Animation animComponent = _PathHand.animation;
		string anim_name = _CurrentStage.HandAnimation;
		if (!string.IsNullOrEmpty(anim_name))
		{
			animComponent.Play(anim_name);
			// Rewinding to 0 and sampling snaps the hand to the first frame immediately, before
			// the next animation update.
			animComponent[anim_name].time = 0f;
			animComponent[anim_name].enabled = true;
			animComponent[anim_name].wrapMode = WrapMode.Loop;
			animComponent.Sample();
			
			StartShowingHand();
		}
	}
	
	void HandleTutorialConfirm(string inPopupKey, int inChoiceIndex, NGUIPopupMenu inPopupMenu)
	{
		float tutorialBoxDuration = Time.realtimeSinceStartup - _TutorialBoxTimeStart;
		Analytics.Instance.SendEvent("Tutorial Box", "Level", PersistentPlayerData.Instance.PlayerLevelNum, inPopupKey + " Duration", Analytics.GetBinnedTime(tutorialBoxDuration));

		// Acts only while the clock is paused, so repeated taps advance once. Analytics are still
		// sent on every call.
		if (GameClock.Instance.IsPaused)
		{
			GameClock.Instance.IsPaused = false;
			_Player.IsCockBlocked = false;
			inPopupMenu.Hide();
			AdvanceTutorialStage();
		}
	}
	
	void HandleTutorialConfirm(string inPopupKey, int inChoiceIndex)
	{
		float tutorialBoxDuration = Time.realtimeSinceStartup - _TutorialBoxTimeStart;
		Analytics.Instance.SendEvent("Tutorial Box", "Level", PersistentPlayerData.Instance.PlayerLevelNum, inPopupKey + " Duration", Analytics.GetBinnedTime(tutorialBoxDuration));
		
		if (GameClock.Instance.IsPaused)
		{
			GameClock.Instance.IsPaused = false;
			_Player.IsCockBlocked = false;
			HidePopup();
			AdvanceTutorialStage();
		}
	}
	
	private void EndTutorial()
	{
		_Player.StopIdle();
		_Player.IsCockBlocked = false;
		_Player.OnComboEnded = null;
		_Player.IsCombat101Enabled = true;
		// Destroy is deferred to the end of the frame, so the lines below still run.
		GameObject.Destroy(gameObject);
		if (CheatManager.Instance.ShouldDieAfterFirstTutorial)
		{
			_Player.TakeDamage(1000, null);
		}
	}
	
	public void HidePath()
	{
		StateOfHand = HandState.Invisible;
		_AxePath.HidePath();
		_SecondaryAxePath.HidePath();
	}
	
	private void HandlePlayerCockedAxe()
	{
		_HasPlayerCockedAxe = true;
		if (_ShouldSlideOutPopupWhenCocked)
		{
			HidePopup();
		}
		HidePath();
		if (_PathHand)
		{
			Animation animComponent = _PathHand.animation;
			animComponent.Stop();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The flag latches so HandlePlayerCockedAxe fires once per cock until a combo ends.
		if(_Player.CockedAxe != null && !_HasPlayerCockedAxe)
		{
			HandlePlayerCockedAxe();
		}
		
		// At most one path is extended per frame, chosen by the hand state.
		if (IsDrawingPath)
		{
			UpdatePathHandPath();
		}
		else if (IsDrawingSecondaryPath)
		{
			UpdateSecondPathHandPath();
		}
	}
	
	private void StartShowingHand()
	{
		StateOfHand = HandState.Visible;
	}

	public void StartDrawingSecondaryPath()
	{
		StateOfHand = HandState.DrawingSecondaryPath;
		_SecondaryAxePath.StartNewPath(_PathHand.transform.position, 100.0f, 0f, _PathHand.transform.position.y);
	}
	public void StartDrawingPath()
	{
		StateOfHand = HandState.DrawingPath;
		_AxePath.StartNewPath(_PathHand.transform.position, 100.0f, 0f, _PathHand.transform.position.y);
	}
	private void UpdateSecondPathHandPath()
	{
		_SecondaryAxePath.AddPoint(_PathHand.transform.position);
	}
	private void UpdatePathHandPath()
	{
		_AxePath.AddPoint(_PathHand.transform.position);
	}
	
	private void ShowPopup(PopupParams inPopupParams, NGUIPopupMenu.HandleOptionDelegate inDelegate)
	{
		HidePopup();
		_CurrentPopup = SharedUI.Instance.ShowNGUIPopupDialog(inPopupParams, inDelegate);
	}
	
	private void HidePopup()
	{
		if (_CurrentPopup != null)
		{
			_CurrentPopup.Hide();
		}
		_CurrentPopup = null;
	}

	private bool IsShowingHand { get { return StateOfHand >= HandState.Visible; } }
	private bool IsDrawingPath { get { return StateOfHand == HandState.DrawingPath; } }
	private bool IsDrawingSecondaryPath { get { return StateOfHand == HandState.DrawingSecondaryPath; } }
}
