/*
 * Awards end-of-run stickers. At slide-in it picks stickers from the last game's stats and keeps
 * at most three. It instantiates a sprite for each under StickerPanel with a random spread and
 * rotation. It then runs a coroutine on WrapUpStatDisplay that tweens each sticker into place with
 * a sound and raises OnFinish after the last wait. UpdateDoing is empty. The prefab,
 * StickerParent, StickerPanel and WrapUpStatDisplay must be set before slide-in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StickerWrapUpState : WrapUpState
{
	[SerializeField]
	private float				_TimeBetweenStickers	= 1.0f;
	
	[SerializeField]
	private float				_StickerLandDuration	= 0.3f;

	[SerializeField]
	private AudioClip			_StickerSoundClip;
	
	/// <summary>
	/// The explosive sticker needs strictly more boom shrooms than this. The ham threshold for
	/// bacon works the same way.
	/// </summary>
	[SerializeField]
	private int					_ExplosiveStickerThreshold	= 25;
	[SerializeField]
	private int					_HamThreshold;
	
	[SerializeField]
	private StickerData			_TopOfLeaderboardSticker;
	
	[SerializeField]
	private StickerData			_MovingUpOnLeaderboardSticker;
	
	[SerializeField]
	private StickerData			_NewHighScoreSticker;
	
	[SerializeField]
	private StickerData			_NewMaxComboSticker;
	
	[SerializeField]
	private StickerData			_NewMaxDistanceSticker;
	
	[SerializeField]
	private StickerData			_NewMostKillsSticker;
	
	[SerializeField]
	private StickerData			_ExplosiveSticker;
	
	[SerializeField]
	private StickerData			_MissionBeatenSticker;
	
	[SerializeField]
	private StickerData			_2MissionsBeatenSticker;
	
	[SerializeField]
	private StickerData			_3MissionsBeatenSticker;

	[SerializeField]
	private StickerData			_BaconSticker;
	
	[SerializeField]
	private StickerData[]		_ConsolationStickers;
	
	[SerializeField]
	private UISprite			_StickerSpritePrefab;
	
	[HideInInspector]
	public UIWidget				StickerParent;
	
	[HideInInspector]
	public UIPanel				StickerPanel;

	public NGUIWrapUpStatDisplay WrapUpStatDisplay;
	
	private List<GameObject>	_Stickers			= new List<GameObject>();
	
	public override bool ShouldAllowNavigation()
	{
		return false;
	}
	
    public WrapUpStickerCollection StickerCollection { private get; set; }
	

	protected override void HandleStartSlidingIn()
	{
		GetStickersToGive();
	}
	
	public override void DoGUI() { }

	protected override void HandleStartSlidingOut()
	{
	}
	
	protected override void UpdateDoing()
	{
	}
	
	private List<StickerData> GetAppropriateStickers()
	{
		List<StickerData> result = new List<StickerData>();
		
		PersistentPlayerData.IGameStats lastGame = PersistentPlayerData.Instance.LastGame;
		
		// The cheat flag skips every stat check and returns a fixed trio.
		if( CheatManager.Instance.FakeMaxStickers )
		{
			result.Add( _BaconSticker );
			result.Add( _NewHighScoreSticker );
			result.Add( _3MissionsBeatenSticker );
			return result;
		}
		
		// The two leaderboard stickers are exclusive: rank 1 gives only the top-of-leaderboard
		// sticker.
		if( PersistentPlayerData.Instance.PreviousRankOnLeaderboard == 1 )
		{
			result.Add( _TopOfLeaderboardSticker );
		}
		else if( lastGame.DidMoveUpOnLeaderboard )
		{
			result.Add( _MovingUpOnLeaderboardSticker );
		}
		
		if( lastGame.DidBeatHighScore )
		{
			result.Add ( _NewHighScoreSticker );
		}
		
		if( lastGame.DidBeatMaxComboCount )
		{
			result.Add ( _NewMaxComboSticker );
		}
		
		if( lastGame.DidBeatMaxKillCount )
		{
			result.Add ( _NewMostKillsSticker );
		}
		
		if( lastGame.DidBeatMaxDistance )
		{
			result.Add ( _NewMaxDistanceSticker );
		}
		
		if( lastGame.BoomShroomCount > _ExplosiveStickerThreshold )
		{
			result.Add ( _ExplosiveSticker );
		}
		
		int numMissionsCompleted = lastGame.MissionBeatenCount;
		
		// Only exactly one, two or three missions earn a sticker; other counts add none.
		switch( numMissionsCompleted )
		{
		case 1:
			result.Add ( _MissionBeatenSticker );
			break;
		case 2:
			result.Add ( _2MissionsBeatenSticker );
			break;
		case 3:
			result.Add ( _3MissionsBeatenSticker );
			break;
		}
		
		if( lastGame.HamCount > _HamThreshold )
		{
			result.Add ( _BaconSticker );
		}
		
		// A consolation sticker is given only when nothing else was earned. Int Range excludes the
		// upper bound, so every index can be picked.
		if( result.Count == 0 && _ConsolationStickers != null && _ConsolationStickers.Length > 0 )
		{
			result.Add ( _ConsolationStickers[UnityEngine.Random.Range(0,_ConsolationStickers.Length)] );
		}
		
		return result;
	}
	
	/// <summary>
	/// Keeps the first three stickers in priority order and reverses them. For example, candidates
	/// A to E give C, B, A, so the highest-priority sticker lands last with the highest depth.
	/// </summary>
	private List<StickerData> GetStickersToGive( List<StickerData> inAllStickers )
	{
		List<StickerData> result = new List<StickerData> ();
		
		int maxNumToShow = 3;
		int numToShow = Mathf.Min( maxNumToShow, inAllStickers.Count );
		for( int i = numToShow-1; i >= 0; --i )
		{
			result.Add ( inAllStickers[i] );
		}
		
		return result;
	}
	
	/// <summary>
	/// Each sticker starts at scale 4.5, rotated and transparent. It tweens to identity rotation
	/// and unit scale while fading in over 70% of the land time. The next sticker starts after
	/// _TimeBetweenStickers.
	/// </summary>
	private IEnumerator AnimateStickers()
	{
		foreach( GameObject sticker in _Stickers )
		{
			UIAudioManager.Instance.PlayUIAudio( _StickerSoundClip );
			
			TweenRotation.Begin( sticker, _StickerLandDuration, Quaternion.identity );
			TweenScale.Begin( sticker, _StickerLandDuration, Vector3.one );
			TweenAlpha.Begin( sticker, _StickerLandDuration * 0.7f, 1.0f );
			
			yield return new WaitForSeconds( _TimeBetweenStickers );
		}
		
		if( OnFinish != null )
		{
			OnFinish();
		}
	}
	
	/// <summary>
	/// Each sticker takes two consecutive depths from the prefab's depth upward, sprite then label,
	/// so later stickers draw over earlier ones.
	/// </summary>
	private void GetStickersToGive()
	{
		List<StickerData> stickers = GetStickersToGive( GetAppropriateStickers() );
		
		int depth = _StickerSpritePrefab.depth;
		float currSideSign = GetRandomSign();
		
		foreach( StickerData sticker in stickers )
		{
			var newSticker = UnityEngine.Object.Instantiate(_StickerSpritePrefab) as UISprite;
			newSticker.depth = depth++;
			newSticker.transform.parent = StickerPanel.transform;
			newSticker.transform.localScale = new Vector3 (4.5f, 4.5f, 4.5f);
			
			// Example: an 800 by 600 parent gives x offsets up to 362.5 and y offsets up to 120 on
			// either side of centre.
			Vector2 areaToDisperseOver = new Vector2 (( StickerParent.width - 75.0f )*0.5f, StickerParent.height * 0.2f);
			newSticker.transform.localPosition = new Vector3 (UnityEngine.Random.value*areaToDisperseOver.x*currSideSign, UnityEngine.Random.value*areaToDisperseOver.y*GetRandomSign(), 0.0f);
			
			// Flipping the sign alternates stickers left and right of centre, starting from a
			// random side.
			currSideSign *= -1.0f;
			
			newSticker.transform.localEulerAngles = new Vector3 (0, 0, UnityEngine.Random.Range(45.0f, 180.0f)*GetRandomSign());
			
			newSticker.color = sticker.StickerColor;
			newSticker.alpha = 0;
			
			var label = newSticker.GetComponentInChildren<UILabel>();
			label.depth = depth++;
			
			label.text = LM.Localize(sticker.Text);
			label.color = sticker.TextColor;
			
			if( LocalizationManager.Instance.IsAsian == true )
			{
				SharedUI.Instance.AdjustUILabelForAsian( label, 0.7f );
			}
			
			_Stickers.Add ( newSticker.gameObject );
		}
		
		// The coroutine runs on the display component, so that object must be active for the
		// stickers to animate and for OnFinish to fire.
		WrapUpStatDisplay.StartCoroutine( AnimateStickers() );
	}
	
	/// <summary>
	/// Range(-1,1) returns -1 or 0, and Mathf.Sign maps 0 to 1, so the result is -1 or 1 with equal
	/// odds.
	/// </summary>
	private static float GetRandomSign()
	{
		return Mathf.Sign( (float)UnityEngine.Random.Range(-1,1) );
	}
}
