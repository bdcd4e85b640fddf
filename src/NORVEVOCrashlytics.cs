/*
 * Forwards crash-reporting calls to a Java plugin object, which is obtained once in the static
 * constructor the first time the class is used.
 */
using UnityEngine;

public static class NORVEVOCrashlytics {
	
	private static AndroidJavaObject _Plugin;
	
	static NORVEVOCrashlytics ()
	{
		using(var pluginClass = new AndroidJavaClass ("com.peltera.NORVEVOCrashlytics.NORVEVOCrashlyticsPlugin"))
		{
			// Every method below calls through this one cached instance.
			_Plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
		}
	}
	
	public static void Crash () {
		_Plugin.Call("Crash");
	}
	
	/// <summary>
	/// Returns true without checking the outcome of the plugin call.
	/// </summary>
	public static bool Init (string inToken) {
		_Plugin.Call("Init");
		
		return true;
	}
	
	/// <summary>
	/// Writes the message to the Unity console before forwarding it.
	/// </summary>
	public static void Log (string inToLog) {
		
		Debug.Log(inToLog);
		
		_Plugin.Call("Log", inToLog);
	}
	
	public static void LogException (string inMessage, string inStackTrace) {
		
		Debug.Log(" Inside Unity, message is '" + inMessage + "' and stacktrack is: \n'" + inStackTrace + "'");
		
		_Plugin.Call("LogException", inMessage, inStackTrace);
	}
}
