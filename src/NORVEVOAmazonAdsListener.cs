/*
 * Each public method re-raises one of three static events, so subscribers need no reference to the
 * listener GameObject created by NORVEVOAmazonAdsBinding.Init.
 */
using UnityEngine;
using System;

public class NORVEVOAmazonAdsListener : MonoBehaviour
{
	public static event Action OnAdLoadedEvent = null;
	public static event Action OnAdFailedToLoadEvent = null;
	public static event Action OnAdDismissedEvent = null;
	
	public void OnAdLoaded()
	{
		// The null check skips the call when nothing is subscribed.
		if ( OnAdLoadedEvent != null )
			OnAdLoadedEvent();
	}
	
	public void OnAdFailedToLoad()
	{
		if ( OnAdFailedToLoadEvent != null )
			OnAdFailedToLoadEvent();
	}
	
	public void OnAdDismissed()
	{
		if ( OnAdDismissedEvent != null )
			OnAdDismissedEvent();
	}
}
