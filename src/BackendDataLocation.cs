/// <summary>
/// Two backend data sources: Jenkins (0, the default) and Production (1).
/// </summary>
public enum BackendDataLocation
{
	Jenkins,
	Production
}
