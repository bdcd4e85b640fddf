/*
 * Fetches a Java plugin singleton once in the static constructor and forwards ad calls to it. Init
 * also creates a listener object, kept across scene loads, whose methods raise the listener's
 * static events.
 */
using UnityEngine;

public class NORVEVOAmazonAdsBinding
{
	private static AndroidJavaObject _Plugin;
	
	static NORVEVOAmazonAdsBinding()
	{
		using ( var pluginClass = new AndroidJavaClass( "com.peltera.NORVEVOAmazonAds.NORVEVOAmazonAdsPlugin" ) )
		{
			if ( pluginClass == null )
				Debug.LogError( "Couldn't find NORVEVOAmazonAdsPlugin class!" );

			_Plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
		}
	}
		
	public static void Init( string inKey, bool inIsTesting )
	{
		// Each call to Init creates another listener GameObject.
		var gameObj = new GameObject( "NORVEVOAmazonAdsListener" );
		gameObj.AddComponent<NORVEVOAmazonAdsListener>();
		// Without this the listener would be destroyed when a new scene loads.
		Object.DontDestroyOnLoad( gameObj );

		_Plugin.Call( "Init", inKey, inIsTesting );
	}
	
	public static bool IsAdAvailable()
	{
		return _Plugin.Call<bool>( "IsAdAvailable" );
	}

	public static bool IsAdShowing()
	{
		if ( _Plugin == null )
		{
			Debug.LogError( "Couldn't load plugin..." );
			return false;
		}

		return _Plugin.Call<bool>( "IsAdShowing" );
	}

	public static bool ShowAd()
	{
		return _Plugin.Call<bool>( "ShowAd" );
	}
}
