/// <summary>
/// Food kinds; MAX is 4, which counts the four kinds before it.
/// </summary>
public enum FoodType
{
	Drumstick,
	Fruit,
	Ham,
	Food,
	MAX
}
