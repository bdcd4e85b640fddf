using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using JSONObject = Assets.Scripts.Utils.Json.JSONObject;


/// <summary>
/// NORVEVO china gaming services manager.
/// </summary>
public class NORVEVOChinaGameServicesManager 
	:	ILeaderboardProvider,
		IAchievementProvider,
		ISocialServicesProvider,
		ICloudSaveProvider
{
	#region Fields

	/// <summary>
	/// Created lazily on the first Instance read. Creating it starts sign-in and wires every native
	/// listener event.
	/// </summary>
	private static NORVEVOChinaGameServicesManager	sInstance = null;
	private Action<string, string>				mOnIncomingCloudData = null;

	/// <summary>
	/// Whether the player is signed in.
	/// </summary>
	public bool _IsSignedIn = false;
	private string m_PlayerName = string.Empty;
	private string	m_PlayerId = string.Empty;

	private Action	mOnLeaderboardLoaded = null;

	private Rester						mRester = null;
	private Dictionary<string, string>	mPlayerProfilePhotoCache = new Dictionary<string, string>();
	private Dictionary<string, Leaderboard>	_Leaderboards = new Dictionary<string, Leaderboard>();

	/// <summary>
	/// Every save, load and resolve uses this single slot name.
	/// </summary>
	private readonly string DEFAULT_FILE_NAME = "DefaultMaxAxeSave"; 
	#endregion

	/// <summary>
	/// Initializes a new instance of the <see cref="NORVEVOChinaGameServicesManager"/> class.
	/// </summary>
	private	NORVEVOChinaGameServicesManager(){
		// Setup our listener events
		Debug.Log(" ***************************** STARTING NORVEVOChinaGameServicesManager");

		
		// Listen for all of our events
		mRester = Rester.StaticCreate();
		
		// Sign-in starts as part of construction, so the first Instance access triggers it.
		SignIn();

		NORVEVOChinaServicesListener.UpdateAchievementSucceededEvent	+= HandleUpdateAchievementCompleted;		
		NORVEVOChinaServicesListener.UpdateAchievementFailedEvent		+= HandleUpdateAchievementFailed;
		
		
		// Listening to the events on the listener.
		NORVEVOChinaServicesListener.SignInSucceededEvent		+= HandleSignInSucceeded;		
		NORVEVOChinaServicesListener.SignInFailedEvent			+= HandleSignInFailed;
		NORVEVOChinaServicesListener.SignOutSucceededEvent		+= HandleSignOutSucceeded;
		NORVEVOChinaServicesListener.SignInFailedEvent			+= HandleSignOutFailed;

		NORVEVOChinaServicesListener.RequestScoresSucceededEvent += HandleRequestScoresSucceeded;
		NORVEVOChinaServicesListener.RequestScoresFailedEvent	+= HandleRequestScoresFailed;
		
		NORVEVOChinaServicesListener.LoadSavedGameSucceededEvent += HandleLoadSavedGameSucceeded;
		NORVEVOChinaServicesListener.LoadSavedGameFailedEvent	+= HandleLoadSavedGameFailed;
		
		NORVEVOChinaServicesListener.SavedGameConflictEvent		+= HandleSavedGameConflict;
		NORVEVOChinaServicesListener.ResolveSavedGameFailedEvent	+= HandleResolveSavedGameFailed;
		
		NORVEVOChinaServicesListener.SaveSavedGameSucceededEvent	+= HandleSaveSavedGameSucceeded;
		NORVEVOChinaServicesListener.SaveSavedGameFailedEvent	+= HandleSaveSavedGameFailed;
	}
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static NORVEVOChinaGameServicesManager Instance {
		get {
			if(sInstance == null){
				sInstance = new NORVEVOChinaGameServicesManager();
			}
			return sInstance;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="NORVEVOChinaGameServicesManager"/> do allows sign out.
	/// </summary>
	/// <value>
	/// <c>true</c> if do allows sign out; otherwise, <c>false</c>.
	/// </value>
	public bool DoesAllowSignOut {
		get {
			return NORVEVOChinaServicesBinding.DoesAllowSignOut();
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="NORVEVOChinaGameServicesManager"/> do allows sign in.
	/// </summary>
	/// <value>
	/// <c>true</c> if do allows sign in; otherwise, <c>false</c>.
	/// </value>
	public bool DoesAllowSignIn {
		get {
			return true;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="NORVEVOChinaGameServicesManager"/> is signed in.
	/// </summary>
	/// <value>
	/// <c>true</c> if is signed in; otherwise, <c>false</c>.
	/// </value>
	public bool IsSignedIn {
		get { 
			return NORVEVOChinaServicesBinding.IsSignedIn();
		}
	}

	/// <summary>
	/// The board requested automatically after a successful sign-in.
	/// </summary>
	public string DefaultLeaderboardName { get; set; }
	
	/// <summary>
	/// Signs the in.
	/// </summary>
	public void SignIn() {
		Debug.Log(" ***************************** SINGING IN TO NORVEVOChinaGameServices");
		NORVEVOChinaServicesBinding.SignIn();
	}
	
	/// <summary>
	/// Shows the manual sign in request.
	/// </summary>
	public void ShowManualSignInRequest() {
		// Does nothing on this platformServices
	}
	
	/// <summary>
	/// Signs the out.
	/// </summary>
	public void SignOut() {
		NORVEVOChinaServicesBinding.SignOut();
	}
	
	
	public ILeaderboardProvider LeaderboardProvider {
		get {
			return this;
		}
	}
	
	public void AddSocialPlayersToList(List<SocialPlayer> inSocialPlayers) {
		// does nothing for now
	}
	
	
	// Initialization events.
    /// <summary>
    /// Handles the initialize succeeded.
    /// </summary>
    /// <param name='inLocalPlayer'>
    /// In local player.
    /// </param>
	void HandleSignInSucceeded(NORVEVOChinaServicesPlayer inLocalPlayer) {
		Debug.Log("NORVEVOChinaGameServices.HandleSignInSucceeded");
		
		// Stored before scores are requested so PlayerID can match the player's entry when they
		// arrive.
		m_PlayerName	= inLocalPlayer.Name;
		m_PlayerId	= inLocalPlayer.Id;
		_IsSignedIn	= true;

		// No completion callback is set here. A callback still pending from UpdateLeaderboard
		// fires on this response.
		StartUpdatingFriendScores(DefaultLeaderboardName);
	}

    /// <summary>
    /// Handles the initialize failed.
    /// </summary>
    /// <param name='inError'>
    /// In error.
    /// </param>
	void HandleSignInFailed(string inError) {	
		Debug.Log("NORVEVOChinaGameServices.HandleSignInFailed: " + inError);
	}

    /// <summary>
    /// Handles the sign out succeeded.
    /// </summary>
	void HandleSignOutSucceeded() {	
		Debug.Log("NORVEVOChinaGameServices.HandleSignOutSucceeded");
		_IsSignedIn = false;
	}
	
	/// <summary>
	/// Handles the sign out failed.
	/// </summary>
	/// <param name='inError'>
	/// In error.
	/// </param>
	void HandleSignOutFailed(string inError) {	
		Debug.Log("NORVEVOChinaGameServices.HandleSignOutFailed: " + inError);
	}


	#region Achievement Handling
	
    /// <summary>
    /// Handles the update achievement completed.
    /// </summary>
    /// <param name='inAchievementId'>
    /// In achievement identifier.
    /// </param>
	void HandleUpdateAchievementCompleted(string inAchievementId) {
		Debug.Log("NORVEVOChinaGameServicesManager.HandleUpdateAchievementCompleted");
		PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inAchievementId, true);
	}

    /// <summary>
    /// Handles the update achievement failed.
    /// </summary>
    /// <param name='inError'>
    /// In error.
    /// </param>
    /// <param name='inAchievementId'>
    /// In achievement identifier.
    /// </param>
	void HandleUpdateAchievementFailed(string inError, string inAchievementId) {
		Debug.Log("NORVEVOChinaGameServicesManager.HandleUpdateAchievementFailed");
		PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inAchievementId, false);
	}

    /// <summary>
    /// Submits the achievment ratio.
    /// </summary>
    /// <param name='inId'>
    /// In identifier.
    /// </param>
    /// <param name='inRatio'>
    /// In ratio.
    /// </param>
	public void SubmitAchievmentRatio(string inId, float inRatio, int inPercentDelta) {
		Debug.Log("NORVEVOChinaGameServicesManager.SubmitAchievmentRatio: " + inId + " inRatio: " + inRatio);
		// The ratio is scaled to a whole percent and truncated, for example 0.756 becomes 75.
		NORVEVOChinaServicesBinding.UpdateAchievementPercent(inId, (int)(inRatio*100));
	}
	
    /// <summary>
    /// Shows the achievements.
    /// </summary>
	public bool ShowAchievements() {
		Debug.Log("NORVEVOChinaGameServicesManager.ShowAchievements");
		NORVEVOChinaServicesBinding.ShowAchievements();
        return true;
	}
	
    /// <summary>
    /// Unlocks the achievement.
    /// </summary>
    /// <param name='inId'>
    /// In identifier.
    /// </param>
	public void UnlockAchievement(string inId) {
		Debug.Log("NORVEVOChinaGameServicesManager.UnlockAchievement: " + inId);
		// Unlocking is sent as a 100 percent update.
		NORVEVOChinaServicesBinding.UpdateAchievementPercent(inId, 100);
	}
	
	public string AchievementProviderName {
		get {
		   return "GameCircle";
		}
	}
	
	public string AchievementIdKey {
		get {
			return "Default";
		}
	}
	#endregion
	
	#region Scoring
	
	public string PlayerName {
		get {
			return m_PlayerName;
		}
	}
	
	public string PlayerID {
		get {
			return m_PlayerId;
		}
	}
    /// <summary>
    /// Gets the priority to sort against other leaderboard providers.
    /// </summary>
    /// <value>
    /// The priority.
    /// </value>
    public int LeaderboardPriority {
		get {
			// A higher value wins on equal scores in Leaderboard.Sort and in
			// ForceUpdatePlayerOnLeaderboard.
			return 1;
		}
	}

    /// <summary>
    /// Updates the leaderboard given a string.
    /// </summary>
    /// <param name='inLeaderboardName'>
    /// The identifier for the leaderboard to update.
    /// </param>
    public void UpdateLeaderboard(string inLeaderboardName, Action inOnLoaded) {
		// Nothing is stored or requested when not signed in, so inOnLoaded is never called then.
		// Only one callback is held, and a second call replaces an unfired one.
		if (IsSignedIn) {
            mOnLeaderboardLoaded = inOnLoaded;
			StartUpdatingFriendScores(inLeaderboardName);
		}
	}
    /// <summary>
    /// Starts updating the scores for a given leaderboard name.
    /// </summary>
    /// <param name='inLeaderboardName'>
    /// In the name of the leaderboard.
    /// </param>
    private void StartUpdatingFriendScores(string inLeaderboardName) {
        Debug.Log("NORVEVOChinaGameServicesManager.StartUpdatingFriendScores: " + inLeaderboardName);
        if(_IsSignedIn){
        	NORVEVOChinaServicesBinding.RequestScores(inLeaderboardName);
        }else{
        	Debug.LogError("NORVEVOChinaGameServicesManager Can't update leaderboards when not signed in!");
        }
    }
    
    /// <summary>
    /// Some scores were received from the game services.
    /// </summary>
    /// <param name='inScores'>
    /// In scores.
    /// </param>
    void HandleRequestScoresSucceeded(string inLeaderboardId, List<NORVEVOChinaServicesScore> inScores) {
        Debug.Log("NORVEVOChinaGameServicesManager.HandleRequestScoresSucceeded: " + inLeaderboardId);
        Leaderboard leaderboard = new Leaderboard(inLeaderboardId);
        
        foreach (NORVEVOChinaServicesScore score in inScores) {
			// Add drops repeated player IDs and keeps the first. The service's rank is overwritten
			// once the merged board is sorted.
			leaderboard.Add( new LeaderboardEntry(this, score.PlayerId, score.PlayerName, score.ScoreValue, score.ScoreString, (int)score.Rank) );
            
            // request images for these users
			StartCachingPhoto(score.PlayerId, score.AvatarUrl);
        }
        
        // save the leaderboard and call completion delegate
        _Leaderboards[leaderboard.LeaderboardName] = leaderboard;
        FireAndClearOnLeaderboardLoaded();
    }
    
	/// <summary>
	/// Requesting scores from the game services failed.
	/// </summary>
	/// <param name='inError'>
	/// In error.
	/// </param>
	void HandleRequestScoresFailed(string inError, string inLeaderboardId) {
        Debug.Log("NORVEVOChinaGameServicesManager.HandleRequestScoresSucceeded " + inLeaderboardId + ": " + inError);
	}
	
	/// <summary>
	/// Cleared before invoking, so the callback may register a new one without it being wiped. Each
	/// callback fires at most once.
	/// </summary>
	private void FireAndClearOnLeaderboardLoaded() {
		if (mOnLeaderboardLoaded != null) {
			Action cachedAction = mOnLeaderboardLoaded;
			
			mOnLeaderboardLoaded = null;
			cachedAction();
		}
	}

    /// <summary>
    /// Gets the leaderboard.
    /// </summary>
    /// <returns>
    /// The leaderboard.
    /// </returns>
    /// <param name='inLeaderboardName'>
    /// In leaderboard name.
    /// </param>
    public Leaderboard GetLeaderboard(string inLeaderboardName) {
        Leaderboard returnValue = null;
        _Leaderboards.TryGetValue(inLeaderboardName, out returnValue);
        
        return returnValue;
    }
	#endregion
	
	#region Photo stuff
	
	/// <summary>
	/// Caches the profile photo of a player, downloading it if it isn't stored locally yet
	/// </summary>
	/// <param name='inPlayerId'>
	/// In player identifier.
	/// </param>	
	private void StartCachingPhoto(string inPlayerId, string inPhotoURL) {
		Debug.Log("NORVEVOChinaGameServicesManager.StartCachingPhoto for player " + inPlayerId + ": " + inPhotoURL);
		// Players whose avatar URL is not absolute are skipped.
		Uri inPhotoURI;
		if (!Uri.TryCreate(inPhotoURL, UriKind.Absolute, out inPhotoURI)) {
			return;
		}
		string absolutePath = inPhotoURI.AbsolutePath;
		string extension = Path.GetExtension(absolutePath);
		
		// A changed avatar URL produces a new file name, so an older download is not reused. Files
		// left by previous URLs are not removed.
		string fileName = "P" + inPlayerId.GetHashCode() + "_" + inPhotoURL.GetHashCode() + extension;
		string localPhotoURL = Path.Combine(UnityEngine.Application.persistentDataPath, fileName);
		
		// An existing file is reused without downloading again.
		if (File.Exists(localPhotoURL)) {
			CachePhotoURL(inPlayerId, localPhotoURL);
		}
		else {
			// The cache entry is added only after a successful download. On error,
			// GetCachedPhotoURL keeps returning null for this player.
			mRester.FetchImage(inPhotoURL, localPhotoURL, delegate(string error) {
	            if (!string.IsNullOrEmpty(error)) {
	                Debug.LogError("Error loading profile photo path for player " + inPlayerId + ": " + error);
	            }
		        else {
					CachePhotoURL(inPlayerId, localPhotoURL);
				}
			}); 
		}
	}
	
	private void CachePhotoURL(string inPlayerId, string inLocalPhotoURL) {
		mPlayerProfilePhotoCache[inPlayerId] = "file://" + inLocalPhotoURL;
	}
	
	public string GetCachedPhotoURL(string inPlayerID) {
		string returnValue = null;
		// Null until a photo for this player has been cached.
		mPlayerProfilePhotoCache.TryGetValue(inPlayerID, out returnValue);
		Debug.Log("cache photo for " + inPlayerID + " is " + returnValue);
		return returnValue;
	}
		
	#endregion
	#region ILeaderboardProvider implementation
	public void ReportScore (long inScore, string inLeaderboardId)
	{
		// When not signed in, the score is dropped, not queued.
		if(IsSignedIn){
			NORVEVOChinaServicesBinding.SubmitScore(inLeaderboardId, inScore);
		}
	}

	/// <summary>
	/// Returning false lets LeaderboardManager try the next provider. The leaderboard ID is not
	/// passed on; the service's general leaderboard screen opens.
	/// </summary>
	public bool ShowGlobalLeaderboard (string inLeaderboard)
	{
		if(IsSignedIn){
			NORVEVOChinaServicesBinding.ShowLeaderboards();
			return true;
		}
		return false;
	}

    #endregion
    #region ISocialServicesProvider implementation

	public bool DoesSupportGifting {
		get {
			return false;
		}
	}

    public bool ShouldShrinkName {
        get {
            return false;
        }
    }

    public ISocialServicesProvider SocialServicesProvider {
        get {
            return this;
        }
    }

    public string GetIconSpriteName() {
        return "Axe_CategoryIcon";
    }

	public void SendMessage (SocialMessage inMessage, Action<bool, SocialMessage> inOnSent)
	{
        // Messaging is not supported, so failure is reported synchronously.
        inOnSent(false, inMessage);
	}

	public void SendMessageToMany (SocialMessage inMessage, List<SocialPlayer> inRecipients, Action<bool, SocialMessage, List<SocialPlayer>> inOnSent)
	{
        inOnSent(false, inMessage, inRecipients);
	}

	public void DeleteMessage (SocialMessage inSocialMessage)
	{
		// doesn't support delete...probably should return a result letting the callee know
	}
	#endregion
	#region ICloudSaveProvider implementation
	public void SaveData (string inData)
	{
		Debug.Log("NORVEVOChinaServicesBinding.SaveData, signed in: " + IsSignedIn);
		// When not signed in, the save is skipped without notice.
		if (IsSignedIn) {
			NORVEVOChinaServicesBinding.SaveSavedGame(DEFAULT_FILE_NAME, inData);
		}
	}
	
	public void ResolveData (string inVersion, string inData)
	{
		Debug.Log("NORVEVOChinaServicesBinding.ResolveData, signed in: " + IsSignedIn);
		if (IsSignedIn) {
			NORVEVOChinaServicesBinding.ResolveSavedGame(DEFAULT_FILE_NAME, inVersion, inData);
		}
	}
	
	public void InitForLoading (Action<string, string> inOnLoaded)
	{
		Debug.Log("NORVEVOChinaServicesBinding.InitForLoading");
		// The callback is kept even when not signed in, so a later conflict event still reaches
		// it.
		mOnIncomingCloudData = inOnLoaded;
		if (IsSignedIn) {
			NORVEVOChinaServicesBinding.LoadSavedGame(DEFAULT_FILE_NAME);
		}
	}
	
	
	#region cloud saving events
	void HandleLoadSavedGameSucceeded(string inKey, string inData) {
		Debug.Log("NORVEVOChinaServicesBinding.HandleLoadSavedGameSucceeded: " + inKey + " and data length: " + (string.IsNullOrEmpty(inData) ? 0 : inData.Length));
		// Empty data counts as no save. A plain load passes a null version, while a conflict
		// passes the service's version.
		if (mOnIncomingCloudData != null && !string.IsNullOrEmpty(inData)) {
			mOnIncomingCloudData(null, inData);
		}
	}

	void HandleLoadSavedGameFailed(string inError) {
		Debug.Log("NORVEVOChinaServicesBinding.HandleLoadSavedGameFailed: " + inError);
	}
	
	void HandleSavedGameConflict(string inKey, string inVersion, string inResultData, string inOperation) {
		Debug.Log("NORVEVOChinaServicesBinding.HandleSavedGameConflict key: " + inKey + " Version: " + inVersion + " inOperation: " + inOperation);
		// A player data object is built here only to log its contents.
		Debug.Log("NORVEVOChinaServicesBinding.HandleSavedGameConflict inResultData: " + new PersistentPlayerData(inResultData).ToString());		
		
		if (mOnIncomingCloudData != null) {
			// Passes the conflict version through so the caller can hand it back to ResolveData.
			mOnIncomingCloudData(inVersion, inResultData);
		}
	}
	
	void HandleSaveSavedGameSucceeded(string inKey, string inData) {
		Debug.Log("NORVEVOChinaServicesBinding.HandleSaveSavedGameSucceeded: " + inKey + "\n" + new PersistentPlayerData(inData).ToString());
	}
	
	void HandleResolveSavedGameFailed(string inError) {
		Debug.Log("NORVEVOChinaServicesBinding.HandleResolveSavedGameFailed: " + inError);
	}

	void HandleSaveSavedGameFailed(string inError) {
		Debug.Log("NORVEVOChinaServicesBinding.HandleResolveSavedGameFailed: " + inError);
	}
	#endregion
	#endregion
	
}
