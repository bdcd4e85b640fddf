/// <summary>
/// Type categories, from Monster 0 through Misc 9; Invalid (10) ends the list.
/// </summary>
public enum TypeList
{
	Monster,
	Projectile,
	Coin,
	Food,
	Rock,
	Bush,
	Crate,
	Currency,
	Damage,
	Misc,
	Invalid
}
