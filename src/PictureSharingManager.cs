/// <summary>
/// Picks a screenshot-sharing implementation on first use, based on the app store in VersionInfo.
/// The four Android store values listed get the Android subclass, which reports itself available
/// and hands sharing to NORVEVOAndroidUtils. Every other store gets the base class, which is
/// unavailable and shares nothing.
/// </summary>
internal class PictureSharingManager
{
    public PictureSharingManager() { }

    static PictureSharingManager _Instance = null;
    public static PictureSharingManager Instance
    {
        get
        {
            if (_Instance == null)
            {
				// The store is read once; a later change to PlatformAppStore does not swap the
				// cached instance.
				switch (VersionInfo.Instance.PlatformAppStore) {
					case PlatformAppStore.GooglePlayStore:
					case PlatformAppStore.AmazonAppStore:
					case PlatformAppStore.BemobiAppStore:
					case PlatformAppStore.ChinaStore:
				        _Instance = new PictureSharingManagerAndroid();
						break;
					default:
				        _Instance = new PictureSharingManager();
						break;
				}
            }
            return _Instance;
        }
    }

    public virtual bool IsAvailable
    {
        get { return false; }
    }

    public virtual string IconName
    {
        get { return "ShareIcon_iOS"; }
    }

    public virtual void ShareScreenshot(string inFileName, string inText, string inURL) { }
}

internal class PictureSharingManagerAndroid : PictureSharingManager
{
    public PictureSharingManagerAndroid() { }

    public override bool IsAvailable
    {
        get { return true; }
    }

    public override string IconName
    {
        get { return "ShareIcon_Android"; }
    }

    public override void ShareScreenshot(string inFileName, string inText, string inURL)
    {
        NORVEVOAndroidUtils.ShareScreenShot(inFileName, inText, inURL);
    }
}
