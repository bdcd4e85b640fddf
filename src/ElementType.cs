/// <summary>
/// Elements; None is 0, so the default value carries no element.
/// </summary>
public enum ElementType
{
	None,
	Fire,
	Ice,
	Water
}
