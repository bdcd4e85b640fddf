/*
 * Lazily creates one shared instance on first access and marks the device as slow when it reports
 * fewer than two processor cores.
 */
using UnityEngine;

public class PlatformInfoManager
{
	private PlatformInfoManager ()
	{
		IsPlatformSlow = SystemInfo.processorCount < 2;
	}
	
	private static PlatformInfoManager _Instance = null;
	public static PlatformInfoManager Instance {
		get {
			if (_Instance == null) {
				_Instance = new PlatformInfoManager ();
			}
			return _Instance;
		}
	}

	public bool IsPlatformSlow { get; private set; }
}
