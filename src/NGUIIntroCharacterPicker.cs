/*
 * Runs the intro screen where the player picks one of two skins. A pick fades out the other
 * choice, marks the chosen one, plays a sound and, after a delay, fades the whole screen. From
 * there either the MainMenu scene is loaded asynchronously with the choice saved first, or the
 * camera is turned back on and the menu closes after the fade, saving the choice then. Awake makes
 * sure player data and shared UI are loaded and turns the menu camera off until one of those paths
 * re-enables it.
 */
using UnityEngine;
using System.Collections;

public class NGUIIntroCharacterPicker : BaseMenu
{
	string _SkinChoice;
	//Initialized through Editor
	[SerializeField] UIWidget _MaximusSelector;
	[SerializeField] UISprite _MaximusSelectedSprite;

	[SerializeField] UIWidget _MaxineSelector;
	[SerializeField] UISprite _MaxineSelectedSprite;
	
	[SerializeField] AudioClip _SelectionSound;

	public bool ShouldReloadMainMenu;

	//Options
	[SerializeField] float _SelectionFadeDelay = 1.5f;
	[SerializeField] float _FadeOutTime = 1f;

	public void Awake()
	{
		PersistentPlayerData.Instance.EnsureLoaded();
		SharedUI.Instance.EnsureLoaded();
		MenuManager.Instance.DisableCamera();
	}

	public void HandleChoseMaximus()
	{
		_SkinChoice = "Maximus";

		_MaxineSelector.GetComponent<TweenAlpha>().enabled = true;
		_MaximusSelectedSprite.gameObject.SetActive( true );

		// Invoke finds FadeOut by name, so renaming that method breaks this without a compile
		// error.
		Invoke( "FadeOut", _SelectionFadeDelay );
		UIAudioManager.Instance.PlayUIAudio( _SelectionSound );
	}

	public void HandleChoseMaxine()
	{
		_SkinChoice = "Maxine";

		_MaximusSelector.GetComponent<TweenAlpha>().enabled = true;
		_MaxineSelectedSprite.gameObject.SetActive( true );

		Invoke( "FadeOut", _SelectionFadeDelay );
		UIAudioManager.Instance.PlayUIAudio( _SelectionSound );
	}

	void FadeOut()
	{
		TweenAlpha.Begin( gameObject, _FadeOutTime, 0 );

		if ( ShouldReloadMainMenu )
		{
			SaveSkinChoice();
			StartCoroutine( "LoadMainMenu" );
		}
		else
		{
			MenuManager.Instance.ReenableCamera();
			Invoke( "Close", _FadeOutTime );
		}
	}

	IEnumerator LoadMainMenu()
	{
		AsyncOperation async = Application.LoadLevelAsync("MainMenu");
		yield return async;

		MenuManager.Instance.PopMenu( MenuTransitionType.None , false);
		MenuManager.Instance.ReenableCamera();
	}

	void SaveSkinChoice()
	{
		PersistentPlayerData.Instance.PlayerSkin = _SkinChoice;
		PersistentPlayerData.Instance.Save ();
	}

	void Close()
	{
		SaveSkinChoice();
		MenuManager.Instance.PopMenu( MenuTransitionType.None , false);
	}
}
