/// <summary>
/// Platform helpers for the wrappers that open other apps.
/// </summary>
public static class NORVEVOUtils
{
	/// <summary>
	/// Whether some installed app can open the URL (the callers ask about twitter:// and fb:// links).
	/// There is no app to ask on this platform, so none is treated as installed and callers fall back
	/// to the web page.
	/// </summary>
	public static bool CanOpenURL(string inURL)
	{
		return false;
	}
}
