using System;

/// <summary>
/// Platform helpers for the wrappers that open other apps.
/// </summary>
public static class NORVEVOUtils
{
	/// <summary>
	/// Whether some installed app can open the URL. There is no app to ask on this platform, so it
	/// goes by scheme: web and store links (http, https, market) open in the browser or store, while
	/// app links such as twitter:// or fb:// are treated as not installed, so callers fall back to
	/// the web page.
	/// </summary>
	public static bool CanOpenURL(string inURL)
	{
		Uri uri;
		if (string.IsNullOrEmpty(inURL) || !Uri.TryCreate(inURL, UriKind.Absolute, out uri))
		{
			return false;
		}
		return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == "market";
	}
}
