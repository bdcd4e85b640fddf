/// <summary>
/// Currency choice: Soft (0, the default) or Hard (1).
/// </summary>
public enum CurrencyOption
{
	Soft,
	Hard
}
