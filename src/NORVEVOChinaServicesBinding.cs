/*
 * Exposes a Java plugin's purchase, sign-in, achievement, leaderboard, saved-game and ad functions
 * as static methods. Each method calls the plugin method of the same name with its arguments
 * unchanged and returns its result. All methods share one plugin instance, fetched in the static
 * constructor. Void methods return nothing to the caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class NORVEVOChinaServicesBinding
{
	/// <summary>
	/// Set once by the static constructor and used by every method below.
	/// </summary>
	private static AndroidJavaObject _Plugin;
	
	/// <summary>
	/// Runs before the first access to any member, so the plugin lookup happens on first use of the
	/// class.
	/// </summary>
	static NORVEVOChinaServicesBinding()
	{
		using ( var pluginClass = new AndroidJavaClass( "com.peltera.MaxAxeChina.NORVEVOChinaServicesPlugin" ) )
		{
			_Plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
		}
	}
	
	#region IAP Methods
	
	public static void RefreshProductData( List<string> inItemIds )
	{
		// The list is copied to a string array, because the Java call takes arrays but not a .NET
		// List; a null list throws here before reaching the plugin.
		_Plugin.Call( "RefreshProductData", inItemIds.ToArray() );
	}
	
	public static void Purchase( string inProductIdentifier )
	{
		_Plugin.Call( "Purchase", inProductIdentifier );
	}
	
	/// <summary>
	/// Both the item id and the transaction id are passed, so callers must keep the transaction id
	/// from the purchase they are consuming.
	/// </summary>
	public static void Consume( string inItemId, string inTransactionId )
	{
		_Plugin.Call( "Consume", inItemId, inTransactionId );
	}
	
	public static void FetchUnconsumedPurchases()
	{
		_Plugin.Call( "FetchUnconsumedPurchases" );
	}

	#endregion
	
	#region Rate/Download Methods
	
	public static string GetRateAppURL()
	{
		return _Plugin.Call<string>( "GetRateAppURL" );
	}

	public static string GetDownloadAppURL()
	{
		return _Plugin.Call<string>( "GetDownloadAppURL" );
	}
	
	#endregion

	#region Account Methods

	public static void SignIn()
	{
		_Plugin.Call( "SignIn" );
	}

	public static void SignOut()
	{
		_Plugin.Call( "SignOut" );
	}

	public static bool IsSignedIn()
	{
		return _Plugin.Call<bool>( "IsSignedIn" );
	}
	
	public static bool DoesAllowSignOut()
	{
		return _Plugin.Call<bool>( "DoesAllowSignOut" );
	}

	#endregion

	#region Achivements Methods

	/// <summary>
	/// The percent is passed as a plain int with no clamping here, so any range rule is left to the
	/// plugin.
	/// </summary>
	public static void UpdateAchievementPercent( string inAchievmentId, int inPercent )
	{
		_Plugin.Call( "UpdateAchievementPercent", inAchievmentId, inPercent );
	}

	public static void ShowAchievements() 
	{
		_Plugin.Call( "ShowAchievements" );
	}

	#endregion
	
	#region Leaderboards Methods

	public static void RequestScores( string inLeaderboardId )
	{
		_Plugin.Call( "RequestScores", inLeaderboardId );
 	}

	public static void SubmitScore( string inLeaderboardId, long inScore )
	{
		// The score is a long, so values beyond int range reach the plugin intact.
		_Plugin.Call( "SubmitScore", inLeaderboardId, inScore );
 	}

	public static void ShowLeaderboards()
	{
		_Plugin.Call( "ShowLeaderboards" );
 	}

	#endregion

	#region Save Games Methods

	public static void SaveSavedGame( string inKey, string inData )
	{
		_Plugin.Call( "SaveSavedGame", inKey, inData );
	}

	/// <summary>
	/// Takes a version string alongside the key and data, unlike SaveSavedGame, which takes only
	/// the key and data.
	/// </summary>
	public static void ResolveSavedGame( string inKey, string inVersion, string inData )
	{
		_Plugin.Call( "ResolveSavedGame", inKey, inVersion, inData );
	}

	public static void LoadSavedGame( string inKey )
	{
		_Plugin.Call( "LoadSavedGame", inKey );
	}

	#endregion
	
	#region Ad Methods
	
	public static bool IsVideoAdAvailable()
	{
		return _Plugin.Call<bool>( "IsVideoAdAvailable" );
	}

	public static void ShowVideoAd()
	{
		_Plugin.Call( "ShowVideoAd" );
	}
	
	/// <summary>
	/// The zone string is passed as is; CacheStaticAd, IsStaticAdAvailable and ShowStaticAd each
	/// receive whatever zone the caller gives.
	/// </summary>
	public static void CacheStaticAd( string inZone )
	{
		_Plugin.Call( "CacheStaticAd", inZone );
	}
	
	public static bool IsStaticAdAvailable( string inZone )
	{
		return _Plugin.Call<bool>( "IsStaticAdAvailable", inZone );
	}
	
	public static void ShowStaticAd( string inZone )
	{
		_Plugin.Call( "ShowStaticAd", inZone );
	}
	
	public static void SetShouldDisplayStaticAd( bool inShouldDisplay )
	{
		_Plugin.Call( "SetShouldDisplayStaticAd", inShouldDisplay );
	}
	
	/// <summary>
	/// Returns the plugin's bool unchanged.
	/// </summary>
	public static bool HandleStaticAdBackButton()
	{
		return _Plugin.Call<bool>( "HandleStaticAdBackButton" );
	}
	
	public static bool IsStaticAdShowing()
	{
		return _Plugin.Call<bool>( "IsStaticAdShowing" );
	}
	
	#endregion
}
