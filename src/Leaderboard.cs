/*
 * Holds one named leaderboard as a list of entries that may come from several providers. Lookups
 * by name or ID are linear scans that return the first match. Add refuses a second entry with the
 * same ID, while Incorporate appends clones from another leaderboard without that check. Sort must
 * run after the entries change: it orders the list, drops same-score duplicates from different
 * providers and renumbers Rank.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utils.Json;

public class Leaderboard {

    private List<LeaderboardEntry> _Entries = new List<LeaderboardEntry>();

    public Leaderboard(string inLeaderboardName) {
        LeaderboardName = inLeaderboardName;
    }
    
    public string LeaderboardName { get; private set; }
    
    public List<LeaderboardEntry> Entries {
        get { return _Entries; }
    }
    
    public bool TryGetUserIDByUsername(string inUsername, out string outUserID) {
        for (int i = 0, count = _Entries.Count; i < count; i++) {
            LeaderboardEntry entry = _Entries[i];
            if (entry.Name == inUsername) {
                outUserID = entry.ID;
                return true;
            }
        }
        
        outUserID = null;
        return false;
    }
    
    /// <summary>
    /// A miss reports 0 and false, so callers must check the return value, since a stored score can
    /// also be 0.
    /// </summary>
    public bool TryGetScoreByID(string inID, out long outScore) {
        for (int i = 0, count = _Entries.Count; i < count; i++) {
            LeaderboardEntry entry = _Entries[i];
            if (entry.ID == inID) {
                outScore = entry.Score;
                return true;
            }
        }
        
        outScore = 0;
        return false;
    }

    public bool ListContainsEntryByID(LeaderboardEntry inEntry) {
        for (int i = 0, count = _Entries.Count; i < count; i++) {
            if (_Entries[i].ID == inEntry.ID) {
                return true;
            }
        }
        
        return false;
    }

    public bool Add(LeaderboardEntry inEntry) {
        // check to make sure we're not listing the player more than once
        if (!ListContainsEntryByID(inEntry)) {
            _Entries.Add(inEntry);
            return true;
        } else {
            return false;
        }

    }
    
    public void Remove(LeaderboardEntry inEntry) {
       _Entries.Remove(inEntry);
    }
    
    public void Clear() {
        _Entries.Clear();
    }
    
    public void Sort() {
        // sort scores...
        _Entries.Sort(LeaderboardEntrySorter.Instance);
        
        // ...then remove equal scores reported by different providers
        for (int i = 0, lastIndex = _Entries.Count - 1; i < lastIndex; i++) {
            LeaderboardEntry entry = _Entries[i];
            int nextIndex = i + 1;
            LeaderboardEntry nextEntry = _Entries[nextIndex];
            // Only adjacent entries are compared, so this relies on the sort placing equal scores
            // together. Example: A(score 100, priority 1) then B(score 100, priority 2) removes A;
            // with equal priorities the later entry is the one removed.
            if (entry.Score == nextEntry.Score && entry.Provider != nextEntry.Provider) {
                // if the scores are equal, but they're different providers
                if (entry.Provider.LeaderboardPriority < nextEntry.Provider.LeaderboardPriority) {
                    // if the first one is less than the priority of the next one, remove the earlier one
                    _Entries.RemoveAt(i);
                    // Together with the loop's i++ this revisits index i, which now holds the
                    // former next entry; lastIndex shrinks because the list is one shorter.
                    i--;
                    lastIndex--;
                } else {
                    // otherwise, remove the next one!
                    _Entries.RemoveAt(nextIndex);
                    lastIndex--;
                }
            }
        }
        
        // set rank on entries
        for (int i = 0, count = _Entries.Count; i < count; i++) {
            // Ranks are 1-based positions after de-duplication, so they are stale until Sort runs
            // again.
            _Entries[i].Rank = i + 1;
        }
    }
    
    public int EntriesCount {
        get { return _Entries.Count; }
    }
    
    public LeaderboardEntry GetEntryforPlayer(string inPlayerID) {
        for (int i = 0, count = _Entries.Count; i < count; i++) {
            LeaderboardEntry entry = _Entries[i];
            if (entry.ID == inPlayerID) {
                return entry;
            }
        }
        
        // not found
        return null;
    }
    
    /// <summary>
    /// A name mismatch is only logged; every entry is still cloned and appended, so entries sharing
    /// an ID can coexist.
    /// </summary>
    public void Incorporate(Leaderboard inOtherLeaderboard) {
        if (inOtherLeaderboard.LeaderboardName != LeaderboardName) {
            Debug.LogError("Weird, leaderboard mismatch in ids: " + LeaderboardName + " and " + inOtherLeaderboard.LeaderboardName);
        }
        
        for (int i = 0, count = inOtherLeaderboard._Entries.Count; i < count; i++) {
            _Entries.Add( inOtherLeaderboard._Entries[i].Clone() );
        }
    }   

}
