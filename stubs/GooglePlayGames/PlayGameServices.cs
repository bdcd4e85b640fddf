// Stand-in for the Google Play Game Services Unity plugin (PlayGameServices, GPGManager, GPSavedGames): nobody is signed in unless a test signs a player in.
using System;
using System.Collections.Generic;

public enum GPGLeaderboardTimeScope { GPG_LEADERBOARD_SPAN_ALL_TIME }

public enum GPGToastPlacement { TOAST_PLACEMENT_BOTTOM_CENTER }

/// <summary>The signed-in player.</summary>
public class GPGPlayerInfo
{
	public string playerId;
	public string name;
}

public class GPGScore
{
	public string playerId;
	public string displayName;
	public string avatarUrl;
	public string formattedScore;
	public long rank;
	public long value;
}

public class GPGAchievementMetadata
{
	public string achievementId;
	public double progress;
}

/// <summary>The service's answers, as static events.</summary>
public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action licenseCheckFailedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action<string, string> profileImageLoadedAtPathEvent;
	public static event Action<string, string> LoadSavedGameSucceededEvent;
	public static event Action<string> LoadSavedGameFailedEvent;
	public static event Action<string, string, string, string, string> SavedGameConflictEvent;
	public static event Action<string> ResolveSavedGameFailedEvent;
	public static event Action<string, string> SaveSavedGameSucceededEvent;
	public static event Action<string> SaveSavedGameFailedEvent;

	internal static void Authenticated(bool inOk, string inPlayerIdOrError)
	{
		Action<string> handler = inOk ? authenticationSucceededEvent : authenticationFailedEvent;
		if (handler != null) handler(inPlayerIdOrError);
	}

	internal static void ScoreSubmitted(string inLeaderboardId, long inScore, string inError)
	{
		if (inError != null)
		{
			if (submitScoreFailedEvent != null) submitScoreFailedEvent(inLeaderboardId, inError);
		}
		else if (submitScoreSucceededEvent != null)
		{
			submitScoreSucceededEvent(inLeaderboardId, new Dictionary<string, object> { { "leaderboardId", inLeaderboardId }, { "score", inScore } });
		}
	}

	internal static void ScoresLoaded(string inLeaderboardId, List<GPGScore> inScores, string inError)
	{
		if (inError != null)
		{
			if (loadScoresFailedEvent != null) loadScoresFailedEvent(inLeaderboardId, inError);
		}
		else if (loadScoresSucceededEvent != null)
		{
			loadScoresSucceededEvent(inScores);
		}
	}

	internal static void AchievementUpdated(bool inUnlock, string inId, bool inNewlyUnlocked, string inError)
	{
		if (inError != null)
		{
			Action<string, string> failed = inUnlock ? unlockAchievementFailedEvent : incrementAchievementFailedEvent;
			if (failed != null) failed(inId, inError);
		}
		else
		{
			Action<string, bool> succeeded = inUnlock ? unlockAchievementSucceededEvent : incrementAchievementSucceededEvent;
			if (succeeded != null) succeeded(inId, inNewlyUnlocked);
		}
	}

	internal static void SavedGameLoaded(string inName, string inData, string inError)
	{
		if (inError != null)
		{
			if (LoadSavedGameFailedEvent != null) LoadSavedGameFailedEvent(inError);
		}
		else if (LoadSavedGameSucceededEvent != null)
		{
			LoadSavedGameSucceededEvent(inName, inData);
		}
	}

	internal static void SavedGameSaved(string inName, string inData, string inError, bool inResolving)
	{
		if (inError != null)
		{
			Action<string> failed = inResolving ? ResolveSavedGameFailedEvent : SaveSavedGameFailedEvent;
			if (failed != null) failed(inError);
		}
		else if (SaveSavedGameSucceededEvent != null)
		{
			SaveSavedGameSucceededEvent(inName, inData);
		}
	}
}

public static class PlayGameServices
{
	internal const string NotSignedIn = "not signed in";

	static GPGPlayerInfo _Account;      // the player a test signed in; null = nobody
	static bool _IsSignedIn;
	static readonly Queue<List<GPGScore>> _QueuedScores = new Queue<List<GPGScore>>();
	static readonly Dictionary<string, double> _AchievementProgress = new Dictionary<string, double>();

	public static bool isSignedIn() { return _IsSignedIn; }

	/// <summary>The signed-in player, or null when nobody is signed in.</summary>
	public static GPGPlayerInfo getLocalPlayerInfo() { return _IsSignedIn ? _Account : null; }

	public static void attemptSilentAuthentication() { Authenticate(); }

	public static void authenticate() { Authenticate(); }

	public static void signOut() { _IsSignedIn = false; }

	public static void setAchievementToastSettings(GPGToastPlacement inPlacement, int inOffset) { }

	public static void showAchievements() { }

	public static void showLeaderboard(string inLeaderboardId, GPGLeaderboardTimeScope inScope) { }

	/// <summary>Images are not fetched, so no image-loaded answer ever comes.</summary>
	public static void loadProfileImageForUri(string inUri, string inUserData) { }

	public static void submitScore(string inLeaderboardId, long inScore)
	{
		GPGManager.ScoreSubmitted(inLeaderboardId, inScore, ErrorIfSignedOut());
	}

	/// <summary>Signed in: the queued scores, else none.</summary>
	public static void loadScoresForLeaderboard(string inLeaderboardId, GPGLeaderboardTimeScope inScope, bool inFriendsOnly, bool inPlayerCentered)
	{
		string error = ErrorIfSignedOut();
		List<GPGScore> scores = error == null && _QueuedScores.Count > 0 ? _QueuedScores.Dequeue() : new List<GPGScore>();
		GPGManager.ScoresLoaded(inLeaderboardId, scores, error);
	}

	public static void unlockAchievement(string inAchievementId, bool inShowsCompletionNotification)
	{
		string error = ErrorIfSignedOut();
		bool isNew = false;
		if (error == null)
		{
			double progress;
			isNew = !_AchievementProgress.TryGetValue(inAchievementId, out progress) || progress < 100.0;
			_AchievementProgress[inAchievementId] = 100.0;
		}
		GPGManager.AchievementUpdated(true, inAchievementId, isNew, error);
	}

	/// <summary>Adds inSteps to the achievement's progress.</summary>
	public static void incrementAchievement(string inAchievementId, int inSteps)
	{
		string error = ErrorIfSignedOut();
		if (error == null)
		{
			double progress;
			_AchievementProgress.TryGetValue(inAchievementId, out progress);
			_AchievementProgress[inAchievementId] = progress + inSteps;
		}
		GPGManager.AchievementUpdated(false, inAchievementId, false, error);
	}

	/// <summary>The achievements this player has progress on; none when signed out.</summary>
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		List<GPGAchievementMetadata> all = new List<GPGAchievementMetadata>();
		if (_IsSignedIn)
		{
			foreach (KeyValuePair<string, double> entry in _AchievementProgress)
				all.Add(new GPGAchievementMetadata { achievementId = entry.Key, progress = entry.Value });
		}
		return all;
	}

	/// <summary>Test hook: only a test calls this. Signs the player in now; signOut ends the session and a
	/// later authenticate opens it again for the same player.</summary>
	public static void TestSignIn(string inPlayerId, string inName)
	{
		_Account = new GPGPlayerInfo { playerId = inPlayerId, name = inName };
		_IsSignedIn = true;
	}

	/// <summary>Test hook: only a test calls this. Queues the scores the next loadScoresForLeaderboard answers with (in order).</summary>
	public static void TestQueueScores(List<GPGScore> inScores) { _QueuedScores.Enqueue(inScores); }

	internal static void ResetStandIn()
	{
		_Account = null;
		_IsSignedIn = false;
		_QueuedScores.Clear();
		_AchievementProgress.Clear();
		GPSavedGames.ResetStandIn();
	}

	// The error to answer with, or null when signed in.
	internal static string ErrorIfSignedOut() { return _IsSignedIn ? null : NotSignedIn; }

	// Succeeds for the player a test signed in, else fails.
	static void Authenticate()
	{
		_IsSignedIn = _Account != null;
		GPGManager.Authenticated(_IsSignedIn, _IsSignedIn ? _Account.playerId : NotSignedIn);
	}
}

/// <summary>Saved games, kept by name for the session.</summary>
public static class GPSavedGames
{
	static readonly Dictionary<string, string> _Saved = new Dictionary<string, string>();

	/// <summary>Signed in: the saved data, or an empty string when nothing was saved under inName.</summary>
	public static void LoadSavedGame(string inName)
	{
		string error = PlayGameServices.ErrorIfSignedOut();
		string data;
		if (!_Saved.TryGetValue(inName, out data))
			data = string.Empty;
		GPGManager.SavedGameLoaded(inName, data, error);
	}

	public static void SaveSavedGame(string inName, string inData) { Save(inName, inData, false); }

	/// <summary>No conflict ever arises here, so resolving just saves the chosen data.</summary>
	public static void ResolveSavedGame(string inName, string inVersion, string inData) { Save(inName, inData, true); }

	/// <summary>Test hook: only a test calls this. Puts inData under inName as if another device had saved
	/// it; the next LoadSavedGame answers with it.</summary>
	public static void TestStoreSavedGame(string inName, string inData) { _Saved[inName] = inData; }

	internal static void ResetStandIn() { _Saved.Clear(); }

	static void Save(string inName, string inData, bool inResolving)
	{
		string error = PlayGameServices.ErrorIfSignedOut();
		if (error == null)
			_Saved[inName] = inData;
		GPGManager.SavedGameSaved(inName, inData, error, inResolving);
	}
}
