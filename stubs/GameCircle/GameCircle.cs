// Stand-in for the Amazon GameCircle Unity plugin (AGS*): the service is never ready unless a test signs a player in.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GameCirclePopupLocation { BOTTOM_CENTER }

public enum LeaderboardScope { FriendsAllTime }

/// <summary>The plugin's component; the stand-in needs nothing from it.</summary>
public class GameCircleManager : MonoBehaviour { }

/// <summary>A GameCircle player.</summary>
public class AGSPlayer
{
	public string alias;
	public string playerId;
	public string avatarUrl;

	public override string ToString() { return "AGSPlayer alias: " + alias + ", playerId: " + playerId + ", avatarUrl: " + avatarUrl; }
}

public class AGSScore
{
	public AGSPlayer player;
	public int rank;
	public string scoreString;
	public long scoreValue;
}

/// <summary>Common part of the answers: an error text when the request failed.</summary>
public class AGSRequestResponse
{
	public string error;
	public bool IsError() { return !string.IsNullOrEmpty(error); }
}

public class AGSRequestPlayerResponse : AGSRequestResponse
{
	public AGSPlayer player;
}

public class AGSRequestScoresResponse : AGSRequestResponse
{
	public string leaderboardId;
	public List<AGSScore> scores = new List<AGSScore>();
}

public class AGSUpdateAchievementResponse : AGSRequestResponse
{
	public string achievementId;
}

public static class AGSClient
{
	internal const string NotReady = "service not ready: not signed in";

	internal static AGSPlayer _Account;     // the player a test signed in; null = nobody
	static bool _IsReady;

	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	/// <summary>Answers on the next frame: ready if a test signed a player in, else not ready.</summary>
	public static void Init(bool inSupportsLeaderboards, bool inSupportsAchievements, bool inSupportsWhispersync)
	{
		SdkStandIn.Later(delegate
		{
			_IsReady = _Account != null;
			if (_IsReady)
			{
				if (ServiceReadyEvent != null) ServiceReadyEvent();
			}
			else if (ServiceNotReadyEvent != null)
			{
				ServiceNotReadyEvent(NotReady);
			}
		});
	}

	public static bool IsServiceReady() { return _IsReady; }

	public static void SetPopUpEnabled(bool inEnabled) { }

	public static void SetPopUpLocation(GameCirclePopupLocation inLocation) { }

	/// <summary>Test hook: only a test calls this. The player is signed in on the device, so the next
	/// Init makes the service ready.</summary>
	public static void TestSignIn(string inPlayerId, string inAlias, string inAvatarUrl = null)
	{
		_Account = new AGSPlayer { playerId = inPlayerId, alias = inAlias, avatarUrl = inAvatarUrl };
	}

	internal static void ResetStandIn()
	{
		_Account = null;
		_IsReady = false;
		AGSLeaderboardsClient._QueuedScores.Clear();
		AGSWhispersyncClient.ResetStandIn();
	}

	// The error to answer with, or null when the service is ready.
	internal static string ErrorIfNotReady() { return _IsReady ? null : NotReady; }
}

public static class AGSPlayerClient
{
	public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;

	public static void RequestLocalPlayer(int inUserData)
	{
		AGSRequestPlayerResponse response = new AGSRequestPlayerResponse { error = AGSClient.ErrorIfNotReady() };
		if (!response.IsError())
			response.player = AGSClient._Account;
		if (RequestLocalPlayerCompleted != null) RequestLocalPlayerCompleted(response);
	}
}

public static class AGSLeaderboardsClient
{
	internal static readonly Queue<List<AGSScore>> _QueuedScores = new Queue<List<AGSScore>>();

	public static event Action<AGSRequestScoresResponse> RequestScoresCompleted;

	public static void SubmitScore(string inLeaderboardId, long inScore, int inUserData) { }

	public static void ShowLeaderboardsOverlay() { }

	/// <summary>Ready: the queued scores, else none. Not ready: an error.</summary>
	public static void RequestScores(string inLeaderboardId, LeaderboardScope inScope, int inUserData)
	{
		AGSRequestScoresResponse response = new AGSRequestScoresResponse { leaderboardId = inLeaderboardId, error = AGSClient.ErrorIfNotReady() };
		if (!response.IsError() && _QueuedScores.Count > 0)
			response.scores = _QueuedScores.Dequeue();
		if (RequestScoresCompleted != null) RequestScoresCompleted(response);
	}

	/// <summary>Test hook: only a test calls this. Queues the scores the next RequestScores answers with (in order).</summary>
	public static void TestQueueScores(List<AGSScore> inScores) { _QueuedScores.Enqueue(inScores); }
}

public static class AGSAchievementsClient
{
	public static event Action<AGSUpdateAchievementResponse> UpdateAchievementCompleted;

	public static void UpdateAchievementProgress(string inAchievementId, float inPercent, int inUserData)
	{
		AGSUpdateAchievementResponse response = new AGSUpdateAchievementResponse { achievementId = inAchievementId, error = AGSClient.ErrorIfNotReady() };
		if (UpdateAchievementCompleted != null) UpdateAchievementCompleted(response);
	}

	public static void ShowAchievementsOverlay() { }
}

/// <summary>A synced string: the local value, the value in the cloud, and a conflict flag (no other device
/// writes to this cloud, so no conflict arises).</summary>
public class AGSSyncableDeveloperString
{
	string _Value;
	string _CloudValue;
	bool _InConflict;

	public string getValue() { return _Value; }
	public string getCloudValue() { return _CloudValue; }
	public bool inConflict() { return _InConflict; }
	public void setValue(string inValue) { _Value = inValue; }

	/// <summary>The local value wins and goes to the cloud.</summary>
	public void markAsResolved()
	{
		_InConflict = false;
		_CloudValue = _Value;
	}

	internal void Upload()
	{
		if (!_InConflict)
			_CloudValue = _Value;
	}
}

public class AGSGameDataMap
{
	internal readonly Dictionary<string, AGSSyncableDeveloperString> _Strings = new Dictionary<string, AGSSyncableDeveloperString>();

	public AGSSyncableDeveloperString getDeveloperString(string inName)
	{
		AGSSyncableDeveloperString value;
		if (!_Strings.TryGetValue(inName, out value))
		{
			value = new AGSSyncableDeveloperString();
			_Strings[inName] = value;
		}
		return value;
	}
}

public static class AGSWhispersyncClient
{
	static AGSGameDataMap _GameData = new AGSGameDataMap();
	static bool _HasSynchronized;

	public static event Action OnFirstSynchronizeEvent;
	public static event Action OnAlreadySynchronizedEvent;
	public static event Action OnNewCloudDataEvent;
	public static event Action OnDataUploadedToCloudEvent;
	public static event Action OnDiskWriteCompleteEvent;
	public static event Action OnSyncFailedEvent;
	public static event Action OnThrottledEvent;

	public static AGSGameDataMap GetGameData() { return _GameData; }

	/// <summary>Not ready: fails. Ready: local values go to the cloud; the first sync of the session
	/// reports first-synchronize, later ones report the upload.</summary>
	public static void Synchronize()
	{
		if (!AGSClient.IsServiceReady())
		{
			if (OnSyncFailedEvent != null) OnSyncFailedEvent();
			return;
		}
		foreach (AGSSyncableDeveloperString value in _GameData._Strings.Values)
			value.Upload();
		Action done = _HasSynchronized ? OnDataUploadedToCloudEvent : OnFirstSynchronizeEvent;
		_HasSynchronized = true;
		if (done != null) done();
	}

	internal static void ResetStandIn()
	{
		_GameData = new AGSGameDataMap();
		_HasSynchronized = false;
	}
}
