/*
 * Shows the player's Rez balance, formatted with group separators, when started.
 */
using UnityEngine;

public class BegForRez : MonoBehaviour
{
	[SerializeField]
	UILabel _RezTokenCountLabel;

	void Start ()
	{
		_RezTokenCountLabel.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Rez).ToString("n0");
	}
}
