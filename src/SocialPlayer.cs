/// <summary>
/// Holds a player's id, names, friend flag and provider, and looks up that id's score and photo
/// through the provider.
/// </summary>
public class SocialPlayer
{
	public SocialPlayer(string inID, string inDisplayName, string inAlias, bool inIsFriend, ISocialServicesProvider inSocialServicesProvider)
	{
		ID = inID;
		DisplayName = inDisplayName;
		Alias = inAlias;
		IsFriend = inIsFriend;
		SocialServicesProvider = inSocialServicesProvider;
	}

	public string ID { get; private set; }
	public string DisplayName { get; private set; }
	public string Alias { get; private set; }
	
	public bool IsFriend
	{
		get;
		private set;
	}
	
	public ISocialServicesProvider SocialServicesProvider { get; private set; }
	
	/// <summary>
	/// Returns 0 when there is no leaderboard provider, when the score leaderboard has not loaded,
	/// or when the id is not on it.
	/// </summary>
	public long HighScore
	{
		get
		{
			long theHighScore = 0;
			
			ILeaderboardProvider lb = SocialServicesProvider.LeaderboardProvider;
			if(lb != null)
			{
				Leaderboard leaderboard = lb.GetLeaderboard(MaxAxeGame.ScoreLeaderboardName);
				if(leaderboard != null)
				{
					leaderboard.TryGetScoreByID(ID, out theHighScore);				
				}
			}
			
			return theHighScore;
		}
	}

	/// <summary>
	/// Asks the provider on every read; nothing is stored here.
	/// </summary>
	public string PhotoURL
	{
		get { return SocialServicesProvider.GetCachedPhotoURL(ID); }
	}

	public override string ToString()
	{
		return string.Format("{0}: {1} '{2}' {3}", ID, DisplayName, Alias, IsFriend ? "Friend" : string.Empty);
	}
}
