/*
 * Merges the leaderboards of several providers into one cached leaderboard per ID and relays score
 * reports, display requests and player identity across them. Providers are kept in registration
 * order, which the constructor fixes and which decides the first match in rank lookup and in
 * showing a global leaderboard. UpdateLeaderboard asks each provider to reload, and each
 * completion rebuilds the merged leaderboard from the data every provider currently holds,
 * replacing the cached one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class LeaderboardManager {

    private string _PlayerName;
    
    private List<ILeaderboardProvider> _LeaderboardProviders = new List<ILeaderboardProvider>();
    private Dictionary<string, Leaderboard> _Leaderboards = new Dictionary<string, Leaderboard>();
    
    public LeaderboardManager() {
        AddProvider(DefaultSocialServicesProvider.Instance);
        
        RaldaZoManager.Instance.DefaultLeaderboardId = MaxAxeGame.ScoreLeaderboardName;
        AddProvider(RaldaZoManager.Instance);
    }

    public string PlayerName {
        get {
            // The placeholder is set first and overwritten by CachePlayerNameAndID only when a
            // provider has both a name and an ID; since the field is non-empty afterwards, the
            // name is resolved once per manager.
            if (string.IsNullOrEmpty(_PlayerName)) {
                _PlayerName = "Max ( You )";
                CachePlayerNameAndID();
            }
            
            return _PlayerName;
        }
    }
    
    
    public void EnsureLoaded() {
    }
    
    private void OnFacebookScoresLoaded() {
    }

    public Leaderboard GetLeaderboard(string inLeaderboardID) {
        Leaderboard returnValue = null;
        _Leaderboards.TryGetValue(inLeaderboardID, out returnValue);
        return returnValue;
    }
    
    public void ReportScore(long inScore, string inLeaderboard) {
        for (int i = 0, count = _LeaderboardProviders.Count; i < count; i++) {
            _LeaderboardProviders[i].ReportScore(inScore, inLeaderboard);
        }
    }

    public void AddProvider(ILeaderboardProvider inProvider) {
        if (!_LeaderboardProviders.Contains(inProvider)) {
            _LeaderboardProviders.Add(inProvider);
        }
    }

    public void UpdateLeaderboard(string inLeaderboardName)
    {
        // kick off reload for each leaderboard provider
        for (int i = 0, count = _LeaderboardProviders.Count; i < count; i++)
        {
            // Each completion triggers a full rebuild, so the merged leaderboard is rebuilt once
            // for every provider that calls back.
            _LeaderboardProviders[i].UpdateLeaderboard(inLeaderboardName, () => {
                RebuildLeaderboard(inLeaderboardName);
            });
        }
        
        // if we don't have this name, force rebuild so we get a dummy leaderboard
        if (!_Leaderboards.ContainsKey(inLeaderboardName)) {
            // Without a cached entry, build at once from whatever the providers already hold,
            // which can be an empty leaderboard, so GetLeaderboard then returns non-null.
            RebuildLeaderboard(inLeaderboardName);
        }
    }
    
    public bool IsLocalPlayerId(string inPlayerID) {
        for (int i = 0, count = _LeaderboardProviders.Count; i < count; i++) {
            if (inPlayerID == _LeaderboardProviders[i].SocialServicesProvider.PlayerID) {
                return true;
            }
        }
        
        return false;
    }
    
    public void ForceUpdatePlayerOnLeaderboard(long inScore, Leaderboard inLeaderboard) {
        // @HACK
        // look for entry for player that is not the highest priority service
        // if one exists add the score and resort
        LeaderboardEntry originalPlayerEntry = null;
        // Keeps the player's entry from the provider with the highest LeaderboardPriority, giving
        // it the new score, and removes the player's other entries. Example: providers of priority
        // 1 then 2 both list the player; the first entry is updated, then the second replaces it,
        // removing the first and taking the score. Equal priority falls into the else branch, so
        // the earlier entry wins.
        for (int i = _LeaderboardProviders.Count, j = 0; j < i; j++) {
            ILeaderboardProvider provider = _LeaderboardProviders[j];
            LeaderboardEntry entryForPlayer = inLeaderboard.GetEntryforPlayer(provider.SocialServicesProvider.PlayerID);
            
            if (entryForPlayer != null) {
                
                if (originalPlayerEntry == null || provider.LeaderboardPriority > originalPlayerEntry.Provider.LeaderboardPriority) {
                    // Remove the entry we're forcing to resort
                    // it will get overridden by the higher priority result later if there is one
                    if (originalPlayerEntry != null) {
                        inLeaderboard.Remove(originalPlayerEntry);
                    }
                    
                    // update the score and save the entry
                    originalPlayerEntry = entryForPlayer;
                    // The "n0" format adds group separators for the current culture, e.g. 12345
                    // becomes "12,345" in English.
                    entryForPlayer.UpdateScore(inScore, inScore.ToString("n0"));
                }
                else {
                    
                    // remove any additional scores we're not ranking
                    inLeaderboard.Remove(entryForPlayer);
                }
            }
        }
        
        // resort
        inLeaderboard.Sort();
    }
    
    public int GetPlayerRankOnLeaderboard(Leaderboard inLeaderboard) {

        // Returns the Rank of the first provider, in registration order, whose player ID has an
        // entry; -1 when none does.
        for (int i = _LeaderboardProviders.Count, j = 0; j < i; j++) {
            ILeaderboardProvider provider = _LeaderboardProviders[j];
            LeaderboardEntry entryForPlayer = inLeaderboard.GetEntryforPlayer(provider.SocialServicesProvider.PlayerID);
            
            if (entryForPlayer != null) {
                return entryForPlayer.Rank;
            }
        }
        
        return -1;
    }
    
    public void ShowGlobalLeaderboard(string inLeaderboardId) {
        for (int i = _LeaderboardProviders.Count, j = 0; j < i; j++) {
            ILeaderboardProvider provider = _LeaderboardProviders[j];
            // Stops at the first provider that reports it showed a leaderboard.
            if (provider.ShowGlobalLeaderboard(inLeaderboardId)) {
                break;
            }
        }
    }
    
    public Leaderboard RebuildLeaderboard(string inLeaderboardId) {
        // create a new data set
        Leaderboard returnValue = new Leaderboard(inLeaderboardId);
        
        foreach (ILeaderboardProvider provider in _LeaderboardProviders) {
            
            // pull in new data
            Leaderboard providerLeaderboard = provider.GetLeaderboard(inLeaderboardId);
            
            if (providerLeaderboard != null) {
                LeaderboardEntry clientEntry = providerLeaderboard.GetEntryforPlayer(provider.SocialServicesProvider.PlayerID);
                if (clientEntry != null) {
                    // Each provider's own entry for the player is passed on as a persistent high
                    // score while merging.
                    PersistentPlayerData.Instance.ReportHighScore(clientEntry.Score);
                }
                
                returnValue.Incorporate(providerLeaderboard);
            }
        }
        
        // Sorting here assigns ranks and removes cross-provider duplicates before caching.
        returnValue.Sort();
        _Leaderboards[inLeaderboardId] = returnValue;
        return returnValue;
    }
    
    private void CachePlayerNameAndID() {
        for (int i = 0, count = _LeaderboardProviders.Count; i < count; i++) {
            ILeaderboardProvider provider = _LeaderboardProviders[i];
            // The loop does not stop at a match, so the last provider with both values decides the
            // name.
            string playerName = provider.SocialServicesProvider.PlayerName;
            string playerID = provider.SocialServicesProvider.PlayerID;
            // take the name from the last services provider that declares both name and id
            
            if (!string.IsNullOrEmpty(playerName) && !string.IsNullOrEmpty(playerID)) {
                _PlayerName = playerName;
            }
        }
    }
    
}
