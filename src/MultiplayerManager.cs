using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The multiplayer (tournament and challenge) service. No such service is available to this
/// build, and PersistentPlayerData.IsMultiplayerEnabled is false, so there is never a match: the
/// syncs report nothing, the multiplayer UI answers "don't start", and results are not submitted.
/// </summary>
public class MultiplayerManager
{
    private static MultiplayerManager _Instance = null;
    public static MultiplayerManager Instance {
        get {
            if (_Instance == null) {
                _Instance = new MultiplayerManager();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// The match the player is about to play: who sent the challenge.
    /// </summary>
    public class Match
    {
        public string SourcePlayerName { get; private set; }
        public string SourcePlayerIconURL { get; private set; }
    }

    public class Tournament
    {
    }

    /// <summary>The number of open challenges, as text.</summary>
    public event Action<string> OnChallengeCountUpdated;
    /// <summary>The running tournament, or null when there is none.</summary>
    public event Action<Tournament> OnTournamentInfoUpdated;
    /// <summary>A transaction id and the ids of the prizes it grants.</summary>
    public event Action<string, List<string>> OnVirtualGoodsAvailable;

    private MultiplayerManager()
    {
    }

    public void EnsureLoaded()
    {
        // Method exists purely to make sure accessing this singleton loads the instance
    }

    public Match CurrentMatch { get; private set; }

    public bool HasMultiplayerMatch
    {
        get { return CurrentMatch != null; }
    }

    public void ClearMultiplayerMatch()
    {
        CurrentMatch = null;
    }

    /// <summary>
    /// The multiplayer UI cannot be shown, so inOnDone hears at once that no game should start.
    /// </summary>
    public void ShowUI(Action<bool> inOnDone)
    {
        Debug.Log("MultiplayerManager.ShowUI: multiplayer is not available");
        if (inOnDone != null)
        {
            inOnDone(false);
        }
    }

    /// <summary>
    /// Nothing can be submitted; inOnDone is told to carry on as after a normal game.
    /// </summary>
    public void SubmitGameResults(long inScore, Action<bool> inOnDone)
    {
        Debug.Log("MultiplayerManager.SubmitGameResults: score " + inScore + " not submitted, multiplayer is not available");
        ClearMultiplayerMatch();
        if (inOnDone != null)
        {
            inOnDone(true);
        }
    }

    /// <summary>
    /// With no service there are no challenges, tournaments or prizes to report, so the events stay
    /// silent.
    /// </summary>
    public void SyncChallengeCounts()
    {
        Debug.Log("MultiplayerManager.SyncChallengeCounts: multiplayer is not available");
    }

    public void SyncTournamentInfo()
    {
        Debug.Log("MultiplayerManager.SyncTournamentInfo: multiplayer is not available");
    }

    public void SyncVirtualGoods()
    {
        Debug.Log("MultiplayerManager.SyncVirtualGoods: multiplayer is not available");
    }

    public void AcknowledgeVirtualGoods(string inTransactionId, bool inWasGranted)
    {
        Debug.Log("MultiplayerManager.AcknowledgeVirtualGoods: " + inTransactionId + " granted: " + inWasGranted);
    }
}
