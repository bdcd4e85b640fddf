/// <summary>
/// Three clamping modes: Clamp (0, the default), Loop (1) and PingPong (2).
/// </summary>
public enum CurvyClamping
{
	Clamp,
	Loop,
	PingPong
}
