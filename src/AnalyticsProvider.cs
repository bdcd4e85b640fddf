/*
 * Analytics backend contract: purchase events, named events with optional arguments, and setting a
 * user id.
 */
using UnityEngine;

public interface AnalyticsProvider
{
	void SendIAPEvent(string inIAPId, int inLevelNum, string inFormattedPrice);
	
	void SendEvent(string inEventName);
	
	void SendEvent(string inEventName, params object[] inArgs);
	
	void SetUserId (string inUserId);
}
