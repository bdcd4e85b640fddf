/*
 * Drives a side panel with leaderboard, achievements and optional sign-out buttons that slides in
 * and out. Init localizes the labels, stores the panel anchors and, on first use, records the
 * background's rest position and an open position one background width to the left in static
 * fields; Reset then restores the anchors and deactivates the panel. Show and Hide tween between
 * those positions, with Hide deactivating the panel once its tween ends, and each button hides the
 * panel before calling its platform service.
 */
using UnityEngine;

public class NGUILeaderboardPopupMenu : MonoBehaviour
{
	public delegate void HandleOptionDelegate( int inOption, NGUIPopupMenu inPopupMenu );
	//--------------------
	// Static Members
	//--------------------
	public static void LoadOnStartup()
	{
		// Clearing the positions makes the next Init record them again and lets Awake leave new
		// instances active.
		_From = Vector3.zero;
		_To = Vector3.zero;
	}
	
	//--------------------
	// Member Variables
	//--------------------
	[SerializeField] UIWidget _Background;
	[SerializeField] UIWidget _DarkBackground;
	[SerializeField] UIWidget _LeaderboardButton;
	[SerializeField] UILabel _LeaderboardLabel;
	[SerializeField] UILabel _AchievementsLabel;

	[SerializeField] GameObject _SignOutButton;
	[SerializeField] UILabel _SignOutLabel;

	/// <summary>
	/// Static, so the anchors saved by the latest Init are shared by every instance.
	/// </summary>
	static UIRect.AnchorPoint _RightAnchor;
	static UIRect.AnchorPoint _LeftAnchor;
	bool _IsOpen;

	//Options
	[SerializeField] int _HeightForButtons = 240;
	[SerializeField] int _HeightForPadding = 80;

	/// <summary>
	/// Zero also acts as the flag meaning positions have not been recorded yet.
	/// </summary>
	static Vector3 _From = Vector3.zero;
	static Vector3 _To = Vector3.zero;

	[SerializeField] bool _ShouldHideOnChoice = true;
	
	void Start()
	{
		AutoResize();
	}
	
	void Awake()
	{
		// Once an earlier Init has recorded positions, new instances start hidden.
		if ( _From != Vector3.zero  ) 
		{
			gameObject.SetActive( false );
		}
	}

	void CenterOption0()
	{
		_LeaderboardButton.rightAnchor.Set( 1, -100 );
		_LeaderboardButton.leftAnchor.Set( 0, 100 );
	}

	//AutoResize
	void AutoResize()
	{
		// The background height is buttons plus padding, e.g. 240 + 80 = 320; the top anchor
		// offset is that height minus the panel height, so a 640-high panel gives -320.
		int theNewHeight = _HeightForPadding + _HeightForButtons;
		_Background.height = theNewHeight;
		_Background.leftAnchor.absolute = 0;
		_Background.rightAnchor.absolute = 0;
		_Background.topAnchor.absolute = (int)( theNewHeight - GetComponent<UIPanel>().height );
		_Background.bottomAnchor.absolute = 0;
		
	}
	
	void AdjustForAsian()
	{
		if ( _SignOutLabel != null )
		{
			SharedUI.Instance.AdjustUILabelForAsian( _SignOutLabel, 0.7f );
		}
		SharedUI.Instance.AdjustUILabelForAsian( _AchievementsLabel, 0.7f );
		SharedUI.Instance.AdjustUILabelForAsian( _LeaderboardLabel, 0.7f );
	}
	
	public void Init()
	{
		_LeaderboardLabel.text = LM.Localize( _LeaderboardLabel.text );
		_AchievementsLabel.text = LM.Localize( _AchievementsLabel.text );
		if ( _SignOutLabel != null )
		{
			_SignOutLabel.text = LM.Localize( _SignOutLabel.text );
			_SignOutButton.SetActive( true );
		}
		if ( LocalizationManager.Instance.IsAsian )
		{
			AdjustForAsian();
		}
		
		_LeftAnchor = GetComponent<UIPanel>().leftAnchor;
		_RightAnchor = GetComponent<UIPanel>().rightAnchor;
		
		// A very short tween is started only to read the background's current position; Show and
		// Hide set their own endpoints later.
		TweenPosition theTweenPosition = UITweener.Begin< TweenPosition >( _Background.gameObject, 0.01f  );
		
		if ( _From == Vector3.zero )
		{
			_From = theTweenPosition.value;
			_To = _From;
			_To.x -= _Background.width;
		}
		
		Reset();
	}
	
	public void Reset()
	{			
		gameObject.SetActive(true);
		AutoResize();
		GetComponent<UIPanel>().leftAnchor = _LeftAnchor;
		GetComponent<UIPanel>().rightAnchor = _RightAnchor;
		
		_IsOpen = false;
		
		gameObject.SetActive(false);
	}

	public void Toggle()
	{
		if ( _IsOpen )
		{
			Hide ( );
		}
		else
		{
			Show ( );
		}
	}
	
	public void Show()
	{
		if ( _IsOpen == false )
		{
			gameObject.SetActive( true );
			AutoResize();
			//Animate
			TweenPosition theTweenPosition = UITweener.Begin< TweenPosition >( _Background.gameObject, 0.25f  );
			theTweenPosition.to = _To;
			theTweenPosition.from = _From;
			theTweenPosition.method = UITweener.Method.EaseIn;
			_DarkBackground.gameObject.SetActive( false );
			
			UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.PopUpSlideInClip );
			
			// Re-armed on every open, overriding the serialized value.
			_ShouldHideOnChoice = true;
			_IsOpen = true;
			// Clears the deactivate handler Hide may have left on this tween, so a finished
			// slide-in does not hide the panel.
			theTweenPosition.onFinished.Clear();
		}
	}
	
	public void Hide()
	{
		if ( _IsOpen == true )
		{
			TweenPosition theTweenPosition = UITweener.Begin< TweenPosition >( _Background.gameObject, 0.25f  );
			theTweenPosition.from = _To;
			theTweenPosition.to = _From;
			theTweenPosition.method = UITweener.Method.EaseIn;
			
			UIAudioManager.Instance.PlayUIAudio( SharedUI.Instance.PopUpSlideOutClip );
			
			_IsOpen = false;
			// Deactivation waits for the slide-out to end; the next Show clears this handler
			// again.
			EventDelegate.Add( theTweenPosition.onFinished, SetActiveFalse );
		}
	}
	
	void SetActiveFalse()
	{
		gameObject.SetActive(false);
	}
	
	public void DoLeaderboard()
	{
		HandleChoice();
		PlatformServices.Instance.LeaderboardManager.ShowGlobalLeaderboard( MaxAxeGame.ScoreLeaderboardName );
	}
	
	public void DoAchievement()
	{
		HandleChoice();
		PlatformServices.Instance.AchievementManager.ShowAchievements();
	}

	public void DoSignOut()
	{
		HandleChoice();
		PlatformServices.Instance.SignInManager.Provider.SignOut();
	}

	void HandleChoice()
	{
		// Each button calls this before its service, so the panel has already started sliding out
		// when that service is called.
		if ( _ShouldHideOnChoice )
		{
			Hide();
		}
	}
	
	void PauseGame()
	{
		GameClock.Instance.IsPaused = true;
	}
}
