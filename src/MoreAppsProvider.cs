using UnityEngine;

/// <summary>
/// Three members report their result as a bool; CacheMoreApps alone returns nothing.
/// </summary>
public interface MoreAppsProvider
{
	bool ShowMoreApps();
	void CacheMoreApps();				//Retrieves and caches list of other apps
	bool IsMoreAppsShowing { get; }		//Returns true if there is a dialog currently being shown
	
	//Returns true if the more apps is currently showing
	//It will move back to the previous page before it returns
	//If the back button needs to be ignored, the return will be true
	bool HandleMoreAppsBackButton();
}
