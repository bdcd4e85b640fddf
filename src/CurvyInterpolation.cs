/// <summary>
/// Interpolation modes with explicit values: Linear 0, CatmulRom 1, TCB 2 and Bezier 3.
/// </summary>
public enum CurvyInterpolation
{
	Linear = 0,
	CatmulRom = 1,
	TCB = 2,
	Bezier = 3
}
