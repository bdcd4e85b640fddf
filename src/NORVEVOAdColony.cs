/*
 * Adapts the AdColony plugin to the video ad provider interface. The constructor routes AdColony's
 * start, finish and reward callbacks to the shared Ads handlers. It configures the SDK with a
 * version string built from the config format, the key and one zone, and every later call uses
 * that zone.
 */
using UnityEngine;

public class NORVEVOAdColony:VideoAdProvider
{
    public NORVEVOAdColony()
    {
        AdColony.OnVideoStarted = AdColonyVideoStarted;
        AdColony.OnVideoFinished = AdColonyVideoFinished;
        AdColony.OnV4VCResult = AdColonyV4VCResultDelegate;
        
        AdColony.Configure(string.Format(VersionInfo.Instance.Config.AdColonyVersionFormat, VersionInfo.Instance.Version), VersionInfo.Instance.Config.AdColonyKey, new string[] { VersionInfo.Instance.Config.AdColonyZone });
    }

    public void CacheVideo() {
        // NORVEVOAdColony doesn't cache video
    }
    
    public bool IsVideoAvailable() {
        bool result = AdColony.IsV4VCAvailable(VersionInfo.Instance.Config.AdColonyZone);
        UnityEngine.Debug.Log("Does AdColony have video for us? " + result);
        return result;
    }
    
    public void WatchVideo() {
        AdColony.ShowV4VC(false, VersionInfo.Instance.Config.AdColonyZone);
    }
    
    void AdColonyVideoStarted() {
        PlatformServices.Instance.Ads.HandlePreAdWatch();
    }

    void AdColonyVideoFinished() {
        PlatformServices.Instance.Ads.HandlePostAdWatch();
    }

    /// <summary>
    /// The reward amount is ignored; only success and name are passed on.
    /// </summary>
    void AdColonyV4VCResultDelegate(bool inSuccess, string inName, int inAmount) {
        PlatformServices.Instance.Ads.HandleVideoAdWatched(inSuccess, inName);
    }
}
