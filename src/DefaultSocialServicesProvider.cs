/*
 * Local social and leaderboard provider that is always signed in. When built it loads
 * level-grouped default leaderboards and a list of default avatars from cached backend JSON, maps
 * named entries and the local player to avatar files, and signs in. GetLeaderboard fills the score
 * leaderboard with one default group plus the player's high score, then sorts it. Messaging
 * reports failure through its callbacks, and score reporting does nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using SimpleJSON;
using Random = UnityEngine.Random;


class DefaultSocialServicesProvider : ILeaderboardProvider, ISocialServicesProvider
{
	bool _IsSignedIn;

	Dictionary<string, string> _IdToAvatarName = new Dictionary<string, string>();
	
	class LevelBasedLeaderboard
	{
		public int Level;
		public List<LeaderboardEntry> Entries = new List<LeaderboardEntry>();
	}

	List<LevelBasedLeaderboard> LevelBasedDefaultLeaderboards = new List<LevelBasedLeaderboard>();

	List<string> _DefaultAvatarURLs = new List<string>();
	
	public DefaultSocialServicesProvider()
	{
		LoadDefaultLeaderboard();
		LoadDefaultAvatars();
		// Set after the defaults load, so it overrides any default entry that shares this id.
		_IdToAvatarName[PlayerID] = "avatar_08.png";
		
		SignIn();
	}
	
	static DefaultSocialServicesProvider _Instance;
	
	/// <summary>
	/// Created on first access and reused after that.
	/// </summary>
	public static DefaultSocialServicesProvider Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new DefaultSocialServicesProvider();
			}
			return _Instance;
		}
	}

	public bool IsSignedIn
	{
		get
		{
			return _IsSignedIn;
		}
	}


	public void ShowManualSignInRequest()
	{
	}

	public void SignIn()
	{
		_IsSignedIn = true;
	}
	
	public void SignOut()
	{
		_IsSignedIn = false;
	}
	
	public ILeaderboardProvider LeaderboardProvider
	{
		get { return this; }
	}
	
	public string GetIconSpriteName()
	{
		return "Axe_CategoryIcon";	
	}
	
	public bool DoesAllowSignOut { get { return false; } }

	public bool DoesAllowSignIn { get { return false; } }
	
	public string PlayerName
	{
		get { return "Max ( You )"; }
	}
	
	public string PlayerID
	{
		get { return "DEFAULT-PROVIDER-PLAYER-ID"; }
	}
	
	public int LeaderboardPriority { get { return 0; } }
	
	public void UpdateLeaderboard(string inLeaderboardId, Action inOnUpdated)
	{
		inOnUpdated();
	}

	public Leaderboard GetLeaderboard(string inLeaderboardName)
	{
		Leaderboard new_leader_board = new Leaderboard(inLeaderboardName);

		if (inLeaderboardName == MaxAxeGame.ScoreLeaderboardName)
		{
			InjectDefaultScoreValues(new_leader_board);

			// The player's entry uses rank 0 and its score is the saved high score.
			new_leader_board.Add(new LeaderboardEntry(this, PlayerID, PlayerName, PersistentPlayerData.Instance.HighScore, PersistentPlayerData.Instance.HighScore.ToString("n0"), 0));
		}

		new_leader_board.Sort();
		return new_leader_board;
	}

	/// <summary>
	/// Only ids entered at load, the default names plus the player, are in the map; the indexer
	/// throws KeyNotFoundException for any other id.
	/// </summary>
	public string GetCachedPhotoURL(string inPlayerID)
	{
		string file_name = _IdToAvatarName[inPlayerID];

		return GetPhotoURLFromFileName(file_name);
	}

	public void AddSocialPlayersToList(List<SocialPlayer> inSocialPlayers)
	{
	}

	string GetPhotoURLFromFileName(string inFileName)
	{
		string path = Path.Combine(Application.streamingAssetsPath, inFileName);
		if (path.IndexOf("://") == -1)
		{
			path = path.Replace("\\", "/"); // Windows
			path = "file:///" + path;
		}

		return path;
	}

	public void ReportScore(long inScore, string inLeaderboardId) {}
	
	public bool ShowGlobalLeaderboard(string inLeaderboardId)
	{
        return false;
    }
	
	public bool DoesSupportGifting { get { return false; } }

    public void SendMessage(SocialMessage inMessage, System.Action<bool, SocialMessage> inOnSent)
    {
        inOnSent(false, inMessage);
    }

    public void SendMessageToMany(SocialMessage inMessage, List<SocialPlayer> inRecipients, System.Action<bool, SocialMessage, List<SocialPlayer>> inOnSent)
    {
        inOnSent(false, inMessage, inRecipients);
    }

    public void DeleteMessage(SocialMessage inSocialMessage)
    {
    }

	/// <summary>
	/// Picks an avatar from the absolute hash modulo the avatar count: hash 17 with 5 avatars gives
	/// index 2.
	/// </summary>
	public string GetDefaultPhotoURLForPlayer(string inPlayerId)
	{
		int index_from_player_id = Mathf.Abs(inPlayerId.GetHashCode());
		index_from_player_id %= _DefaultAvatarURLs.Count;
		return _DefaultAvatarURLs[index_from_player_id];
	}

	public bool ShouldShrinkName { get { return true; } }

	public ISocialServicesProvider SocialServicesProvider
	{
		get { return this; }
	}
	
	/// <summary>
	/// Each top-level key is a level number parsed with int.Parse. Each value is an array of
	/// entries with Name, an optional Score and an optional Avatar, and ranks count from 1 within
	/// each level.
	/// </summary>
	void LoadDefaultLeaderboard()
	{
		var json        = CachedBackendDataManager.Instance.GetJSONData("DefaultLeaderboard");
		
		foreach ( var pair in json)
		{
			LevelBasedLeaderboard lbb = new LevelBasedLeaderboard();

			lbb.Level = int.Parse(pair.Key);

			foreach (JSONClass entry in  pair.Value.AsArray)
			{
				var name = (string)entry["Name"];

				int score;
				entry.TryGetValue("Score", out score);

				// The first avatar seen for a name wins.
				if (!_IdToAvatarName.ContainsKey(name))
				{
					string avatar = "avatar_01";
					// The ?? fallback covers a null result from TryGetValue.
					entry.TryGetValue("Avatar", out avatar);
					_IdToAvatarName[name] = avatar ?? "avatar_01.png";
				}

				lbb.Entries.Add(new LeaderboardEntry(this, name, name, score, score.ToString("n0"), lbb.Entries.Count + 1));
			}

			LevelBasedDefaultLeaderboards.Add(lbb);
		}
		
	}
	
	void InjectDefaultScoreValues(Leaderboard inLeaderboard)
	{
		// Keeps groups whose Level is at most player level index + 1 and uses the last of them in
		// load order. With groups 1, 3 and 5 and index 3 (limit 4) it uses group 3. Last() throws
		// if no group qualifies.
		var entries_at_or_lower = LevelBasedDefaultLeaderboards.Where(b => b.Level <= PersistentPlayerData.Instance.PlayerLevelIndex + 1).Select(b => b.Entries);

		List<LeaderboardEntry> entries = entries_at_or_lower.Last();

		foreach (var entry in entries)
		{
			inLeaderboard.Add(entry);
		}
	}

	/// <summary>
	/// Expects an "Avatars" array of file names and turns each one into a streaming-assets URL.
	/// </summary>
	void LoadDefaultAvatars()
	{
		var json = CachedBackendDataManager.Instance.GetJSONData("DefaultAvatars");

		JSONArray avatars = (JSONArray)json["Avatars"];

		foreach (JSONNode entry in avatars)
		{
			_DefaultAvatarURLs.Add(GetPhotoURLFromFileName(entry.Value));
		}

		Debug.Log("Loaded " + _DefaultAvatarURLs.Count + " default avatars");
		
	}
}
