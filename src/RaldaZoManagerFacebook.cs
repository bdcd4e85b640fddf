/*
 * Connects the game to Facebook through the Facebook Unity SDK, covering initialisation, sign-in,
 * the current user's profile, app requests, page likes and scores. The constructor starts FB.Init.
 * Calls that need a finished init either check _IsInitted or queue themselves on _OnInitted, which
 * OnInitComplete runs once. Login with separate post permissions runs in two rounds, the second
 * started a frame after the first succeeds. Caching the user's profile ends by handling deep links
 * and refreshing the score leaderboard. The like flow stores a pending callback that
 * HandleApplicationPause completes when the app resumes.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System.Collections.Generic;
using Facebook;
using SimpleJSON;
 
/// <summary>
/// Facebook side of RaldaZoManager. Every SDK call answers through an FBResult callback, and an
/// empty Error string counts as success throughout this class.
/// </summary>
public class RaldaZoManagerFacebook : RaldaZoManager {
 
	#region Do Like stuff
		private string _WaitingTolikeProfileID;
		private System.Action<bool> _OnDoesLikeResult;
	#endregion
 
    public RaldaZoManagerFacebook() { Init(); }
 
    #region Initting internals
        /// <summary>
        /// Actions waiting for FB.Init to finish; LoadScores adds itself here when called early.
        /// The actions are invoked once and then cleared.
        /// </summary>
        private event System.Action _OnInitted;
        public void EnsureLoaded()
        {
        }
 
        private void Init()
        {
            // Skips FB.Init when an init has already completed.
            if (!_IsInitted) 
                FB.Init(OnInitComplete, OnHideUnity);
        }
 
 
        private void OnInitComplete()
        {
            Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
            // Set before the queued actions run, so a deferred LoadScores that re-enters takes the
            // initialised path instead of queueing again.
            _IsInitted = true;
 
            if (_IsInitted)
            {
                FB.ActivateApp();
 
                // Restores profile data for a session the SDK already holds.
                if (FB.IsLoggedIn)
                    CacheUserInfo();
 
                if (_OnInitted != null)
                {
                    _OnInitted();
                    _OnInitted = null;
                }
            }
 
            // Login listeners are told on every init completion, whether logged in or not.
            FireLoginChanged();
        }
                 
        private void OnHideUnity(bool isGameShown)
        {
            Debug.Log("Is game showing? " + isGameShown);
        }
 
    #endregion
 
    #region Printing Utility Methods
        private string Stringify(FBResult inResponse)
        {
            // Used only for logs: an empty Error shows the response text, anything else shows the
            // error.
            if (string.IsNullOrEmpty(inResponse.Error))
                return "Text: '" + inResponse.Text + "'";
            else
                return "Error: '" + inResponse.Error + "'";
        }
    #endregion
 
    #region User Info
        public override void CacheUserInfo()
        {
            var query = "/me";
                    
            FB.API(query, HttpMethod.GET, OnCacheUserInfo);
        }
 
        private void OnCacheUserInfo(FBResult inResponse)
        {
            Debug.Log("OnCacheUserInfo: " + Stringify(inResponse));
            if (string.IsNullOrEmpty(inResponse.Error))
            {
                // Fields missing from the response stay null after TryGetValue. _UserName takes
                // the first name rather than the full name.
                var userData = JSON.Parse(inResponse.Text, "CacheUserInfo") as JSONClass;
                if (userData != null)
                {
                    string name;
                    userData.TryGetValue("name", out name);
                    userData.TryGetValue("id", out _UserID);
                    
                    string firstName;
                    userData.TryGetValue("first_name", out firstName);
                    
                    string gender;
                    userData.TryGetValue("gender", out gender);
                    
                    string lastName;
                    userData.TryGetValue("last_name", out lastName);
                    
                    string email;
                    userData.TryGetValue("email", out email);
                    
					_UserName = firstName;
                    
                    PersistentPlayerData.Instance.SetFacebookData(_UserID, _UserName, firstName, lastName, gender, email);
                }
            }
            
            // Runs even when the request failed or the JSON did not parse, so deep links and the
            // leaderboard refresh do not depend on the profile.
            HandleDeepLink();
 
            PlatformServices.Instance.LeaderboardManager.UpdateLeaderboard(MaxAxeGame.ScoreLeaderboardName);
        }
 
        public override void SignOut()
        {
            FB.Logout();
            // Listeners hear of the logout straight after FB.Logout.
            FireLoginChanged();
        }
    #endregion
 
    #region Login

		private void SendConnectedEvent()
		{
			// Records the player's level with each connect.
			Analytics.Instance.SendEvent("FacebookConnect", "Level", PersistentPlayerData.Instance.PlayerLevelNum);
		}

        public override void LoginWithAllPermissions(string[] inAllPermissions, System.Action inOnLoginSuccess, System.Action<string> inOnLoginFail)
        {
            var permsString = GetPermissionsString(inAllPermissions);
            
            FB.Login (permsString, delegate(FBResult inResponse) { 
                Debug.Log("Facebook All Login Response: "+Stringify(inResponse));
                 
                // Taken from the SDK before the error check, so it is refreshed on failure too.
                _UserID = FB.UserId;
 
                // Success is reported whenever Error is empty, even if FB.IsLoggedIn is false;
                // only the connect event and profile caching need a live session.
                if (string.IsNullOrEmpty(inResponse.Error))
                {
                    if (FB.IsLoggedIn)
                    {
						SendConnectedEvent();
                        CacheUserInfo();
                    }
                    
                    FireLoginChanged();
                    inOnLoginSuccess();
                }
                else
                {
                    inOnLoginFail(inResponse.Error);
                }
            });
        }
        
        public override void LoginWithPermissions(string[] inDesiredReadPermissions, string[] inDesiredPostPermissions, System.Action inOnLoginSuccess, System.Action<string> inOnLoginFail)
        {
            var permsString = GetPermissionsString(inDesiredReadPermissions);
            // Asks for read permissions first; OnReadLoginReponse requests
            // inDesiredPostPermissions afterwards.
            FB.Login (permsString, delegate(FBResult inResponse)
                {
                OnReadLoginReponse(inResponse, inDesiredPostPermissions, inOnLoginSuccess, inOnLoginFail); 
                }
            );
        }
    #endregion

    #region Sending Messages
        
        // Fb calls them "ActionTypes", we call them "MessageTypes".  Fb's names limit us because some MessageTypes 
        // can be used within multiple ActionTypes, etc.  So anyway, map between the two systems...
        private OGActionType GetActionTypeFromMessage(SocialMessage inMessage)
        {
            switch (inMessage.Type)
            {
            case SocialMessage.MessageType.SendRez:             	return OGActionType.Send;
            // InviteToPlay and RequestRez both map to AskFor; any other type gives null.
            case SocialMessage.MessageType.InviteToPlay:
            case SocialMessage.MessageType.RequestRez:        return OGActionType.AskFor;
            default: return null; // none
            }
        }

        
        public override void SendMessage(SocialMessage inMessage, System.Action<bool, SocialMessage> inOnSocialMessage)
        {
            // Takes a single recipient from the message; the request carries the message data and
            // title.
            var recipients = new [] { inMessage.Recipient.ID };
            
            var title = inMessage.Title;
            FB.AppRequest(inMessage.Message, recipients, null, null, null, inMessage.Data, title,
                delegate(FBResult inResult) { HandleSendSocialMessageResponse(inResult, inMessage, inOnSocialMessage); });
            
        }
        
        public override void SendMessageToMany(SocialMessage inMessage, List<SocialPlayer> inRecipients, 
            System.Action<bool, SocialMessage, List<SocialPlayer>> inOnSocialMessage)
        {
            string idString = string.Empty;
            
            var gimmeIds = new string[inRecipients.Count];
            // For IDs "1" and "2", gimmeIds becomes {"1","2"} and idString becomes "1 2 ", which
            // is used only in the log.
            for (int i=0; i<gimmeIds.Length; i++) // for loop so we can build a string too
            {
                gimmeIds[i] = inRecipients[i].ID;
                idString += gimmeIds[i] + " ";
            }
            
            Debug.Log("NORVEVO says, Send to: " + idString);
            
            FB.AppRequest(inMessage.Message, gimmeIds, null, null, null, inMessage.Data, inMessage.Title, 
                delegate(FBResult inResult) { HandleSendSocialMessageToManyResponse(inResult, inMessage, inRecipients, inOnSocialMessage); });
        }
 
        public override void InviteFriends(System.Action<string, int> inOnFriendsInvited, string inData)
        {
            // No recipient IDs are given, unlike SendMessage; the result goes to
            // HandleInviteFriendsResponse.
            FB.AppRequest("Come play Max Axe!", null, null, null, null, inData, "Invite Friends!", // MAGIC
                delegate(FBResult inResult) 
                {
                    HandleInviteFriendsResponse(inResult, inOnFriendsInvited);
                });
        }

    public override void GetAppRequests(System.Action inOnDone)
    {
        // Rez  Gifts  Axe's  Bonus  Chase thrown rez (opt) - details, specific info
        //    http://developers.facebook.com/docs/reference/api/request/
        
        FB.API("me/apprequests", HttpMethod.GET, delegate(FBResult inFBResult) { HandleAppRequestsResponse(inFBResult, inOnDone); }, null);
    }
    
    private void HandleAppRequestsResponse(FBResult inResponse, System.Action inOnDone)
    {
        if (!string.IsNullOrEmpty(inResponse.Error)) 
        {
            Debug.Log("Error fetching requests: " + inResponse.Error);
        }
        else
        {
            Debug.Log("Requests: " + inResponse.Text);
            var appRequests = JSON.Parse(inResponse.Text, "FBAppRequestsResponse") as JSONClass;
            if (appRequests != null)
            {
                JSONArray theRequests;
                // Only the "data" array is read. Entries that are not JSON objects are skipped,
                // and each object becomes a SocialMessage handed to SocialMessageManager.
                if (appRequests.TryGetValue("data", out theRequests))
                {
                    foreach (var aRequest in theRequests)
                    {
                        var aRequestObj = aRequest as JSONClass;
                        if (aRequestObj != null)
                        {
                            var message = ParseSocialMessage(aRequestObj);
                            SocialMessageManager.Instance.ReceiveMessage(message); 
                        }
                    }
                }
            }
        }
        
        // Runs on every path, including an error or an unparsable body, so the caller's completion
        // is not lost.
        if (inOnDone != null)
            inOnDone();
    }

	public override void DeleteMessage(SocialMessage inMessage)
    {
		// The message ID is used as the Graph path for the delete; the outcome is only logged.
		FB.API(inMessage.MessageId, HttpMethod.DELETE, delegate(FBResult inDeleteResult) {
			Debug.Log("Deleting message with ID " + inMessage.MessageId + " result: " + Stringify(inDeleteResult));
		}, null);
    }

    #endregion
 
    #region Like
        
        public override void DoesLike(string inID, System.Action<bool> inOnDoesLike, bool inShouldSendToFacebookIfNot)
        {
            // For inID "123" the query is "/me?fields=likes.target_id(123)".
            var query = string.Format("/me?fields=likes.target_id({0})", inID);
            
            Debug.Log("doing Like check with path: " + query);
            
            FB.API(query, HttpMethod.GET, 
                delegate(FBResult inResponse) { ParseLikeResult(inResponse, inOnDoesLike, inShouldSendToFacebookIfNot); });
        }

        public override void SendUserToLike(string inProfileID, System.Action<bool> inOnDoesLikeResult)
        {
            // Stored for HandleApplicationPause, which re-checks the like once the player returns
            // to the app.
            _OnDoesLikeResult = inOnDoesLikeResult;
            _WaitingTolikeProfileID = inProfileID;
            
            SendUserToProfile(inProfileID);
        }

        public override void SendUserToProfile(string inProfileID)
        {
            var url = "fb://profile/" + inProfileID;
            // Opens the app's profile URL when it can be opened; otherwise opens the web profile
            // page.
            if (NORVEVOUtils.CanOpenURL(url))
            {
                Application.OpenURL(url);
            }
            else
            {
                Application.OpenURL("http://www.facebook.com/" + inProfileID);
            }
        }
    #endregion

    #region Leaderboard
        public override void ReportScore (long inScore, string inLeaderboardId)
        {
            // Scores for any board other than DefaultLeaderboardId, or sent while logged out, are
            // dropped.
            if (FB.IsLoggedIn && inLeaderboardId == DefaultLeaderboardId)
                ReportScoreInternal(inScore, null);
        }
        
        public override void LoadScores (System.Action inOnLoaded)
        {
            if (_IsInitted)
            {
                if (FB.IsLoggedIn)
                {
                    // doing dicey callback thing...
                    FB.API("/" + AppID + "/scores?fields=user,score", HttpMethod.GET, delegate(FBResult inResponse) { OnLoadScores(inResponse, inOnLoaded); });
                }
                else
                {
                    // When logged out, the cached leaderboard is emptied and the callback runs at
                    // once, synchronously.
                    if (_Leaderboard != null)
                        _Leaderboard.Clear();
                    
                    inOnLoaded();
                }
            }
            else
            {
                // Before init finishes, the call is deferred; OnInitComplete replays it with the
                // same callback.
                _OnInitted += delegate { LoadScores(inOnLoaded); };
            }
        }

    #endregion

    #region Lifecycle
        public override void HandleApplicationPause(bool inIsPaused)
        {
            // Only resume events matter. The callback is cleared before the re-check, so a later
            // resume does not check again, and false is passed for inShouldSendToFacebookIfNot.
            if (!inIsPaused)
			{
                            //check whether returned
				if (_OnDoesLikeResult != null && !string.IsNullOrEmpty(_WaitingTolikeProfileID)) 
				{
					var theCallback = _OnDoesLikeResult;
					_OnDoesLikeResult = null;
					RaldaZoManager.Instance.DoesLike(_WaitingTolikeProfileID, theCallback, false);
				}
			}
        }
    #endregion
 
    #region private stuff that calls the SDK
        private void ReportScoreInternal(long inScore, System.Action<bool> inCompletionHandler)
        {
            // The score is sent as a string field; for example, 1500 becomes "score" = "1500".
            var scoreDict = new Dictionary<string, string> {{"score", inScore.ToString()}};
            FB.API("/me/scores", HttpMethod.POST, 
					delegate(FBResult inResponse) { ReportScoreCallback(inResponse, inCompletionHandler); }, scoreDict);
        }
 
        private void ReportScoreCallback(FBResult inResponse, System.Action<bool> inCompletionHandler)
        {
            Debug.Log("ReportScore: " + Stringify(inResponse));
            // The flag starts true and only an error text containing "403" clears it; any other
            // error leaves it true. inCompletionHandler gets true only when Error is empty.
            _HasPostedSuccesfully = true;
    
            if (!string.IsNullOrEmpty(inResponse.Error) && inResponse.Error.Contains("403"))
                _HasPostedSuccesfully = false;
            
			if (inCompletionHandler != null)
				inCompletionHandler(string.IsNullOrEmpty(inResponse.Error));
        }

        private void OnReadLoginReponse(FBResult inResponse, string[] inDesiredPostPermissions, System.Action inOnLoginSucess, System.Action<string> inOnLoginFail)
        {
			Debug.Log("Facebook Read Login Response: "+Stringify(inResponse));
 
			// Profile caching and the connect event run whenever a session exists, before the
			// error is looked at.
			if (FB.IsLoggedIn)
			{
				SendConnectedEvent();
				CacheUserInfo();
			}

			if (string.IsNullOrEmpty(inResponse.Error))
            {
				
				// Login only returns read-access, later permissions had to be retroactively authorized.
                // need to re-request for publish or request permissions...

                DelayedFunctionCaller.CallNextFrame(() => 
                        {
                            var permsString = GetPermissionsString(inDesiredPostPermissions);
                            Debug.Log ("Going to ask for post permissions: " + permsString);
                            FB.Login (permsString, delegate(FBResult inPostResponse) { Debug.Log ("and now doing post login response......"); OnPostLoginResponse(inPostResponse, inOnLoginSucess, inOnLoginFail); } );
                        }
                );
                // Listeners hear of the read login now, before the post permission round has
                // answered.
                FireLoginChanged();
			}
            else
            {
				inOnLoginFail(inResponse.Error);
            }
        }
        
        private void OnPostLoginResponse (FBResult inResponse, System.Action inOnLoginSuccess, System.Action<string> inOnLoginFail)
        {
            Debug.Log("Facebook Post Login Response: "+Stringify(inResponse));
            
            // A failed second round reports through inOnLoginFail even though the read login
            // succeeded.
            if (string.IsNullOrEmpty(inResponse.Error))
            {
                inOnLoginSuccess();
            }
            else
            {
                inOnLoginFail(inResponse.Error);
            }
        }

    #endregion
}
