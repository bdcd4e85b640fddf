/*
 * One leaderboard row. Init must run before Start: it fills name and score, flags the local player
 * and decides whether gifting is shown. Start shows a placeholder sprite and loads the photo
 * asynchronously. For giftable rows, each frame refreshes the cooldown icon and cancels a pending
 * tap if the scroll view moves more than 5 units. Releasing a tapped row sends a resurrection gift
 * when no static ad is showing and the cooldown allows it.
 */
using UnityEngine;

public class LeaderboardElement : MonoBehaviour 
{

	[SerializeField] string _SendHeartIcon = "SendHeartIcon";
	[SerializeField] string _TimerIcon = "TimerIcon";
	
	[SerializeField] UITexture _Texture;
	[SerializeField] UISprite _Sprite;
	[SerializeField] UILabel _NameLabel;
	[SerializeField] UILabel _MessageLabel;
	[SerializeField] UISprite _BackgroundSprite;
	[SerializeField] UISprite _Icon;
	
	float _TappedLocation;
	
	bool _IsStillIInRezZone;
	/// <summary>
	/// UTC epoch second from which another gift may be sent.
	/// </summary>
	int _SecondsAllowedToSend;
	bool _CanSendRez;
	bool _DoesSupportGifting;
	bool _IsLocalPlayer;
	
	GameObject _ScrollView;

	LeaderboardEntry _Entry;
	
	public void Init( LeaderboardEntry inEntry, GameObject inScrollView )
	{
		_Entry = inEntry;
		_ScrollView = inScrollView;

		if( _Entry.Provider.ShouldShrinkName )
		{
			_NameLabel.text = Utils.ShrinkName( _Entry.Name );
		}
		else
		{
			_NameLabel.text = _Entry.Name;
		}
		// The "n0" format adds digit grouping and no decimals, e.g. 1234567 becomes "1,234,567" in
		// an English culture.
		_MessageLabel.text = _Entry.Score.ToString( "n0" );
		_IsLocalPlayer = PlatformServices.Instance.LeaderboardManager.IsLocalPlayerId( _Entry.ID );
		int lastTimeMessageSentToFriend = PersistentPlayerData.Instance.SentMessageTracker.GetTimeOfLastSentMessageToUser( _Entry.ID, SocialMessage.MessageType.SendRez );
		// A last send at second 1000 with a 3600-second gap gives 4600.
		_SecondsAllowedToSend = lastTimeMessageSentToFriend + TuningVariables.Instance.SecondsBetweenFBMessages;
		
		if( _IsLocalPlayer )
		{
			ChangeBackgroundForPlayer();
			// The local player never shows the gifting flow, so Update skips the gifting checks
			// for this row.
			_DoesSupportGifting = false;
		}
		else
		{
			_DoesSupportGifting = inEntry.Provider.SocialServicesProvider.DoesSupportGifting;
			_Icon.gameObject.SetActive( _DoesSupportGifting );
		}

		if( LocalizationManager.Instance.IsAsian )
		{
		   AdjustForAsian();
		}
	}

	void ChangeBackgroundForPlayer()
	{
		_BackgroundSprite.color = Color.white;
	}

	void AdjustForAsian()
	{
		SharedUI.Instance.AdjustUILabelForAsian( _NameLabel, .7f );
		SharedUI.Instance.AdjustUILabelForAsian( _MessageLabel, .7f );
		
	}

	void Start()
	{		
		_Sprite.gameObject.SetActive( true );
		_Texture.gameObject.SetActive( false );
		string photoURL = _Entry.PhotoURL;
		if( !string.IsNullOrEmpty( photoURL ) )
		{
			StartCoroutine( Utils.LoadTextureFromURL( photoURL, HandlePhotoLoaded ) );
		}
	}
	
	void Update()
	{
		if(_DoesSupportGifting)
		{
			UpdateGiftingStatus();
			UpdateIsInGiftingPosition();
		}
	}
	
	public void SetWidth( int inWidth )
	{
		_BackgroundSprite.width = inWidth;
	}
	
	void HandlePhotoLoaded( Texture2D inTexture )
	{
		// A failed load keeps the placeholder sprite.
		if( inTexture != null )
		{
			_Sprite.gameObject.SetActive( false );
			_Texture.gameObject.SetActive( true );
			_Texture.mainTexture = inTexture;
		}
	}
	
	void UpdateGiftingStatus()
	{
		int lastTimeMessageSentToFriend = PersistentPlayerData.Instance.SentMessageTracker.GetTimeOfLastSentMessageToUser( _Entry.ID, SocialMessage.MessageType.SendRez );
		_SecondsAllowedToSend = lastTimeMessageSentToFriend + TuningVariables.Instance.SecondsBetweenFBMessages;
		int secsSince1970 = Utils.GetUTCSecondsSince1970();
		int timeLeftToWait = _SecondsAllowedToSend - secsSince1970;
		// A timestamp of 0 is treated as never sent. With an allowed time of 4600 and a current
		// time of 4000, 600 seconds remain, so the timer icon shows.
		if( timeLeftToWait <= 0 || lastTimeMessageSentToFriend == 0 )
		{
			_Icon.spriteName = _SendHeartIcon;
			_CanSendRez = true;
		}
		else
		{
			_Icon.spriteName = _TimerIcon;
			_CanSendRez = false;
		}
	}
	
	void UpdateIsInGiftingPosition()
	{
		// Scrolling more than 5 units after a tap cancels the pending gift.
		if( Mathf.Abs( _TappedLocation - _ScrollView.transform.localPosition.y ) > 5 )
		{
			_IsStillIInRezZone = false;
		}
	}
	
	public void HandleTapped()
	{
		_TappedLocation = _ScrollView.transform.localPosition.y;
		_IsStillIInRezZone = true;
	}
	
	public void HandleReleased()
	{
		// All four conditions must hold; a release without an earlier tap fails the last check.
		if( !PlatformServices.Instance.Ads.IsStaticAdShowing && _DoesSupportGifting && _CanSendRez && _IsStillIInRezZone )
		{
			SendRez();
		}
	}
	
	void SendRez()
	{
		SocialPlayer player = new SocialPlayer( _Entry.ID, _Entry.Name, _Entry.Name, true, _Entry.Provider.SocialServicesProvider );
		SocialMessage mess = new SocialMessage( player, LM.Localize( "A Gift!" ), LM.Localize( "Enjoy your free resurrection token!" ), SocialMessage.MessageType.SendRez );
		SocialMessageManager.Instance.SendMessage( mess );
	}
}
