/*
 * Holds one leaderboard row: id, name, score and its preformatted text, a settable rank, and the
 * provider whose social services supply the photo URL. LeaderboardEntrySorter orders entries by
 * descending score and treats ties as equal.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardEntry
{
	public LeaderboardEntry(ILeaderboardProvider inProvider, string inID, string inName, long inScore, string inFormattedScore, int inRank)
	{
		ID = inID;

		Name = inName;
		Score = inScore;
		FormattedScore = inFormattedScore;
		
		Rank = inRank;

		Provider = inProvider;
	}

	public string ID { get; private set; }

	public string Name { get; private set; }

	public long Score { get; private set; }
	
	public string FormattedScore { get; private set; }
	
	public int Rank { get; set; }

	public ILeaderboardProvider Provider { get; private set; }

	/// <summary>
	/// Copies the values into a new entry; the provider reference is shared.
	/// </summary>
	public LeaderboardEntry Clone()
	{
		return new LeaderboardEntry(Provider, ID, Name, Score, FormattedScore, Rank);
	}
	
	public string PhotoURL
	{
		get
		{
			return Provider != null ? Provider.SocialServicesProvider.GetCachedPhotoURL(ID) : null;
		}
	}

	public override string ToString()
	{
		return string.Format("{0}: {1} '{2}' ID = {3}", Rank, Name, Score, ID);
	}
	
	/// <summary>
	/// Only raises the score; a lower or equal value is ignored, so the formatted text always
	/// matches the stored score.
	/// </summary>
	public void UpdateScore(long inScore, string inFormattedScore)
	{
		if (inScore > Score)
		{
			Score = inScore;
			FormattedScore = inFormattedScore;
		}
	}
}


public class LeaderboardEntrySorter : System.Collections.Generic.Comparer<LeaderboardEntry>
{
	public static LeaderboardEntrySorter Instance = new LeaderboardEntrySorter();
	
	/// <summary>
	/// Returns a negative value when A scores higher, so higher scores come first: 500 against 300
	/// gives -1.
	/// </summary>
	public override int Compare(LeaderboardEntry inA, LeaderboardEntry inB)
	{
		var a = inA.Score;
		var b = inB.Score;
		if (a > b)
		{
			return -1;
		}
		else if (a < b)
		{
			return 1;
		}
		
		return 0;
	}
}
