/*
 * Social service contract covering sign-in state, player identity, sending messages to one or many
 * recipients with result callbacks, cached photo URLs, and filling player lists. It also exposes
 * its leaderboard provider, and that provider's interface points back to this one.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ISocialServicesProvider
{
	bool IsSignedIn { get; }
	
	void SignIn();
	void SignOut ();
	
	bool DoesAllowSignOut { get; }
	bool DoesAllowSignIn { get; }
	
	void ShowManualSignInRequest ();
	
	string GetIconSpriteName ();
	
	string PlayerName { get; }
	string PlayerID { get; }
	
	bool DoesSupportGifting { get; }
	
	void SendMessage (SocialMessage inMessage, System.Action<bool, SocialMessage> inOnSent);
	
	void SendMessageToMany (SocialMessage inMessage, List<SocialPlayer> inRecipients, System.Action<bool, SocialMessage, List<SocialPlayer>> inOnSent);
	
	void DeleteMessage (SocialMessage inSocialMessage);

	string GetCachedPhotoURL (string inId);

	void AddSocialPlayersToList (List<SocialPlayer> inSocialPlayers);
	
	ILeaderboardProvider LeaderboardProvider { get; }
}
