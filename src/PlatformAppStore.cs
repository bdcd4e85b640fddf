/// <summary>
/// Target app stores; None is 0, so the default value means no store.
/// </summary>
public enum PlatformAppStore
{
	None,
	AppleAppStore,
    GooglePlayStore,
    AmazonAppStore,
    BemobiAppStore,
    AppleNoStore,
	AppleEnterpriseNoAds,
    WP8Store,
    MetroStore,
    ChinaStore
}
