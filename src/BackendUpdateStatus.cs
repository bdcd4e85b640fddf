/// <summary>
/// Backend update statuses; NotLoaded is 0, so it is the default value.
/// </summary>
public enum BackendUpdateStatus
{
	NotLoaded,
	Loading,
	Aborted,
	Loaded
}
