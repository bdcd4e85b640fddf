/*
 * Runs the end-of-run stat ticker. A tally-coins state is shown first, then a fixed rotation of
 * stat states; each one slides in, reports its text and asks for the next state when it finishes.
 * Changing state slides the current one out, and the next one is swapped in only from the
 * slide-out callback, so _NextWrapUpState holds the pending state between those two calls. Each
 * frame, Update copies the current state's string and slide offset onto the single shared label.
 * Init must run first, because it supplies the menu that every path uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUIWrapUpStatDisplay : MonoBehaviour {
	
	[SerializeField]
	private UILabel _StatLabel;
	
	private WrapUpState _CurrentWrapUpState;
	private WrapUpState _NextWrapUpState;
	
	[SerializeField]
	public TallyCoinsWrapUpState TallyCoinsWrapUpState;
	[SerializeField]
	public DistanceWrapUpState DistanceWrapUpState;	
	[SerializeField]
	public GoldCountWrapUpState GoldCountWrapUpState;
	[SerializeField]
	public ForestTokenCountWrapUpState ForestTokenCountWrapUpState;
	[SerializeField]
	public WinterTokenCountWrapUpState WinterTokenCountWrapUpState;
	[SerializeField]
	public EgyptTokenCountWrapUpState EgyptTokenCountWrapUpState;
	[SerializeField]
	public KillCountWrapUpState KillCountWrapUpState;
	[SerializeField]
	public AxeThrowCountWrapUpState AxeThrowCountWrapUpState;
	[SerializeField]
	public StickerWrapUpState StickerWrapUpState;
	[SerializeField]
	public MammothDistanceWrapUpState MammothDistanceWrapUpState;
	
	private List<WrapUpState> _WrapUpStates = new List<WrapUpState>();
	
	private NGUIWrapUpMenu _Menu;
	
	/// <summary>
	/// Starts at -1 so the first GoToNextState lands on index 0, the sticker state. The tally state
	/// is not in the list and is shown only once.
	/// </summary>
	private int _CurrentStateIndex = -1;
	
	public void Init(NGUIWrapUpMenu inMenu) {
		_Menu = inMenu;
		
		TallyCoinsWrapUpState.NGUIWrapUp = _Menu;
		// There is no current state yet, so this takes the immediate branch: the tally state
		// becomes current at once, before the rotation list below is filled.
		SetWrapUpState(TallyCoinsWrapUpState);
		
		StickerWrapUpState.StickerParent = _Menu.StickerParent;
		StickerWrapUpState.StickerPanel = _Menu.StickerPanel;
		
		_WrapUpStates.Add(StickerWrapUpState);
		_WrapUpStates.Add(DistanceWrapUpState);
		_WrapUpStates.Add(MammothDistanceWrapUpState);
		_WrapUpStates.Add(KillCountWrapUpState);
		_WrapUpStates.Add(AxeThrowCountWrapUpState);
		_WrapUpStates.Add(ForestTokenCountWrapUpState);
		_WrapUpStates.Add(WinterTokenCountWrapUpState);
		_WrapUpStates.Add(EgyptTokenCountWrapUpState);
		_WrapUpStates.Add(GoldCountWrapUpState);
		
		UISprite s = GetComponent<UISprite>();
		// Fits the label inside the backing sprite; for example, a 200x100 sprite gives a 190x85
		// label.
		_StatLabel.SetDimensions(s.width - 10, (int)(s.height * 0.85f));
		
		AdjustForAsian();
	}
	
	private void AdjustForAsian() {
		if (LocalizationManager.Instance.IsAsian) {
			SharedUI.Instance.AdjustUILabelForAsian(_StatLabel, 0.7f);
		}
	}
	
	private void HandleSlideOutFinished() {
		_StatLabel.gameObject.SetActive(false);
		
		if (_NextWrapUpState != null) {
			_CurrentWrapUpState = _NextWrapUpState;
		}
		
		// Wiring OnFinish here makes each state advance the rotation itself when it is done.
		// GoToNextState is not called from anywhere else in this class.
		_CurrentWrapUpState.OnFinish = GoToNextState;
		
		_CurrentWrapUpState.StartSlidingIn();

		// The label stays hidden for the rest of the frame in which the swap happens and is
		// re-enabled at that frame's end.
		StartCoroutine(ShowAgain());
	}
	
	private IEnumerator ShowAgain() {
		
		yield return new WaitForEndOfFrame();
		
		_StatLabel.gameObject.SetActive(true);
	}
	
	private void SetWrapUpState(WrapUpState inState) {
		
		if (_CurrentWrapUpState != null) {
			
			// Leaving the sticker state triggers the one-off post-level effects and drops that
			// state from the rotation, so the wrap-around never returns to it.
			if (_CurrentWrapUpState == StickerWrapUpState) {
				
				PlatformServices.Instance.Ads.ShowStaticAdWithProbability(TuningVariables.Instance.ChanceOfAdOnWrapUp, "postLevel", 0f, this);
				_Menu.UnleashFunfetti();
				
				_WrapUpStates.Remove(StickerWrapUpState);
				
				GameplayVideoManager.Instance.EndRecording();
			}
			
			// The new state is not made current here; HandleSlideOutFinished does that once the
			// slide-out completes.
			_CurrentWrapUpState.StartSlidingOut(HandleSlideOutFinished);
			
			_NextWrapUpState = inState;
		}
		else {
			_NextWrapUpState = inState;
			HandleSlideOutFinished();
		}
		
		// The navigation buttons follow the incoming state at once, not after the slide-out ends.
		ShowNavigationButtons(_NextWrapUpState.ShouldAllowNavigation());
	}
	
	private void ShowNavigationButtons(bool inShouldShow) {
		_Menu.ShowNavigationButtons(inShouldShow);
	}
	
	private void GoToNextState() {
		_CurrentStateIndex ++;
		
		// Wraps back to the start, so after the last entry (the gold count state) the rotation
		// resumes at the first remaining entry.
		if (_CurrentStateIndex >= _WrapUpStates.Count) {
			_CurrentStateIndex = 0;	
		}
		
		SetWrapUpState(_WrapUpStates[_CurrentStateIndex]);
	}
	
	private void Update() {
		if (_CurrentWrapUpState != null) {
			
			_CurrentWrapUpState.Update();
			_StatLabel.text = _CurrentWrapUpState.GetStatString();
			// Only x follows the state's slide offset; y is kept and z is set to 0.
			_StatLabel.transform.localPosition = new Vector3(_CurrentWrapUpState.SlidePositionOffset, _StatLabel.transform.localPosition.y);
		}
	}
}
