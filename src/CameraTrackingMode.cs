/// <summary>
/// Camera tracking modes; TrackMaxBase is 0, so unset fields take it.
/// </summary>
public enum CameraTrackingMode
{
	TrackMaxBase,
	Stationary,
	TrackMaxMountBase,
	TrackMaxDismounting
}
