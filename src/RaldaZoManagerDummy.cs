/*
 * Stands in when Facebook is unsupported. Every abstract operation is an empty override, so calls
 * return at once, do not touch the SDK and never invoke the callbacks passed to them. Callers that
 * wait on login, message, invite, like or score callbacks therefore never hear back. The inherited
 * members still work on their own state: nothing sets the init flag or a leaderboard, so
 * IsSignedIn is false, FriendCount is 0 and TryGetHighScore returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NORVEVO-specific facebook functionality intended for devices that do NOT support facebook but still need to work.
/// </summary>
public class RaldaZoManagerDummy : RaldaZoManager
{
	public RaldaZoManagerDummy()
	{
	}

	public override void CacheUserInfo()
	{
	}

	public override void SignOut()
	{
	}

	public override void LoginWithAllPermissions( string[] inAllPermissions, Action inOnLoginSuccess, Action<string> inOnLoginFail )
	{
	}

	public override void LoginWithPermissions( string[] inDesiredReadPermissions, string[] inDesiredPostPermissions, Action inOnLoginSuccess, Action<string> inOnLoginFail )
	{
	}

	public override void SendMessage( SocialMessage inMessage, Action<bool, SocialMessage> inOnSocialMessage )
	{
	}

	public override void SendMessageToMany( SocialMessage inMessage, List<SocialPlayer> inRecipients, Action<bool, SocialMessage, List<SocialPlayer>> inOnSocialMessage )
	{
	}

	public override void InviteFriends( Action<string, int> inOnFriendsInvited, string inData )
	{
	}

	public override void GetAppRequests( Action inOnDone )
	{
	}

	public override void DeleteMessage( SocialMessage inMessage )
	{
	}

	public override void DoesLike( string inID, Action<bool> inOnDoesLike, bool inShouldSendToFacebookIfNot )
	{
	}

	public override void SendUserToLike( string inProfileID, Action<bool> inOnDoesLikeResult )
	{
	}

	public override void SendUserToProfile( string inProfileID )
	{
	}

	public override void ReportScore( long inScore, string inLeaderboardId )
	{
	}

	/// <summary>
	/// Never loads anything, so the inherited leaderboard stays null and GetLeaderboard returns
	/// null.
	/// </summary>
	public override void LoadScores( Action inOnLoaded )
	{
	}

	public override void HandleApplicationPause( bool inIsPaused )
	{
	}
}
