/*
 * Holds one store product built from a JSON object; the constructor passes itself and the JSON to
 * JSONUtils.LoadFieldsAndPropertiesFromJSON, and ToString prints all three properties.
 */
using UnityEngine;
using SimpleJSON;

public class NORVEVOChinaServicesIAPProduct
{
	public NORVEVOChinaServicesIAPProduct( JSONClass inJSON )                                              
	{
		JSONUtils.LoadFieldsAndPropertiesFromJSON( this, inJSON );
	}

	public string					Id						{ get; private set; }
	public string					FormattedPrice			{ get; private set; }
	public int						CurrencyCountOverride	{ get; private set; }
	
	public override string ToString()
	{
		return string.Format( "Id: {0} FormattedPrice: {1} CurrencyCountOverride: {2}", Id, FormattedPrice, CurrencyCountOverride );
	}
}
