/*
 * Connects the game to GameCircle for sign-in, achievements, friend leaderboards, avatar photos
 * and Whispersync cloud saves, behind the achievement, cloud-save, leaderboard and social provider
 * interfaces. The lazily built single instance subscribes to the service-ready events and then
 * starts AGSClient.Init. When the service is ready, it marks the player signed in, requests the
 * local player and starts a sync. The local player's arrival triggers a request for friend scores,
 * and the result fills the leaderboard cache and starts caching avatars on disk. Score and
 * cloud-data results are only handled after InitForLoading has attached its handlers and supplied
 * the callback that carries cloud data back to the game as a version and value pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class NORVEVOGameCircleManager : IAchievementProvider, ICloudSaveProvider, ILeaderboardProvider, ISocialServicesProvider
{
	// Store the default key name to access game progress from whispersync.
	private readonly string _DefaultKeyName = "DefaultMaxAxeSave";
	
	/// <summary>
	/// Service events are subscribed before SignIn so that a ready or not-ready event raised during
	/// AGSClient.Init is not missed; the achievement handler stays attached for the life of the
	/// instance.
	/// </summary>
	private NORVEVOGameCircleManager()
	{
		Debug.Log(" ***************************** STARTING GAMECIRCLE");
		
		// Create a Rester way to download images
		_Rester = Rester.StaticCreate();
		
		GameObject go = new GameObject();
		go.AddComponent<GameCircleManager>();
		SubscribeServiceReady();
		SignIn();
		
		AGSAchievementsClient.UpdateAchievementCompleted += new System.Action<AGSUpdateAchievementResponse>(HandleUpdateAchievementCompleted);
	}
	
    private static NORVEVOGameCircleManager _Instance;
    public static NORVEVOGameCircleManager Instance
    {
        get
        {
			if (_Instance == null)
			{
				_Instance = new NORVEVOGameCircleManager();
			}
            return _Instance;
        }
    }

	public bool IsSignedIn {
		get { return _IsSignedIn; }
	}
	
	/// <summary>
	/// Passes true for sign-in on startup, lean mode and the session-sync popup; the outcome comes
	/// back later through serviceReadyHandler or serviceNotReadyHandler.
	/// </summary>
	public void SignIn() {
		Debug.Log(" ***************************** SINGING IN TO  GAMECIRCLE");
		bool signInOnStartup = true;
		bool isLeanMode = true;
		bool showPopupForSessionSync = true;
	  	AGSClient.Init(signInOnStartup, isLeanMode, showPopupForSessionSync);
		
	}

	public bool DoesAllowSignOut {
		get {
			return false;
		}
	}
	
	public bool DoesAllowSignIn {
		get {
			return false;
		}
	}	
	
	public void ShowManualSignInRequest() {
	}
	
	public void SignOut() {
	}

	/// <summary>
	/// Adds nothing; SocialServicesManager only calls this for providers whose DoesSupportGifting
	/// is true, which this one never is.
	/// </summary>
	public void AddSocialPlayersToList(List<SocialPlayer> inSocialPlayers)
	{
	}

	public ILeaderboardProvider LeaderboardProvider
	{
		get { return this; }
	}
	
	/// <summary>
	/// Both service events are one-shot: whichever one fires, its handler detaches both.
	/// </summary>
	void SubscribeServiceReady()
	{
		AGSClient.ServiceReadyEvent += serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;
	}

	void UnsubscribeServiceReady()
	{
		AGSClient.ServiceReadyEvent -= serviceReadyHandler;
        AGSClient.ServiceNotReadyEvent -= serviceNotReadyHandler;
	}

	void SubscribePlayerProfile()
	{
		AGSPlayerClient.RequestLocalPlayerCompleted += HandleLocalPlayerReceived;
	}

	void UnsubscribePlayerProfile()
	{
		AGSPlayerClient.RequestLocalPlayerCompleted -= HandleLocalPlayerReceived;
	}
	
	/// <summary>
	/// Detaches itself whatever the outcome, so only the first response is handled. On success it
	/// stores the alias and id, then requests friend scores for DefaultLeaderboardName, which
	/// should already be set by then.
	/// </summary>
	void HandleLocalPlayerReceived(AGSRequestPlayerResponse inPlayerResponse) {
		Debug.Log("NORVEVOGameCircleManager.HandleLocalPlayerReceived....");
		if(inPlayerResponse != null) {
			if(inPlayerResponse.IsError() || inPlayerResponse.player == null) {
				Debug.LogError("Error receiving info: " + inPlayerResponse.error);
			}
			else {
				Debug.Log(inPlayerResponse.player.ToString());
				_PlayerName = inPlayerResponse.player.alias;
				_PlayerId = inPlayerResponse.player.playerId;
				
				StartUpdatingFriendScores(DefaultLeaderboardName);
			}
		}
		
		UnsubscribePlayerProfile();
	}
	
	/// <summary>
	/// Leaves _IsSignedIn false, so UpdateLeaderboard does nothing and InitForLoading starts no
	/// sync.
	/// </summary>
	void serviceNotReadyHandler(string inError)
	{
		Debug.Log("NSEAGS Service is not ready with error: " + inError);
		UnsubscribeServiceReady();
	}

	/// <summary>
	/// Subscribes to the player response before requesting it so the reply is not missed, then
	/// starts a Whispersync sync whose results reach the game through the handlers attached in
	/// InitForLoading.
	/// </summary>
	void serviceReadyHandler()
	{
		Debug.Log("NORVEVOGameCircleManager Service is ready");
		_IsSignedIn = true;
		AGSClient.SetPopUpEnabled(true);
		AGSClient.SetPopUpLocation(GameCirclePopupLocation.BOTTOM_CENTER);
		
		UnsubscribeServiceReady();
		SubscribePlayerProfile();
		Debug.Log("NORVEVOGameCircleManager.RequestLocalPlayerProfile ************************************************************************ ");
		AGSPlayerClient.RequestLocalPlayer(0);
		
		AGSWhispersyncClient.Synchronize();
	}	

	private void HandleUpdateAchievementCompleted(AGSUpdateAchievementResponse inUpdateAchievementResponse) {
		Debug.Log("NORVEVOGameCircleManager.HandleUpdateAchievementCompleted");
		if(inUpdateAchievementResponse.IsError()) {
			Debug.LogError("Error updating Achievement: " + inUpdateAchievementResponse.error);
			PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inUpdateAchievementResponse.achievementId, false);
		}
		else {
			PlatformServices.Instance.AchievementManager.HandleUpdateAchievementResponse(AchievementProviderName, inUpdateAchievementResponse.achievementId, true);
		}
		
	}

	/// <summary>
	/// GameCircle takes progress in percent, so the 0 to 1 ratio is scaled: a ratio of 0.25 is sent
	/// as 25.
	/// </summary>
	public void SubmitAchievmentRatio(string inId, float inRatio, int inPercentDelta)
	{
		Debug.Log("NORVEVOGameCircleManager.SubmitAchievmentRatio: " + inId + " inRatio: " + inRatio);
		AGSAchievementsClient.UpdateAchievementProgress(inId, inRatio * 100.0f, 0);
	}

	public bool ShowAchievements()
	{
		Debug.Log("NORVEVOGameCircleManager.ShowAchievements");
		AGSAchievementsClient.ShowAchievementsOverlay();
		return true;
	}

	public void UnlockAchievement(string inId)
	{
		Debug.Log("NORVEVOGameCircleManager.UnlockAchievement: " + inId);
		AGSAchievementsClient.UpdateAchievementProgress(inId, 100.0f, 0);
	}

	public string AchievementProviderName
	{
		get { return "GameCircle"; }
	}

	public string AchievementIdKey
	{
		get { return "Default"; }
	}

	public string PlayerName
	{
		get { return _PlayerName; }
	}

	public string PlayerID
	{
		get { return _PlayerId; }
	}
	
	public int LeaderboardPriority
	{
		//GameCircle should be first so that user caching codes can "skip" over it.
		get { return 1; }
	}

	/// <summary>
	/// When not signed in, nothing is stored or requested, so inOnLoaded never runs. A second call
	/// made before the scores arrive replaces the stored callback, so only the latest one fires.
	/// </summary>
	public void UpdateLeaderboard(string inLeaderboardName, Action inOnLoaded)
	{
		if(_IsSignedIn == true) {
    		_OnLeaderboardLoaded = inOnLoaded;
			StartUpdatingFriendScores(inLeaderboardName);
		}
	}
		
	/// <summary>
	/// The reply arrives in HandleRequestScoresCompleted, which only InitForLoading subscribes.
	/// </summary>
	void StartUpdatingFriendScores(string inLeaderboardName)
	{
		Debug.Log("NORVEVOGameCircleManager.StartUpdatingFriendScores: " + inLeaderboardName);	
		if(_IsSignedIn == true) {
			AGSLeaderboardsClient.RequestScores(inLeaderboardName, LeaderboardScope.FriendsAllTime, 0);
		}
		else {
			Debug.LogError("NORVEVOGameCircleManager Can't update leaderboards when not signed in!");
		}
	}

	/// <summary>
	/// On error the stored callback is kept and not run. On success a fresh Leaderboard replaces
	/// any earlier one with the same name, each player's avatar starts caching, and then the
	/// callback fires.
	/// </summary>
	private void HandleRequestScoresCompleted(AGSRequestScoresResponse inRequestScoresResponse)
	{
		Debug.Log("NORVEVOGameCircleManager.HandleRequestScoresCompleted");
		if(inRequestScoresResponse.IsError()) {
            Debug.LogError("Error requesting leaderboard scores:" + inRequestScoresResponse.error);
        
		}
		else {
			Debug.Log("Loading scores succeeded for leaderboard id: " + inRequestScoresResponse.leaderboardId);
			Leaderboard leaderboard = new Leaderboard(inRequestScoresResponse.leaderboardId);
			
			List<AGSScore> scores = inRequestScoresResponse.scores;
			foreach (AGSScore score in scores) {
				leaderboard.Add(new LeaderboardEntry(this, score.player.playerId, score.player.alias, score.scoreValue, score.scoreString, score.rank));
				
				// Start caching photo url for later in PlatformServices
				StartCachingPhoto(score.player.playerId, score.player.avatarUrl);
			}
				
			_Leaderboards[leaderboard.LeaderboardName] = leaderboard;
			FireAndClearOnLeaderboardLoaded();
		}
	
	}

	/// <summary>
	/// Clearing the field before the call lets a callback that calls UpdateLeaderboard again keep
	/// its newly stored callback.
	/// </summary>
	void FireAndClearOnLeaderboardLoaded()
	{
		if (_OnLeaderboardLoaded != null)
		{
			Action onLeaderboardLoaded = _OnLeaderboardLoaded;
			_OnLeaderboardLoaded = null;
			onLeaderboardLoaded();
		}
	}
	
	public Leaderboard GetLeaderboard(string inLeaderboardName)
	{
		Leaderboard leaderboard = null;
		_Leaderboards.TryGetValue(inLeaderboardName, out leaderboard);
		return leaderboard;
	}
	
	/// <summary>
	/// The file name combines hashes of player id and URL, so a changed avatar URL gets a new file.
	/// A null, empty or relative URL is skipped, so that player gets no cached photo.
	/// </summary>
	private void StartCachingPhoto(string inPlayerId, string inPhotoURL) {
		Debug.Log("NORVEVOGameCircleManager.StartCachingPhoto for player " + inPlayerId + ": " + inPhotoURL);
		Uri photoURI;
		if (!Uri.TryCreate(inPhotoURL, UriKind.Absolute, out photoURI))
		{
			return;
		}
        // The extension comes from the URL path alone, so a query string stays out of the file
        // name: a path ending in .png gives .png, and a path without an extension gives none.
        string photoAbsolutePath = photoURI.AbsolutePath;
		string fileExtension = Path.GetExtension(photoAbsolutePath);
		string localFileName = "P" + inPlayerId.GetHashCode() + "_" + inPhotoURL.GetHashCode() + fileExtension;
		string photoPath = Path.Combine(Application.persistentDataPath, localFileName);
		// A file left from an earlier run is reused without downloading. Otherwise the cache entry
		// is written only after a fetch that reports no error, so a failed download leaves the
		// player without a photo.
		if (File.Exists(photoPath))
		{
			CachePhotoURL(inPlayerId, photoPath);
		}
		else
		{
			_Rester.FetchImage(inPhotoURL, photoPath, (string inError) =>
			{
				if (string.IsNullOrEmpty(inError) == false)
				{
					Debug.LogError("Error loading profile photo path for player " + inPlayerId + ": " + inError);
				}
				else
				{
					CachePhotoURL(inPlayerId, photoPath);
				}
			});
		}
	}
	
	private void CachePhotoURL(string inPlayerId, string inLocalPhotoURL)
	{
		_PlayerProfilePhotoCache[inPlayerId] = "file://" + inLocalPhotoURL;
	}
	
	/// <summary>
	/// Returns null while the photo is still downloading, after a failed fetch, or for a player
	/// never seen in a loaded leaderboard.
	/// </summary>
	public string GetCachedPhotoURL(string inPlayerID) {
		string photoURL = null;
		_PlayerProfilePhotoCache.TryGetValue(inPlayerID, out photoURL);
		Debug.Log("cache photo for " + inPlayerID + " is " + photoURL);
		return photoURL;
	}

	/// <summary>
	/// Gates on AGSClient.IsServiceReady rather than _IsSignedIn; when the service is not ready,
	/// the score is dropped with no callback.
	/// </summary>
	public void ReportScore(long inScore, string inLeaderboardId)
	{
		if(AGSClient.IsServiceReady()) {
			AGSLeaderboardsClient.SubmitScore(inLeaderboardId, inScore, 0);
		}
	}

	/// <summary>
	/// inLeaderboard is not passed on, so the general leaderboards overlay opens; false means the
	/// service was not ready.
	/// </summary>
	public bool ShowGlobalLeaderboard(string inLeaderboard)
	{
		if(AGSClient.IsServiceReady()) {
			AGSLeaderboardsClient.ShowLeaderboardsOverlay();
			return true;
		}
		return false;
	}

	void submitScoreSucceeded(string leaderboardId)
    {
        Debug.Log("Submitting score to game circle leaderboard " + leaderboardId + " succeeded");
    }

    void submitScoreFailed(string leaderboardId, string error)
    {
        Debug.Log("Submitting score to game circle leaderboard " + leaderboardId + " failed: " + error);
    }

    public bool DoesSupportGifting {
		get { return false; }
	}

    public bool ShouldShrinkName
    {
        get { return false; }
    }

    public ISocialServicesProvider SocialServicesProvider
    {
        get { return this; }
    }

    public string GetIconSpriteName()
    {
        //hi-res and low-res are looking pretty ugly for Amazon at the moment, so use the classic G instead
        return "agc_icon_RGB_full_clr_shad";
    }

    /// <summary>
    /// Messaging is not supported: the callback runs at once with false, so SocialMessageManager
    /// records nothing.
    /// </summary>
    public void SendMessage(SocialMessage inMessage, Action<bool, SocialMessage> inOnSent)
    {
        inOnSent(false, inMessage);
    }

    public void SendMessageToMany(SocialMessage inMessage, List<SocialPlayer> inRecipients, Action<bool, SocialMessage, List<SocialPlayer>> inOnSent)
    {
        inOnSent(false, inMessage, inRecipients);
    }

	public void DeleteMessage(SocialMessage inSocialMessage) {
		// Do nothing.  GameCircle does not support this.
	}
	
	/// <summary>
	/// In a conflict, inData is not written; the cloud value goes to the game as both version and
	/// data so the game can merge and answer through ResolveData.
	/// </summary>
	public void SaveData(string inData)
	{
		AGSGameDataMap gameDataMap = AGSWhispersyncClient.GetGameData();
		AGSSyncableDeveloperString dataString = gameDataMap.getDeveloperString(_DefaultKeyName);
		if (dataString.inConflict() == true)
		{
			//A conflict indicates a new set of cloud data has been received, since whispersync only sets that flag when it's not connected here.
			//Returning the save data generally works as the current cloud value will likely be newer or the new cloud data
			//has already been accepted by this point
			
			Debug.Log ("NORVEVOCameCircleManager.SaveData found new conflict!");

			string cloudValue = dataString.getCloudValue();
			_OnIncomingCloudData(cloudValue, cloudValue);
		}
		else
		{
			Debug.Log ("NORVEVOCameCircleManager.SaveData is saving!");
			dataString.setValue(inData);
		}
	}

	/// <summary>
	/// The version the game holds is the cloud value from when the conflict was reported. For
	/// example, the game received "A": if the cloud value is still "A", inData is written and
	/// marked resolved; if it is now "B", the game gets ("B", "B") and must resolve again. Without
	/// a conflict, inData is just written.
	/// </summary>
	public void ResolveData(string inVersion, string inData)
	{
		AGSGameDataMap gameDataMap = AGSWhispersyncClient.GetGameData();
		AGSSyncableDeveloperString dataString = gameDataMap.getDeveloperString(_DefaultKeyName);
		
		string cloudValue = dataString.getCloudValue();
		
		if (dataString.inConflict() == true)
		{
			if (inVersion == cloudValue)
			{
				Debug.Log ("NORVEVOCameCircleManager.ResolveData is resolving!");
				//We're resolving to this string data version (which was cloud value before conflict resolution)
				dataString.setValue(inData);
				dataString.markAsResolved();
			}
			else
			{
				Debug.Log ("NORVEVOCameCircleManager.ResolveData found new conflict!");
				//If this doesn't match our version, then we have another conflict
				_OnIncomingCloudData(cloudValue, cloudValue);
			}
		}
		else
		{
			dataString.setValue(inData);
		}
	}

	/// <summary>
	/// Call this before cloud data or leaderboard results are needed: it stores the callback that
	/// SaveData, ResolveData and ReturnCloudDataToGame invoke, and it attaches the sync and score
	/// handlers. If sign-in has not finished yet, serviceReadyHandler starts the sync later.
	/// </summary>
	public void InitForLoading(Action<string, string> inOnLoaded)
	{
		
		_OnIncomingCloudData = inOnLoaded;
		
		AGSWhispersyncClient.OnAlreadySynchronizedEvent += HandleAlreadySynchronized;
		AGSWhispersyncClient.OnNewCloudDataEvent += HandleNewCloudData;
		AGSWhispersyncClient.OnSyncFailedEvent += HandleSyncFailed;
		AGSWhispersyncClient.OnFirstSynchronizeEvent += HandleFirstSynchronize;
		AGSWhispersyncClient.OnThrottledEvent += HandleThrottled;
		AGSWhispersyncClient.OnDataUploadedToCloudEvent += HandleDataUploadedToCloud;
		AGSWhispersyncClient.OnDiskWriteCompleteEvent += HandleDiskWriteComplete;
		
		AGSLeaderboardsClient.RequestScoresCompleted += HandleRequestScoresCompleted;		
		
		if(IsSignedIn) {
			AGSWhispersyncClient.Synchronize();
		}
	}
		
	private void HandleAlreadySynchronized()
	{
		//This can happen if you force a sync right as you get initial data back on IOS.
		//It often seems like the return of the cloud data is all we see, so it looks like whispersync is good enough to just
		//re-synch the data when it already gets it.
		Debug.Log ("NORVEVOGameCircleManager.HandleAlreadySynchronized...doing nothing");
	}

	/// <summary>
	/// New cloud data and the first sync both hand the current value to the game in the same way.
	/// </summary>
	private void HandleNewCloudData()
	{
		Debug.Log ("NORVEVOGameCircleManager.HandleNewCloudData");
		ReturnCloudDataToGame();
	}	

	private void HandleFirstSynchronize()
	{
		Debug.Log ("NORVEVOGameCircleManager.HandleFirstSynchronize");
		ReturnCloudDataToGame();
	}

	/// <summary>
	/// Throttled, failed, uploaded and disk-write events are only logged; nothing retries or
	/// notifies the game.
	/// </summary>
	private void HandleThrottled()
	{
		Debug.Log ("NORVEVOGameCircleManager.HandleThrottled");
	}

	private void HandleSyncFailed()
	{
		Debug.Log ("NORVEVOGameCircleManager.HandleSyncFailed");
	}

	private void HandleDataUploadedToCloud()
	{
		Debug.Log ("NORVEVOGameCircleManager.HandleDataUploadedToCloud");
	}

	private void HandleDiskWriteComplete()
	{
		Debug.Log ("NORVEVOGameCircleManager.HandleDiskWriteComplete");
	}

	/// <summary>
	/// Without a conflict the local value goes out with a null version; ResolveData only compares
	/// versions while a conflict is open.
	/// </summary>
	private void ReturnCloudDataToGame()
	{
		AGSGameDataMap gameDataMap = AGSWhispersyncClient.GetGameData();
		AGSSyncableDeveloperString dataString = gameDataMap.getDeveloperString(_DefaultKeyName);
		
		string dataValue;
		string cloudVersion;
		
		if (dataString.inConflict() == true)
		{
			//using cloudValue as 'version' because GameCircle can't give a true version number as a string
			string dataCloudValue = dataString.getCloudValue();
			dataValue = dataCloudValue;
			cloudVersion = dataCloudValue;
		}
		else
		{
			dataValue = dataString.getValue();
			cloudVersion = null;
		}
		
		_OnIncomingCloudData(cloudVersion, dataValue);
	}
	
	private Action<string, string> _OnIncomingCloudData;
	/// <summary>
	/// Set true by serviceReadyHandler; nothing in this class sets it back to false.
	/// </summary>
	public bool _IsSignedIn;
	private Action _OnLeaderboardLoaded;
	private Dictionary<string, string> _PlayerProfilePhotoCache = new Dictionary<string, string>();
	/// <summary>
	/// Keyed by the leaderboard id from the score response; each load replaces the whole board.
	/// </summary>
	private Dictionary<string, Leaderboard> _Leaderboards = new Dictionary<string, Leaderboard>();
	private string _PlayerName = string.Empty;
	private string _PlayerId = string.Empty;	
	private Rester _Rester;
	public string DefaultLeaderboardName { get; set; }
}
