/*
 * Holds a signed-in player's id, name and avatar URL, filled from a JSON object by JSONUtils when
 * it is constructed.
 */
using SimpleJSON;

public class NORVEVOChinaServicesPlayer
{	
	public NORVEVOChinaServicesPlayer(JSONClass inJSON)
	{
        JSONUtils.LoadFieldsAndPropertiesFromJSON<NORVEVOChinaServicesPlayer>(this, inJSON);
	}

    public string Id { get; private set; }

    public string Name { get; private set; }

    public string AvatarURL { get; private set; }

    public override string ToString()
	{
		return "Id: " + Id + " Name: " + Name + " AvatarURL: " + AvatarURL;
	}
}
