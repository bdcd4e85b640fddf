/// <summary>
/// WatchVideo returns nothing, so callers cannot tell from it whether a video played.
/// </summary>
public interface VideoAdProvider
{
	/// <summary>
	/// Requests and caches a video from the provider
	/// </summary>		
	void CacheVideo ();
	
	
	/// <summary>
	/// Checks if there is a cached video available
	/// </summary>
	/// <returns><c>true</c> if available, <c>false</c> otherwise</returns>		
	bool IsVideoAvailable ();
	
	
	/// <summary>
	/// Plays a cached video if available
	/// </summary>		
	void WatchVideo ();
}
