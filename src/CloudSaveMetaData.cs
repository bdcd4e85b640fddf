/*
 * Holds a save timestamp in UTC seconds since 1970, either set at creation or loaded from JSON,
 * and writes it out as a single "Timestamp" field.
 */
using SimpleJSON;


public class CloudSaveMetaData
{
	public CloudSaveMetaData(JSONClass inJSON)
	{
		JSONUtils.LoadFieldsAndPropertiesFromJSON(this, inJSON);
	}
	
	public CloudSaveMetaData()
	{
		Timestamp = Utils.GetUTCSecondsSince1970();
	}
	
	public int Timestamp { get; private set; }

	public JSONClass GetAsJSON()
	{
		JSONClass json = new JSONClass();
		json["Timestamp"] = new JSONData(Timestamp);
		return json;
	}
}
