/*
 * One inventory cell. Init binds it to a currency, picks the icon sprite by name, shows the bank
 * amount and caches the pickup callout clip that plays on press.
 */
using UnityEngine;

public class InventoryItem : MonoBehaviour 
{
	[SerializeField] UISprite _Icon;
	[SerializeField] UILabel _Label;
	
	AudioClip _AudioClip;
	
	CurrencyType _Type;
	
	public UISprite Init(CurrencyType inType)
	{
		_Type = inType;
		_Icon.spriteName = inType.ToString() + "_Icon";
		_Label.text = " " + PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(_Type);
		_AudioClip = CurrencyPrefabMap.Instance.GetCurrencyInfo(inType).InGamePickup.GetComponent<CurrencyPickup>().CalloutAudio;

		// Returned so the dropdown can anchor and lay out this cell.
		return GetComponent<UISprite>();
	}
	
	public void UpdateCurrencyAmount()
	{
		_Label.text = " " + PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(_Type);
	}
	
	void OnPress(bool inIsPressed)
	{
		if( inIsPressed && _AudioClip != null )
		{
			UIAudioManager.Instance.PlayUIAudio(_AudioClip);
		}
	}

}
