/*
 * Opens a Twitter profile through the app URL scheme when NORVEVOUtils.CanOpenURL accepts it, and
 * otherwise through the web profile; Init keeps only the first non-empty consumer key.
 */
using UnityEngine;

public class NORVEVOTwitterManager
{
	private string _ConsumerKey;
	
	private static NORVEVOTwitterManager _Instance;
	public static NORVEVOTwitterManager Instance
	{
		get
		{
			if(_Instance == null)
			{
				_Instance = new NORVEVOTwitterManager();
			}
			return _Instance;
		}
	}

	/// <summary>
	/// Later calls never replace a key that is already set.
	/// </summary>
	public void Init(string inConsumerKey, string inConsumerSecret)
	{
		if(_ConsumerKey == null || _ConsumerKey.Length == 0)
		{
			_ConsumerKey = inConsumerKey;
		}
	}

	public void ShowSheetComposer(string inStatus, string inImagePath, string inLink)
	{

	}
	public void SendUserToProfile(string inTwitterID)
	{
		string url = "twitter://user?screen_name=" + inTwitterID;
		if( NORVEVOUtils.CanOpenURL(url) ) {
			Application.OpenURL( url );
		} else {
			Application.OpenURL("https://www.twitter.com/" + inTwitterID);		
		}
	}
}
