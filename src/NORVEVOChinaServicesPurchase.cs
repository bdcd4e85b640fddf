/*
 * Holds a purchase's item id, transaction id and receipt, filled from JSON by JSONUtils at
 * construction; the private setters keep them read-only from outside.
 */
using SimpleJSON;

public class NORVEVOChinaServicesPurchase
{
    public NORVEVOChinaServicesPurchase(JSONClass inJSON)
	{
        JSONUtils.LoadFieldsAndPropertiesFromJSON<NORVEVOChinaServicesPurchase>(this, inJSON);
	}

    public string ItemId { get; private set; }

    public string Receipt { get; private set; }

    public string TransactionId { get; private set; }
	
	public override string ToString()
	{
		return "Id: " + ItemId + " TransactionId: " + TransactionId + " Receipt: " + Receipt;
	}
}
