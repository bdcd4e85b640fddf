/*
 * Provides a Facebook-backed social layer that acts as both the leaderboard provider and the
 * social services provider, and leaves the platform-specific calls abstract for subclasses. A
 * lazily created singleton picks the concrete subclass from the version config's Facebook support
 * flag. The shared base logic is a set of response handlers. They parse JSON text from FBResult
 * objects into social players, messages, invite counts, like status and leaderboard entries, then
 * invoke the caller's callback. Loading scores rebuilds the cached leaderboard and queues each
 * ranked friend's ID, then fetches missing profile photos one at a time and caches them as PNG
 * files under the persistent data path.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using System.Text;

/// <summary>
/// NORVEVO-specific facebook functionality.
/// </summary>
public abstract class RaldaZoManager : ILeaderboardProvider, ISocialServicesProvider
{
	// =========================================================================
	// Constants
	// =========================================================================
	public static string FanPageFacebookID = "YOUR_FAN_PAGE_FACEBOOK_ID";
	public static string NorsaNoFacebookID = "YOUR_PUBLISHER_FACEBOOK_ID";
	public static string RaldaZoID = "YOUR_STUDIO_FACEBOOK_ID";
	public static string AppID = "YOUR_FACEBOOK_APP_ID";
	
	/// <summary>
	/// Read permissions; GetPermissionsString joins them into "user_games_activity, public_profile,
	/// email, user_friends".
	/// </summary>
	public static string[] DesiredReadPermissions = new string[]{ "user_games_activity", "public_profile", "email", "user_friends" };  //places facebook should ask for
	/// <summary>
	/// Publish permissions are kept apart from read permissions so the two sets can be passed
	/// separately to LoginWithPermissions.
	/// </summary>
	public static string[] DesiredPostPermissions = new string[]{ "publish_actions" };  //places facebook should ask for
	
	
	// =========================================================================
	// Events
	// =========================================================================
	public event Action OnLoginChanged;  //called when login status changes
	
	
	// =========================================================================
	// Static Properties
	// =========================================================================
	private static RaldaZoManager _Instance;
	
	/// <summary>
	/// Created on first access and then kept. The Facebook subclass is chosen only when the config
	/// supports Facebook; otherwise the dummy is chosen, whose overrides do nothing. Because the
	/// choice happens once, a later config change does not swap the instance.
	/// </summary>
	public static RaldaZoManager Instance
	{
		get
		{
			if(_Instance == null)
			{
				if(VersionInfo.Instance.Config.DoesSupportFacebook)
				{
					_Instance = new RaldaZoManagerFacebook();
				}
				else
				{
					_Instance = new RaldaZoManagerDummy();
				}
			}
			return _Instance;
		}
	}
	
	/// <summary>
	/// Reads the config on every call, unlike Instance, which fixed its subclass at first access.
	/// </summary>
	public bool IsFacebookSupported
	{
		get
		{
			return VersionInfo.Instance.Config.DoesSupportFacebook;
		}
	}
	
	/// <summary>
	/// Nothing in this class assigns the backing field; only subclasses can set it to true.
	/// </summary>
	public bool HasPostedSuccesfully
	{
		get
		{
			return _HasPostedSuccesfully;
		}
	}
	
	public bool DoesAllowSignOut
	{
		get
		{
			return true;
		}
	}
	
	public bool DoesAllowSignIn
	{
		get
		{
			return true;
		}
	}
	
	public ILeaderboardProvider LeaderboardProvider
	{
		get { return this; }
	}
	
	
	// =========================================================================
	// Properties
	// =========================================================================
	public string DefaultLeaderboardId { get; set; }
	
	public bool CanUserUseFacebookComposer
	{
		get;
		private set;
	}
	
	public string UserName
	{
		get
		{
			return _UserName;
		}
	}
	
	
	// =========================================================================
	// Instance Methods
	// =========================================================================
	public string GetPermissionsString( string[] inPermissions )
	{
		// Inserts the separator only between items: {"a","b"} gives "a, b", a single item gives
		// just that item, and an empty input gives an empty string.
		StringBuilder builder = new StringBuilder();
		foreach( string permission in inPermissions )
		{
			if( builder.Length > 0 )
			{
				builder.Append( ", " );
			}
			builder.Append( permission );
		}
		return builder.ToString();
	}
	
	/// <summary>
	/// Same joining rule as the array overload, for list input.
	/// </summary>
	public string GetPermissionsString( List<string> inPermissions )
	{
		StringBuilder builder = new StringBuilder();
		foreach( string permission in inPermissions )
		{
			if( builder.Length > 0 )
			{
				builder.Append( ", " );
			}
			builder.Append( permission );
		}
		return builder.ToString();
	}
	
	/// <summary>
	/// Needs both the init flag that subclasses set and the SDK's login state, so an SDK login
	/// before initialisation still reports false.
	/// </summary>
	public bool IsSignedIn
	{
		get
		{
			return _IsInitted && FB.IsLoggedIn;
		}
	}

	public string AccessToken
	{
		get
		{
			return FB.AccessToken;
		}
	}

	protected void FireLoginChanged()
	{
		// Subclasses call this after the login status changes; the null check skips raising the
		// event when no handler is subscribed.
		if( OnLoginChanged != null )
		{
			OnLoginChanged();
		}
	}
	
	
	
	// Callback for when unity is paused
	private void OnHideUnity( bool isGameShown )
	{
		Debug.Log( "Is game showing? " + isGameShown );
	}

	// Callback for publishing install.
	// http://developers.facebook.com/docs/app-install-ads-and-analytics/mobile-app-install-ads/#sdk
	private void OnInstallPublished( FBResult inResponse )
	{
		Debug.Log( "PublishInstall reponse: " + Stringify( inResponse ) );
	}
	
	private string Stringify( FBResult inResponse )
	{
		// Reduces a result to one log-friendly string: the error when one is present, otherwise
		// the response text.
		if( string.IsNullOrEmpty( inResponse.Error ) )
		{
			return "Text: '" + inResponse.Text + "'";
		}
		else
		{
			return "Error: '" + inResponse.Error + "'";
		}
	}
	
	public void ShowManualSignInRequest()
	{
		// We don't allow that here
	}
	
	public void SignIn()
	{
		// You have to sign in with facebook before using the leaderboard, but it allows you to manually call login with custom permissions
		Debug.LogError( "For Facebook, you must sign in with desired permissions..." );
	}
	
	//Callback for when user has returned after being presented with Facebook permissions.
	private void OnPostLoginResponse( FBResult inResponse, Action inOnLoginSuccess, Action<string> inOnLoginFail )
	{
		Debug.Log( "Facebook Post Login Response: " + Stringify( inResponse ) );
		
		// Any non-empty error counts as failure. Neither callback is null-checked, so callers must
		// pass both.
		if( string.IsNullOrEmpty( inResponse.Error ) )
		{
			inOnLoginSuccess();
		}
		else
		{
			inOnLoginFail( inResponse.Error );
		}
	}
	
	// Parses json data into a single social player, setting common information
	protected SocialPlayer ParseSocialPlayer( JSONClass inNode )
	{
		// A null node yields a null player. The same name value fills both name parameters of
		// SocialPlayer.
		if( inNode != null )
		{
			string name;
			inNode.TryGetValue( "name", out name );
			
			string fbID;
			inNode.TryGetValue( "id", out fbID );

			return new SocialPlayer( fbID, name, name, true, this );
		}
		return null;
	}
	
	// Parses JSON data into a single social message
	protected SocialMessage ParseSocialMessage( JSONClass inMessageObject )
	{
		string inID;
		inMessageObject.TryGetValue( "id", out inID );
		
		SocialPlayer inFromPlayer = null;
		
		JSONNode from;
		if( inMessageObject.TryGetValue( "from", out from ) )
		{
			inFromPlayer = ParseSocialPlayer( from as JSONClass );
		}
		
		// A message is built only when a "from" object parses into a player; otherwise the method
		// returns null.
		if( inFromPlayer != null )
		{
			string inData;
			string created_time;
			string inMessageText;
			string inTitle;
			
			inMessageObject.TryGetValue( "title", out inTitle );
			inMessageObject.TryGetValue( "message", out inMessageText );
			inMessageObject.TryGetValue( "data", out inData );
			
			DateTime inTimeSent;
			// With no created_time, the time is DateTime's default value; an unparseable
			// created_time also ends up as the default, because TryParse sets that value on
			// failure.
			if( inMessageObject.TryGetValue( "created_time", out created_time ) )
			{
				DateTime.TryParse( created_time, out inTimeSent );
			}
			else
			{
				inTimeSent = new DateTime();
			}
			return new SocialMessage( inID, inFromPlayer, inTitle, inMessageText, inData, inTimeSent );
		}
		return null;
	}

	//Callback for when the app requests have been fetched
	private void HandleAppRequestsResponse( FBResult inResponse, Action inOnDone )
	{
		// An error is only logged; the done callback still runs afterwards in both branches.
		if( string.IsNullOrEmpty( inResponse.Error ) == false )
		{
			Debug.Log( "Error fetching requests: " + inResponse.Error );
		}
		else
		{
			Debug.Log( "Requests: " + inResponse.Text );
			
			// Expects a top-level object with a "data" array. Each object entry is parsed and
			// handed to SocialMessageManager, and non-object entries are skipped.
			JSONClass joData = JSON.Parse( inResponse.Text, "FBAppRequestsResponse" ) as JSONClass;
			
			JSONArray data;
			if( joData != null && joData.TryGetValue( "data", out data ) )
			{
				foreach( JSONNode messageObject in data )
				{
					JSONClass messageNode = messageObject as JSONClass;
					
					if( messageNode != null )
					{
						SocialMessage inSocialMessage = ParseSocialMessage( messageNode );
						SocialMessageManager.Instance.ReceiveMessage( inSocialMessage );
					}
				}
			}
		}
		if( inOnDone != null )
		{
			inOnDone();
		}
	}

	protected void HandleSendSocialMessageResponse( FBResult inResponse, SocialMessage inSocialMessage, Action<bool, SocialMessage> inOnSocialMessage )
	{
		Debug.Log( "Send Social Message Response: " + Stringify( inResponse ) );
		
		bool didSend = false;
		// Counts as sent only when there is no error, the text parses to an object, and its
		// "cancelled" value is not true. The original message is passed back so the caller can
		// match the result.
		if( string.IsNullOrEmpty( inResponse.Error ) )
		{
			JSONClass joData = JSON.Parse( inResponse.Text, "HandleSendSocialMessageResponse" ) as JSONClass;
			if( joData != null )
			{
				bool cancelled;
				joData.TryGetValue( "cancelled", out cancelled );
				didSend = !cancelled;
			}
		}
		
		if( inOnSocialMessage != null )
		{
			inOnSocialMessage( didSend, inSocialMessage );
		}
	}
	
	protected void HandleSendSocialMessageToManyResponse( FBResult inResponse, SocialMessage inSocialMessage, List<SocialPlayer> inRecipients, Action<bool, SocialMessage, List<SocialPlayer>> inOnSocialMessage )
	{
		Debug.Log( "Send Social Message To Many Response: " + Stringify( inResponse ) );
		
		bool didSend = false;
		// Same cancelled-flag rule as the single-recipient handler; the recipient list is passed
		// back exactly as given.
		if( string.IsNullOrEmpty( inResponse.Error ) )
		{
			JSONClass joData = JSON.Parse( inResponse.Text, "HandleSendSocialMessageToManyResponse" ) as JSONClass;
			if( joData != null )
			{
				bool cancelled;
				joData.TryGetValue( "cancelled", out cancelled );
				didSend = !cancelled;
			}
		}
		
		if( inOnSocialMessage != null )
		{
			inOnSocialMessage( didSend, inSocialMessage, inRecipients );
		}
	}
	
	
	protected void HandleInviteFriendsResponse( FBResult inResponse, Action<string, int> inOnFriendsInvited )
	{
		int invitedNum = 0;
		
		Debug.Log( "Facebook Invite Response: " + Stringify( inResponse ) );

		// Counts the entries of the response's "to" array and records each recipient ID with the
		// sent-message tracker under RequestRez; three IDs give a count of 3. The callback gets
		// the raw error string together with the count, which stays 0 on error.
		if( string.IsNullOrEmpty( inResponse.Error ) )
		{
			JSONNode joData = JSON.Parse( inResponse.Text, "FBInviteResult" );

			JSONNode toNode;
			JSONClass joDataObject = joData.AsObject;
			if( joDataObject != null && joDataObject.TryGetValue( "to", out toNode ) )
			{
				JSONArray usersToArray = toNode.AsArray;
				if( usersToArray != null )
				{
					for( int i = 0, iMax = usersToArray.Count; i < iMax; i++ )
					{
						invitedNum++;
						PersistentPlayerData.Instance.SentMessageTracker.RememberMessagingUser( (string)usersToArray[i], SocialMessage.MessageType.RequestRez ); 						
					}
				}
			}
		}
		Debug.Log( "invited Count: " + invitedNum );
		if( inOnFriendsInvited != null )
		{
			inOnFriendsInvited( inResponse.Error, invitedNum );
		}
	}
	
	
	public void HandleDeepLink()
	{
		// Asks the SDK for the launch deep link; ParseDeepLink only logs the result.
		FB.GetDeepLink( ParseDeepLink );
	}

	private Dictionary<string, string> ParseQueryString( string inFullURL )
	{
		Dictionary<string, string> inLinkParams = new Dictionary<string, string>();
		// Uses everything after the first '?' and splits it on '&' and '='. Pieces that do not
		// split into exactly two parts are dropped, such as a bare flag or a value containing '='.
		// A repeated name keeps its last value. For example, "app?a=1&b&c=x%20y" gives a=1 and
		// c="x y".
		int inDeepLinkIndex = inFullURL.IndexOf( '?' );
		if( inDeepLinkIndex != -1 )
		{
			string inQueryString = inFullURL.Substring( inDeepLinkIndex + 1 );
			
			string[] inParams = inQueryString.Split( '&' );
			foreach( string inParamString in inParams )
			{
				string[] inParam = inParamString.Split('=');
				if( inParam.Length == 2 )
				{
					string inParamName = WWW.UnEscapeURL( inParam[0] );
					string inParamValue = WWW.UnEscapeURL( inParam[1] );
					
					inLinkParams[inParamName] = inParamValue;
				}
			}
		}
		return inLinkParams;
	}

	private void ParseDeepLink( FBResult inResult )
	{
		Debug.Log( "Deep link result: " + Stringify( inResult ) );
	}
	
	protected void ParseLikeResult( FBResult inResponse, Action<bool> inOnDoesLike, bool inShouldSendToFacebookIfNot )
	{
		bool doesLike = false;
		Debug.Log( "Facebook Like Response: " + Stringify( inResponse ) );
		// Counts as a like only when the response object has "likes" containing a non-empty "data"
		// array.
		if( string.IsNullOrEmpty( inResponse.Error ) )
		{
			JSONNode joData = JSON.Parse( inResponse.Text, "FBLikeResult" );
			JSONNode likesData;
			if( joData.AsObject.TryGetValue( "likes", out likesData ) )
			{
				JSONNode joLikeData;
				likesData.AsObject.TryGetValue( "data", out joLikeData );
				if( joLikeData.AsArray != null && joLikeData.AsArray.Count > 0 )
				{
					doesLike = true;
				}
			}
		}
		if( doesLike )
		{
			inOnDoesLike( true );
		}
		else if( inShouldSendToFacebookIfNot )
		{
			Instance.SendUserToLike( FanPageFacebookID, inOnDoesLike );
		}
		else
		{
			inOnDoesLike( false );
		}
	}
	
	public bool TryGetHighScore( string inPlayerID, out long outHighScore )
	{
		// Answers only from the last loaded leaderboard; before any successful load it returns
		// false with a score of 0.
		if( _Leaderboard != null )
		{
			return _Leaderboard.TryGetScoreByID( inPlayerID, out outHighScore );
		}
		else
		{
			outHighScore = 0;
			return false;
		}
	}
	
	protected void OnLoadScores( FBResult inResponse, Action inOnLoaded )
	{
		Debug.Log( "LoadScores: " + Stringify( inResponse ) );
		
		// Replaced on every call, including failed ones, so IDs left unfetched by an earlier load
		// are dropped.
		_PlayerPhotosToLoad = new Queue<string>();
		if( string.IsNullOrEmpty( inResponse.Error ) )
		{
			// A new leaderboard is built only on success, so an error response keeps the previous
			// one.
			_Leaderboard = new Leaderboard( DefaultLeaderboardId );
			JSONClass joLeaderboardData = JSON.Parse( inResponse.Text, "FacebookLoadScores" ).AsObject;
			JSONNode joScores;
			if( joLeaderboardData != null && joLeaderboardData.TryGetValue( "data", out joScores ) )
			{
				JSONArray joScoreArray = joScores.AsArray;
				if( joScoreArray != null )
				{
					// Ranks start at 1 and advance only for entries that have a score and a user
					// with both name and id, so skipped entries leave no gaps. If the second of
					// three entries lacks a user, the ranks are 1 and 2. Scores are shown with
					// group separators, so 12345 becomes "12,345" in English cultures.
					int i = 1;
					foreach( JSONNode joScoreNode in joScoreArray )
					{
						JSONClass joScoreObject = joScoreNode.AsObject;
						JSONNode scoreNode;
						if( joScoreObject.TryGetValue( "score", out scoreNode ) )
						{
							long score = scoreNode.AsLong;
							
							JSONNode userNode;
							if( joScoreObject.TryGetValue( "user", out userNode ) )
							{
								JSONClass userObject = userNode.AsObject;
								string friendName;
								string friendID;
								if( userObject != null && userObject.TryGetValue( "name", out friendName ) && userObject.TryGetValue( "id", out friendID ) )
								{
									_PlayerPhotosToLoad.Enqueue( friendID );
									_Leaderboard.Add( new LeaderboardEntry( this, friendID, friendName, score, score.ToString( "n0" ), i++ ) );
								}
							}
						}
					}
				}
			}
		}
		// The loaded callback fires before photo fetching starts, so entries can be shown before
		// their photos are cached.
		if( inOnLoaded != null )
		{
			inOnLoaded();
		}
		LoadNextPlayerPhoto();
	}
	
	private Queue<string> _PlayerPhotosToLoad;

	private void LoadNextPlayerPhoto()
	{
		// Fetches photos one at a time. Each request's handler calls back into this method, and an
		// ID whose file already exists recurses straight to the next ID, until the queue is empty.
		if( _PlayerPhotosToLoad.Count > 0 )
		{
			string playerId = _PlayerPhotosToLoad.Dequeue();
			if( !DoesPhotoExistForPlayer( playerId ) )
			{
				// Relative Graph path asking for a 128x128 picture of that user.
				string photoURL = playerId+"/picture?width=128&height=128";
				Debug.Log( "Loading photo for "+playerId+" from url " + photoURL );
				FB.API( photoURL, Facebook.HttpMethod.GET, ( FBResult inResult ) => { HandlePhotoLoaded( inResult, playerId ); }, null );
			}
			else
			{
				Debug.Log( "already have photo for player: " + playerId + " at " + GetPlayerPhotoPath( playerId ) );
				LoadNextPlayerPhoto();
			}
		}
	}
	
	private bool DoesPhotoExistForPlayer( string inPlayerID )
	{
		return System.IO.File.Exists( GetPlayerPhotoPath( inPlayerID ) );
	}
	
	private void HandlePhotoLoaded( FBResult inResult, string inPlayerId )
	{
		// Runs on errors too, so one failed photo does not stop the chain. Only a result carrying
		// a texture is saved, as PNG, to the path that GetCachedPhotoURL later checks.
		if( string.IsNullOrEmpty( inResult.Error ) == false )
		{
			Debug.Log( "Error loading photo: " + inResult.Error );
		}
		else if( inResult.Texture )
		{
			string inFileName = GetPlayerPhotoPath( inPlayerId );
			byte[] bytes = inResult.Texture.EncodeToPNG();
			Debug.Log( "Saving size " + bytes.Length + " to path: " + inFileName );
			Utils.WriteAllBytes( inFileName, bytes );
		}
		LoadNextPlayerPhoto();
	}

	public void UpdateLeaderboard( string inLeaderboardId, Action inOnUpdated )
	{
		// Only the default leaderboard id triggers a reload; any other id just gets the callback
		// at once, and a null callback is allowed.
		if( DefaultLeaderboardId == inLeaderboardId )
		{
			LoadScores( inOnUpdated );
		}
		else if( inOnUpdated != null )
		{
			inOnUpdated();
		}
	}

	public int FriendCount
	{
		get
		{
			// Counts every loaded entry, which can include the signed-in user's own entry;
			// AddSocialPlayersToList is the method that filters that entry out.
			if( _Leaderboard != null )
			{
				return _Leaderboard.Entries.Count;
			}
			else
			{
				return 0;
			}
		}
	}

	public void AddSocialPlayersToList( List<SocialPlayer> inSocialPlayers )
	{
		// Appends one player per entry except the signed-in user's, without clearing or
		// deduplicating the caller's list.
		if( _Leaderboard != null )
		{
			foreach( LeaderboardEntry entry in _Leaderboard.Entries )
			{
				if( entry.ID != _UserID )
				{
					SocialPlayer inPlayer = new SocialPlayer( entry.ID, entry.Name, entry.Name, true, this );
					inSocialPlayers.Add( inPlayer );
				}
			}
		}
		else
		{
			Debug.Log( "Leaderboard is null, so not loading players" );
		}
	}

	public Leaderboard GetLeaderboard( string inLeaderboardId )
	{
		// Returns null when signed out or for any id other than the default, even if scores were
		// loaded earlier.
		if( DefaultLeaderboardId == inLeaderboardId && IsSignedIn )
		{
			return _Leaderboard;
		}
		else
		{
			return null;
		}
	}

	public string PlayerName
	{
		get { return _UserName; }
	}
	
	public string PlayerID
	{
		get { return _UserID; }
	}

	public int LeaderboardPriority
	{
		get { return 2; }
	}

	private string GetPlayerPhotoPath( string inPlayerID )
	{
		// The cache file is "FB" plus the ID plus ".png" in the persistent data folder; ID 42
		// gives FB42.png.
		return System.IO.Path.Combine( Application.persistentDataPath, "FB"+ inPlayerID + ".png" );
	}

	public string GetCachedPhotoURL( string inPlayerID )
	{
		if( DoesPhotoExistForPlayer( inPlayerID ) )
		{
			return "file://" + GetPlayerPhotoPath( inPlayerID );
		}
		else
		{
			return DefaultSocialServicesProvider.Instance.GetDefaultPhotoURLForPlayer( inPlayerID );
		}
	}
	
	public abstract void CacheUserInfo();

	public bool ShowGlobalLeaderboard( string inLeaderboardId )
	{
		// Always reports false, because this provider offers no native global leaderboard view.
		return false;
	}
	
	public bool DoesSupportGifting
	{
		get { return true; }
	}
	
	public bool ShouldShrinkName
	{
		get
		{
			return true;
		}
	}
	
	public ISocialServicesProvider SocialServicesProvider
	{
		get { return this; }
	}
	
	// =========================================================================
	// Abstract Functions
	// =========================================================================
	
	public abstract void SignOut();
	public abstract void LoginWithAllPermissions( string[] inAllPermissions, Action inOnLoginSuccess, Action<string> inOnLoginFail );
	public abstract void LoginWithPermissions( string[] inDesiredReadPermissions, string[] inDesiredPostPermissions, Action inOnLoginSuccess, Action<string> inOnLoginFail );
	
	//Sends an action game request to a friend
	public abstract void SendMessage( SocialMessage inMessage, Action<bool, SocialMessage> inOnSocialMessage );
	public abstract void SendMessageToMany( SocialMessage inMessage, List<SocialPlayer> inRecipients, Action<bool, SocialMessage, List<SocialPlayer>> inOnSocialMessage );
	
	//Invites friends to install the app
	public abstract void InviteFriends( Action<string, int> inOnFriendsInvited, string inData );

	public abstract void GetAppRequests( Action inOnDone );
	public abstract void DeleteMessage( SocialMessage inMessage );

	public abstract void DoesLike( string inID, Action<bool> inOnDoesLike, bool inShouldSendToFacebookIfNot );
	public abstract void SendUserToLike( string inProfileID, Action<bool> inOnDoesLikeResult );
	public abstract void SendUserToProfile( string inProfileID );

	public abstract void ReportScore( long inScore, string inLeaderboardId );

	public abstract void LoadScores( Action inOnLoaded );
	
	public abstract void HandleApplicationPause( bool inIsPaused );
	
	public string GetIconSpriteName()
	{
		return "FacebookIcon";
	}
	
	
	// =========================================================================
	// Member Variables
	// =========================================================================
	protected Leaderboard _Leaderboard;
	
	/// <summary>
	/// Set by subclasses; IsSignedIn stays false until this is true.
	/// </summary>
	protected bool _IsInitted;
	
	protected string _UserName;
	/// <summary>
	/// Compared against leaderboard entry IDs so that the signed-in user is left out of the friend
	/// list.
	/// </summary>
	protected string _UserID;
	
	protected bool _HasPostedSuccesfully;
}
