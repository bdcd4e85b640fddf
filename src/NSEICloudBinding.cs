/*
 * Connects game code to native storage calls on iOS only; on any other platform Init, SetValue and
 * FetchValue do nothing. Init creates a persistent listener object, points its OnLoaded callback
 * at HandleIncomingCloudData, and passes the object's name to the native init.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public static class NSEICloudBinding {
	[DllImport ("__Internal")]
	private static extern void _NSEICloudInit(string inListenerName);

    public static event System.Action<string> OnDataLoaded;

    public static void Init()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GameObject lNewObject = new GameObject("NSEICloudListener");

            NSEICloudListener lListener = lNewObject.AddComponent<NSEICloudListener>();

            // Fetched data follows this path: listener, then this handler, then OnDataLoaded
            // subscribers.
            lListener.OnLoaded = HandleIncomingCloudData;

            // Ensure our listener sticks around
            GameObject.DontDestroyOnLoad(lNewObject);

            _NSEICloudInit(lNewObject.name);
        }
    }

	[DllImport ("__Internal")]
	private static extern bool _NSEICloudSetValue(string inKey, string inValue);
	
	public static void SetValue(string inKey, string inValue) {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The native call's bool result is discarded.
            _NSEICloudSetValue(inKey, inValue);
        }		
	}
	
	[DllImport ("__Internal")]
	private static extern bool _NSEICloudFetchValue(string inKey);

	public static void FetchValue(string inKey) {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _NSEICloudFetchValue(inKey);
        }	
	}

    /// <summary>
    /// Passes the raw data string on unchanged and does nothing when there are no subscribers.
    /// </summary>
    public static void HandleIncomingCloudData(string inCloudData)
    {
        if (OnDataLoaded != null)
            OnDataLoaded(inCloudData);
    }
		
}
