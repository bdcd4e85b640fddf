/// <summary>
/// Orientation modes with explicit values: None 0, Tangent 1 and ControlPoints 2.
/// </summary>
public enum CurvyOrientation
{
	None = 0,
	Tangent = 1,
	ControlPoints = 2
}
