/// <summary>
/// Initial up definitions: ControlPoint (0, the default) or MinAxis (1).
/// </summary>
public enum CurvyInitialUpDefinition
{
	ControlPoint,
	MinAxis
}
