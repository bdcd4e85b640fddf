/*
 * Fetches a Java plugin instance once, when the class is first used, and forwards
 * screenshot-sharing requests to it unchanged.
 */
using UnityEngine;

public static class NORVEVOAndroidUtils
{
	private static AndroidJavaObject _Plugin;

	static NORVEVOAndroidUtils()
	{
		using ( var pluginClass = new AndroidJavaClass( "com.peltera.NORVEVOAndroidUtils.NORVEVOAndroidUtilsPlugin" ) )
		{
			_Plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
		}
	}
	
	public static void ShareScreenShot( string inFileName, string inText, string inURL )
	{
		_Plugin.Call( "ShareScreenShot", inFileName, inText, inURL );
	}
}
