/// <summary>
/// Swirl modes: None (0, the default), Segment (1) or Spline (2).
/// </summary>
public enum CurvyOrientationSwirl
{
	None,
	Segment,
	Spline
}
