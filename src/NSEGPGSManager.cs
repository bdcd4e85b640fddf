/*
 * Bridges Google Play Games services to the game's achievement, cloud save, leaderboard and social
 * interfaces through one lazily created instance. The private constructor subscribes the plugin
 * callbacks once, so the results of asynchronous calls (sign-in, score loads, achievement updates,
 * saved games) arrive in the handlers below. Sign-in walks a small state machine: a silent attempt
 * first, then an interactive one if that fails. The first success records the player, syncs
 * achievement progress, loads scores for DefaultLeaderboardName and loads the saved game.
 * Leaderboard loads share one pending name and one pending callback, and saved game data reaches
 * the caller through the action given to InitForLoading.
 */
using UnityEngine;
using System.Collections.Generic;

public class NSEGPGSManager : IAchievementProvider, ICloudSaveProvider, ILeaderboardProvider, ISocialServicesProvider 
{
	/// <summary>
	/// Created on the first read of Instance; the constructor runs only then, so the event
	/// subscriptions happen once for this instance.
	/// </summary>
	private static NSEGPGSManager _Instance;

    /// <summary>
    /// Pending callback from UpdateLeaderboard. Only one is held, so a second UpdateLeaderboard
    /// before the first load returns replaces it. FireAndClearOnLeaderboardLoaded clears it after a
    /// successful load.
    /// </summary>
    System.Action _OnLeaderboardLoaded;
    /// <summary>
    /// Name of the board whose scores were last requested. HandleLoadScoresSucceeded files the
    /// returned scores under this name, because its event delivers only the score list.
    /// </summary>
    string _LoadingLeaderboarName;

	/// <summary>
	/// Private so the only way in is Instance, which keeps each handler subscribed once; a second
	/// instance would receive every event as well.
	/// </summary>
	private NSEGPGSManager() 
	{
		GPGManager.authenticationSucceededEvent 	+= HandleAuthenticationSuccess;
		GPGManager.authenticationFailedEvent 		+= HandleAuthenticationFailure;

		GPGManager.licenseCheckFailedEvent 			+= HandleLicenseCheckFailure;

		GPGManager.submitScoreFailedEvent 			+= HandleSubmitScoreFailed;
		GPGManager.submitScoreSucceededEvent 		+= HandleSubmitScoreSucceeded;
		GPGManager.loadScoresFailedEvent 			+= HandleLoadScoresFailed;
		GPGManager.loadScoresSucceededEvent 		+= HandleLoadScoresSucceeded;

        GPGManager.unlockAchievementFailedEvent     += UnlockAchievementFailedEvent;
        GPGManager.unlockAchievementSucceededEvent  += UnlockAchievementSucceededEvent;
        
        GPGManager.incrementAchievementFailedEvent  += IncrementAchievementFailedEvent;
        GPGManager.incrementAchievementSucceededEvent += IncrementAchievementSucceededEvent;

        GPGManager.profileImageLoadedAtPathEvent    += HandleProfilePhotoLoaded;
        GPGManager.LoadSavedGameSucceededEvent      += HandleLoadSavedGameSucceeded;
        GPGManager.LoadSavedGameFailedEvent         += HandleLoadSavedGameFailed;
        GPGManager.SavedGameConflictEvent           += HandleSavedGameConflict;
        GPGManager.ResolveSavedGameFailedEvent      += HandleResolveSavedGameFailed;
        GPGManager.SaveSavedGameSucceededEvent      += HandleSaveSavedGameSucceeded;
        GPGManager.SaveSavedGameFailedEvent         += HandleSaveSavedGameFailed;

        PlayGameServices.setAchievementToastSettings(GPGToastPlacement.TOAST_PLACEMENT_BOTTOM_CENTER,0);
	}
	
	////////////////////////////////////////// properties //////////////////////////////////////////////
	
	public static NSEGPGSManager Instance 
	{
		get 
		{
			if (_Instance == null)
				_Instance = new NSEGPGSManager();
			return _Instance;
		}
	}

    public string DefaultLeaderboardName { get; set; }
    public string PlayerName { get; private set; }
    public string PlayerID { get; private set; }
	/// <summary>
	/// Set on the first successful authentication and not reset by SignOut, so the setup in
	/// HandleAuthenticationSuccess runs once for this instance.
	/// </summary>
	private bool _HasAuthenticatedOnce;

	/// <summary>
	/// Tracks the sign-in flow. None allows a new SignIn, Silently and Noisily mark an attempt in
	/// progress, and Done marks the first success. The failure handler reads Silently to decide
	/// whether to fall back to the interactive attempt.
	/// </summary>
	AuthenticationStep _AuthenticationStep;
	private enum AuthenticationStep { None, Silently, Noisily, Done }

        public int LeaderboardPriority { get { return 1; } }

	////////////////////////////////////////// internal httpy stuff //////////////////////////////////////////////

	private Dictionary<string, string> _PlayerProfilePhotoCache = new Dictionary<string, string>();

	private Dictionary<string, Leaderboard> _Leaderboards = new Dictionary<string, Leaderboard>();
	/// <summary>
	/// Maps game leaderboard names to service IDs. ReportScore, ShowGlobalLeaderboard and
	/// StartUpdatingFriendScores index it directly, so a name other than "GameScore" throws
	/// KeyNotFoundException and a null name throws ArgumentNullException.
	/// </summary>
	private Dictionary<string, string> _LeaderboardNameToIdMap = new Dictionary<string, string>() 
        { { "GameScore", "YOUR_LEADERBOARD_ID" } };

	////////////////////////////////////////// login stuff //////////////////////////////////////////////

	public void SignIn()
	{
		
		 Debug.Log("NSEGPGSManager.SignIn");
		// Any step other than None means an attempt is running or has succeeded, so the call only
		// logs. SignOut or a failed interactive attempt returns the step to None.
		if (_AuthenticationStep == AuthenticationStep.None)
		{
			// When the plugin already holds a session, the success handler runs straight away
			// without a silent attempt; the step becomes Done inside it only on the first success.
			if (PlayGameServices.isSignedIn())
			{
				Debug.Log("NSEGPGSManager. already signed in!");
				// use player id as reference in case of sorting wrangling down the line...
				HandleAuthenticationSuccess(PlayGameServices.getLocalPlayerInfo().playerId);
			} 
			else
			{
				Debug.Log("NSEGPGSManager. trying to auth silently");
				// Set before the call so HandleAuthenticationFailure knows to escalate to
				// PlayGameServices.authenticate.
				_AuthenticationStep = AuthenticationStep.Silently;
				PlayGameServices.attemptSilentAuthentication();
			}
		}
		else
		{
			Debug.Log("NSEGPGSManager: _AuthenticationStep: " + _AuthenticationStep);
		}
	}

    public bool DoesAllowSignOut { get { return true; } }

    public bool DoesAllowSignIn { get { return true; } }  // nb: the bug where calls to sign weren't stopping in the abstract version
    public void ShowManualSignInRequest() {}
    
	public void SignOut()
	{
		PlayGameServices.signOut();
		// Resetting the step lets the next SignIn start a new attempt; the cached PlayerID,
		// PlayerName and _HasAuthenticatedOnce are left as they are.
		_AuthenticationStep = AuthenticationStep.None;
	}
	
	public bool IsSignedIn 
	{
		get { return PlayGameServices.isSignedIn(); }
	}

    public ILeaderboardProvider LeaderboardProvider { get { return this; } }

	#region iLeaderboardProvider impl	
	public void ReportScore(long inScore, string inLeaderboardName)
	{
        var leaderboardId = _LeaderboardNameToIdMap[inLeaderboardName];
		// The outcome arrives through HandleSubmitScoreSucceeded or HandleSubmitScoreFailed, which
		// only log it.
		PlayGameServices.submitScore(leaderboardId, inScore);
	}
	#endregion

	public bool ShowGlobalLeaderboard(string inLeaderboardName)
	{
        var leaderboardId = _LeaderboardNameToIdMap[inLeaderboardName];
		// Reports true as soon as the request is made; the board opens with the all-time span.
		PlayGameServices.showLeaderboard(leaderboardId, GPGLeaderboardTimeScope.GPG_LEADERBOARD_SPAN_ALL_TIME);
		return true;
	}

    /// <summary>
    /// Gifting is offered only in debug builds.
    /// </summary>
    public bool DoesSupportGifting { get { return Debug.isDebugBuild; } }

	#region iSocialServicesProvider impl	
	
	public void AddSocialPlayersToList(List<SocialPlayer> inSocialPlayers)
	{
		Debug.Log("NSEGPGSManager.adding social players to list...");
		
		// Reads the scores cached by the last successful load, so players appear only after a load
		// for DefaultLeaderboardName has completed. With nothing cached, the list is left
		// unchanged. DefaultLeaderboardName must be set, because a null key throws in the
		// dictionary lookup.
		var leaderboard = GetLeaderboard(DefaultLeaderboardName);
		if (leaderboard == null)
			return;
		foreach (var entry in leaderboard.Entries)
		{
			Debug.Log ("entry.ID: " + entry.ID + " entry.Name: " + entry.Name);
			// The entry's name fills both name arguments of SocialPlayer.
			inSocialPlayers.Add(new SocialPlayer(entry.ID, entry.Name, entry.Name, true, this));
		}
	}
	
	public void SendMessage(SocialMessage inMessage, System.Action<bool, SocialMessage> inOnSent)
	{
		// Messaging is not supported on this service, so the callback is told false at once,
		// synchronously, with the message it was given.
		inOnSent(false, inMessage);
	}
	
	public void SendMessageToMany(SocialMessage inMessage, List<SocialPlayer> inRecipients, 
		System.Action<bool, SocialMessage, List<SocialPlayer>> inOnSent)
	{
		inOnSent(false, inMessage, inRecipients);
	}

	public void DeleteMessage(SocialMessage inSocialMessage) {} // N/A yet on g+
	
	#endregion iSocialServicesProvider impl	

    #region SocailPlayer icon url 

    public bool ShouldShrinkName { get { return true; } }
    
    #endregion SocailPlayer icon url 

    public ISocialServicesProvider SocialServicesProvider { get { return this; } }

	#region iSocialProvider
    public void IssueScoreChallenge(long inScore, long inContext, string inLeaderboardName,
        SocialPlayer[] inPlayers, string inMessage) {}
    
	#endregion one day
	
	#region caching player photos
	
	public void HandleProfilePhotoLoaded(string inPhotoPath, string inUserData)
	{
		Debug.Log("NSEGPGSManager.HandleProfilePhotoLoaded: " + inPhotoPath + " for user data " + inUserData);
		_PlayerProfilePhotoCache[inUserData] = "file://" + inPhotoPath;
	}

	public void HandleProfilePhotoFailed(string inReason)
	{
		Debug.Log("NSEGPGSManager.HandleProfilePhotoFailed: " + inReason);
	}

	// nb: caller must be listening for HandleProfilePhotoLoaded
	public string GetCachedPhotoURL(string inString)
	{
		string rVal = null;
		// Returns null until the image for that ID has loaded, because TryGetValue leaves rVal
		// null on a miss.
		_PlayerProfilePhotoCache.TryGetValue(inString, out rVal);
		
		Debug.Log("NSEGPGSManager.GetCachedPhotoURL for " + inString + " is " + rVal);
		return rVal;
	}
	#endregion caching player photos
	
	#region Leaderboards stuff
	public bool TryGetLeaderboardScore(string inPlayerID, string inLeaderboardName, out long outScore)
	{
		// Zero is the score handed back when the board is not cached or has no entry for the
		// player; the method then returns false.
		outScore = 0L;
		var theLeaderboard = GetLeaderboard(inLeaderboardName);
		if (theLeaderboard != null)
		{
			if (theLeaderboard.TryGetScoreByID(inPlayerID, out outScore))
				return true;
		}
		
		return false;
	}
	
	public Leaderboard GetLeaderboard(string inLeaderboardName)
	{
		Leaderboard rVal = null;
		_Leaderboards.TryGetValue(inLeaderboardName, out rVal);
		return rVal;
	}

	public void UpdateLeaderboard(string inLeaderboardName, System.Action inOnLoaded) 
	{
		// Replaces any callback still waiting. It fires only when scores load successfully;
		// HandleLoadScoresFailed leaves it stored.
		_OnLeaderboardLoaded = inOnLoaded;
		StartUpdatingFriendScores(inLeaderboardName);	
	}
	#endregion Leaderboards stuff

	#region Achievements
    public string AchievementProviderName { get { return "GPGS"; } }
    public string AchievementIdKey { get { return "GPGS"; } }

    public void SubmitAchievmentRatio(string inId, float inRatio, int inPercentDelta)
    {
        // Progress is sent as an increment of inPercentDelta steps; for example, a delta of 15
        // adds 15 steps. The outcome returns through the increment events below.
        PlayGameServices.incrementAchievement(inId, inPercentDelta);

    }
    
    public void UnlockAchievement(string inId)
    {
        PlayGameServices.unlockAchievement(inId, true);
    }

    public bool ShowAchievements() 
    {
        PlayGameServices.showAchievements();
        return true; 
    }

    // Callbacks, all right...for ALL THE THINGS?

    void UnlockAchievementFailedEvent(string inId, string inError)
    {
        Debug.Log ("NSEGPGSManager.UnlockAchievementFailedEvent: " + inError);
        // Both failure events report false and both success events report true to the shared
        // achievement manager, tagged with the "GPGS" provider name.
        PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inId, false);
    }

    void UnlockAchievementSucceededEvent(string inId, bool inIsNewlyUnlocked)
    {
        PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inId, true);
    }

    void IncrementAchievementFailedEvent(string inId, string inError)
    {
        Debug.Log ("NSEGPGSManager.IncrementAchievementFailedEvent: " + inError);
        PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inId, false);
    }
    
    void IncrementAchievementSucceededEvent(string inId, bool inDidSuceed) 
    {
        PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inId, true);
    }

    void UpdateAchievementProgressFromGoogle()
    {
        List<GPGAchievementMetadata> gAchievements = PlayGameServices.getAllAchievementMetadata();
        Debug.Log ("NSEGPGSManager Fetching achievement data from google returned: " + gAchievements.Count + " achievements");
        // Indexes the metadata by achievement ID; if an ID repeats, the last metadata wins.
        var lookup = new Dictionary<string, GPGAchievementMetadata>();
        foreach (GPGAchievementMetadata a in gAchievements)
        {
            lookup[a.achievementId] = a;
        }
            
        var tracker = PersistentPlayerData.Instance.AchievementTracker;
        foreach (Achievement sharedAchievement in PlatformServices.Instance.AchievementManager.Achievements)
        {
            var allIds = sharedAchievement.Ids;
            // The service ID is read under the "GPGS" key; shared achievements with no matching
            // metadata are skipped.
            var myId = allIds[AchievementIdKey];
            GPGAchievementMetadata ggAch;
            if (lookup.TryGetValue(myId, out ggAch))
            {
                var progress = tracker.GetAchievementProgress(sharedAchievement.DefaultId);
                // The service's progress value is converted to float and stored as this provider's
                // submitted ratio in the local tracker.
                progress.RecordSubmittedRatio(AchievementIdKey, (float)ggAch.progress);
            }
        }
    }
    #endregion

	#region google+ callbacks
	private void HandleLicenseCheckFailure()
	{
		Debug.LogError ("NSEGPGSManager.HandleLicenseCheckFailure: Uhoh, a licence check failed- I don't even know what that means. I think it means the user shouldn't be running this game");
	}

	private void HandleSubmitScoreFailed(string inLeaderboardId, string inError)
	{
		Debug.Log("NSEGPGSManager.HandleSubmitScoreFailed: Submitting score to " + inLeaderboardId + " failed with error: " + inError);	
	}

	private void HandleSubmitScoreSucceeded(string inLeaderboardId, Dictionary<string, object> inData)
	{
		Debug.Log ("NSEGPGSManager.HandleSubmitScoreSucceeded: Submitting score to " + inLeaderboardId + " succeeded!");	
	}

	private void HandleAuthenticationSuccess(string inUserID)
	{
		Debug.Log("NSEGPGSManager.HandleAuthenticationSuccess: " + inUserID);
		
		// re-success		
		// https://developers.google.com/games/services/android/troubleshooting#AuthorizationAlreadyInProgressException
		if (!_HasAuthenticatedOnce)
		{
			PlayerID = inUserID;
			PersistentPlayerData.Instance.AccountData.GooglePlayId = inUserID;
			_HasAuthenticatedOnce = true;
			_AuthenticationStep = AuthenticationStep.Done;
			var userInfo = PlayGameServices.getLocalPlayerInfo();
			PlayerName = userInfo.name;
			Debug.Log("NSEGPGSManager: Authentication successful.  Hello " + PlayerName);
			UpdateAchievementProgressFromGoogle();

            // Loads scores and the saved game right after sign-in. The saved game reaches the
            // caller through _OnIncomingCloudData if InitForLoading has been called.
            // DefaultLeaderboardName must be set by now, because StartUpdatingFriendScores indexes
            // the name map with it.
            StartUpdatingFriendScores(DefaultLeaderboardName);
            GPSavedGames.LoadSavedGame(_DefaultFileName);
		}
	}
	
	private void HandleLoadScoresFailed(string inLeaderboardId, string inError)
	{
		Debug.Log("NSEGPGSManager.HandleLoadScoresFailed for " + inLeaderboardId + " failed with error: " + inError);	
	}
	private void HandleLoadScoresSucceeded(List<GPGScore> inScores)
	{
		Debug.Log("NSEGPGSManager.HandleLoadScoresSucceeded");	

		// The board is named from _LoadingLeaderboarName, so if two loads overlap, both results
		// are filed under the name requested last.
		var leaderboardScores = new Leaderboard(_LoadingLeaderboarName);
		
		foreach (var score in inScores)
		{
			leaderboardScores.Add(new LeaderboardEntry(this, score.playerId, score.displayName, (long)score.value, score.formattedScore, (int)score.rank));
			// Requests each player's avatar with the player ID as user data, which
			// HandleProfilePhotoLoaded uses as the cache key.
			PlayGameServices.loadProfileImageForUri(score.avatarUrl, score.playerId);
		}
		
		// Replaces the whole cached board for that name rather than merging entries.
		_Leaderboards[leaderboardScores.LeaderboardName] = leaderboardScores;
		FireAndClearOnLeaderboardLoaded();
	}

    private void FireAndClearOnLeaderboardLoaded()
    {
		// Clearing the field before invoking lets the callback start another UpdateLeaderboard and
		// register a new callback without that one being wiped afterwards.
		if (_OnLeaderboardLoaded != null) 
		{
			var anon = _OnLeaderboardLoaded;
			_OnLeaderboardLoaded = null;
			anon();
		}
    }
    #endregion

	#region authenticate callbacks

	private void HandleAuthenticationFailure(string inFailure)
	{
		Debug.Log("NSEGPGSManager.HandleAuthenticationFailure: " + inFailure + " when step was " + _AuthenticationStep);
		// A failed silent attempt escalates to the interactive one once. A failure during the
		// interactive attempt, or at any other step, returns to None so SignIn can be called
		// again.
		if (_AuthenticationStep == AuthenticationStep.Silently)
		{
			Debug.Log("NSEGPGSManager: was authing silently, so let's try noisily!");
			_AuthenticationStep = AuthenticationStep.Noisily;
			PlayGameServices.authenticate();
		}
		else
		{
			_AuthenticationStep = AuthenticationStep.None;
		}
	}
	#endregion
	
	#region API calls
    
	private void StartUpdatingFriendScores(string inLeaderboardName)
	{
        var leaderboardId = _LeaderboardNameToIdMap[inLeaderboardName];
        // Stored before the request so the success handler can name the board.
        _LoadingLeaderboarName = inLeaderboardName;

        // allTime is the only one that includes your score
            // friends only becuase the cloud save provider needs the scores
			PlayGameServices.loadScoresForLeaderboard(leaderboardId, GPGLeaderboardTimeScope.GPG_LEADERBOARD_SPAN_ALL_TIME, true, false); // friend score, allTime
	}
	#endregion
	#region ICloudSaveProvider impl
    
    public string GetIconSpriteName() { return "GooglePlusIcon"; }
            
    // will queue via ResolveData
    public void SaveData(string inData)
    {
        Debug.Log ("NSEGPGSManager.SaveData, signed in: " + IsSignedIn);
        // Writes only when signed in; otherwise the call does nothing.
        if (IsSignedIn)
            GPSavedGames.SaveSavedGame(_DefaultFileName, inData);
    }

    public void ResolveData(string inVersion, string inData)
    {
        Debug.Log ("NSEGPGSManager.ResolveData, signed in: " + IsSignedIn);
        // Passes back the version received in HandleSavedGameConflict so the plugin can settle
        // that conflict with inData.
        if (IsSignedIn)
            GPSavedGames.ResolveSavedGame(_DefaultFileName, inVersion, inData);
    }

    /// <summary>
    /// Every saved game call uses this one name, so the game keeps a single cloud slot.
    /// </summary>
    private readonly string _DefaultFileName = "DefaultMaxAxeSave"; // MAGIC
    
    private System.Action<string, string> _OnIncomingCloudData;
    /// <summary>
    /// Stores the receiver before loading. When not signed in, the load happens later from
    /// HandleAuthenticationSuccess on the first successful sign-in.
    /// </summary>
    public void InitForLoading(System.Action<string, string> inOnLoaded)
    {
        Debug.Log ("NSEGPGSManager.InitForLoading");
        _OnIncomingCloudData = inOnLoaded;
        if (IsSignedIn)
                    GPSavedGames.LoadSavedGame(_DefaultFileName);
    }
                
    #region savedgames callbacks
            
    private void HandleLoadSavedGameSucceeded(string inKey, string inData)
    {
        // isEmpty is true when inData has characters, so the length is logged and the receiver
        // runs only then; a null or empty load reaches no receiver.
        bool isEmpty = !string.IsNullOrEmpty(inData);
        Debug.Log ("NSEGPGSManager.HandleLoadSavedGameSucceeded: " + inKey + " and data length: " + (isEmpty? inData.Length : 0));
        // A null version marks a plain load, as opposed to a conflict.
        if (_OnIncomingCloudData != null && isEmpty)
            _OnIncomingCloudData(null, inData);
    }
    
    private void HandleLoadSavedGameFailed(string inError)
    {
        Debug.Log ("NSEGPGSManager.HandleLoadSavedGameFailed: " + inError);
    }
            
    private void HandleSavedGameConflict(string inKey, string inVersion, string inResultData, string inConflictData,
        string inOperation)
    {
        Debug.Log ("NSEGPGSManager.HandleSavedGameConflict key: " + inKey + " Version: " + inVersion + " inOperation: " + inOperation);
        // The receiver gets the conflict's version and result data; passing that version to
        // ResolveData settles the conflict.
        if (_OnIncomingCloudData != null)
            _OnIncomingCloudData(inVersion, inResultData);
    }
    
    private void HandleSaveSavedGameSucceeded(string inKey, string inData)
    {
        // The saved data is parsed into a PersistentPlayerData only to log its string form.
        Debug.Log ("NSEGPGSManager.HandleSaveSavedGameSucceeded: " + inKey + "\n" + new PersistentPlayerData(inData));
    }
    
    private void HandleResolveSavedGameFailed(string inError)
    {
        Debug.Log ("NSEGPGSManager.HandleResolveSavedGameFailed: " + inError);
    }
            
    private void HandleSaveSavedGameFailed(string inError) 
    {
        Debug.Log ("NSEGPGSManager.HandleSaveSavedGameFailed: " + inError);
    }
	#endregion saved games callbacks

	#endregion

    public enum RetrievalState
    {
        Padding = 0,
        Friends = 1,
    }
}
