/*
 * Holds one leaderboard entry filled from JSON by JSONUtils at construction: the player's id, name
 * and avatar, the score both as text and as a long, and the rank.
 */
using SimpleJSON;

public class NORVEVOChinaServicesScore
{
    public NORVEVOChinaServicesScore(JSONClass inJSON)
	{
        JSONUtils.LoadFieldsAndPropertiesFromJSON<NORVEVOChinaServicesScore>(this, inJSON);
	}

    public string PlayerId { get; private set; }

    public string PlayerName { get; private set; }

    public string ScoreString { get; private set; }

    public string AvatarUrl { get; private set; }

    public long ScoreValue { get; private set; }

    public long Rank { get; private set; }

    public override string ToString()
	{
		return "PlayerId: " + PlayerId + " PlayerName: " + PlayerName + " ScoreString: " + ScoreString + " ScoreValue: " + ScoreValue + " Rank: " + Rank + " AvatarUrl: " + AvatarUrl;
	}
}
