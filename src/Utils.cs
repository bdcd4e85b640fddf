/*
 * Static helpers for a Unity game. They cover coroutines that wait in real time or download a
 * texture, gzip decompression, Unix-epoch time conversion, version-string comparison, list
 * shuffling, hex dumps, hierarchy-wide scale and layer changes, and daily login bonus checks.
 * Decompress pulls bytes through CopyFromStreamToStream, and both epoch conversions share
 * _EpochStart. IsClockCloseEnoughForDailyLoginBonus compares GetUTCSecondsSince1970 with a server
 * clock. The bonus checks keep no state here and read it from singleton instances for server time,
 * tuning thresholds and player data.
 */
#define ALLOW_LOGGING
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Ionic.Zlib;

using UnityEngine;

public static class Utils
{

    public static IEnumerator WaitWhenPaused( float inDuration )
    {
        // Uses realtimeSinceStartup rather than scaled game time, so the wait still ends when
        // Time.timeScale is 0.
        float end = Time.realtimeSinceStartup + inDuration;
        while ( Time.realtimeSinceStartup < end ) {
            yield return null;
        }
    }

    /// <summary>
    /// Reads in 1 KB chunks until Read returns 0. It returns the destination's total Length, which
    /// includes any bytes the destination held before the copy.
    /// </summary>
    public static int CopyFromStreamToStream( Stream inSrcStream, Stream inDestStream )
    {
        byte[] buffer = new byte[ 1024 ]; // 1KB
        while(true) {
            int bytesRead = inSrcStream.Read( buffer, 0, buffer.Length );
            if ( bytesRead == 0 )
                break;

            inDestStream.Write( buffer, 0, bytesRead );
        }
        return ( int )inDestStream.Length;
    }

    /// <summary>
    /// Wraps the input in a GZipStream and drains it into a fresh MemoryStream, so the result is
    /// exactly the decompressed bytes.
    /// </summary>
    public static byte[] Decompress( byte[] inBytes )
    {
        byte[] uncompressedBytes = null;
        using ( MemoryStream compressedStream = new MemoryStream( inBytes ) ) {
            using ( MemoryStream uncompressedStream = new MemoryStream( ) ) {
                using ( GZipStream gzipStream = new GZipStream( compressedStream, CompressionMode.Decompress ) ) {
                    CopyFromStreamToStream( gzipStream, uncompressedStream );
                    uncompressedBytes = uncompressedStream.ToArray( );
                }
            }
        }
        return uncompressedBytes;
    }

    /// <summary>
    /// The callback runs exactly once on every path: with the loaded texture on success, or with
    /// null on a null URL or a download error.
    /// </summary>
    public static IEnumerator LoadTextureFromURL( string inURL, Action<Texture2D> inOnTextureLoaded )
    {
        if ( ( inURL != null ) ) {
            WWW www = new WWW( inURL );
            yield return www;

            if ( string.IsNullOrEmpty( www.error ) ) {
                // The 40x40 size is only a starting point, because LoadImageIntoTexture resizes
                // the texture to the downloaded image.
                Texture2D friendTexture = new Texture2D( 40, 40, TextureFormat.RGB24, false );
                www.LoadImageIntoTexture( friendTexture );
                inOnTextureLoaded( friendTexture );
            } else {
                Debug.Log( "Error loading friend's face from '" + inURL + "' \n" + www.error );
                inOnTextureLoaded( null );
            }
        } else {
            Debug.Log( "not loading texture because url is null " );
            inOnTextureLoaded( null );
        }
    }

	private static readonly DateTime _EpochStart = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

    public static int GetUTCSecondsSince1970( DateTime inDateTime )
    {
        // The cast truncates fractional seconds. An input of 1970-01-01 00:01:30.9 UTC gives 90.
        return ( int )( inDateTime - _EpochStart ).TotalSeconds;
    }

    public static int GetUTCSecondsSince1970( )
    {
        return GetUTCSecondsSince1970( DateTime.UtcNow );
    }

    public static TimeSpan GetUTCTimeSpanFromSecondsToNow( int inSeconds )
    {
        // If inSeconds lies in the future, the returned span is negative.
        DateTime startTime = _EpochStart.AddSeconds( inSeconds );
        TimeSpan deltaSpan = DateTime.UtcNow - startTime;
        return deltaSpan;
    }

    /// <summary>
    /// Formats local time left until midnight as HH:MM:SS. At 13:20:45, secondsLeft is 15 and
    /// minutesLeft drops from 40 to 39. hoursLeft then drops from 11 to 10, giving "10:39:15".
    /// </summary>
    public static string GetTimeUntilTomorrow()
    {
        DateTime now = DateTime.Now;
        int currentHour = now.Hour;
        int currentMinute = now.Minute;
        int currentSecond = now.Second;

        int secondsLeft = 60 - currentSecond;
        int minutesLeft = 60 - currentMinute;
        // Second is 0 to 59, so secondsLeft is always 1 to 60 and this branch always runs.
        if ( secondsLeft > 0 ) {
            minutesLeft--;
        }

        int hoursLeft = 24 - currentHour;
        if ( ( minutesLeft > 0 || secondsLeft > 0 ) ) {
            hoursLeft--;
        }

        return string.Format( "{0:D2}:{1:D2}:{2:D2}", hoursLeft, minutesLeft, secondsLeft );
    }

    public static void DumpCharacterInfo( string inFontName, CharacterInfo[] inCharacters )
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder( );
        builder.Append( inFontName );
        builder.Append( ": " );
        foreach ( CharacterInfo charInfo in inCharacters ) {
            // Logs each glyph as its character code cast to char, followed by its size.
            builder.Append( ( char )charInfo.index );
            builder.Append( ' ' );
            builder.Append( charInfo.size );
            builder.Append( ' ' );
        }
        Debug.Log( builder.ToString( ) );
    }

    /// <summary>
    /// Fisher–Yates shuffle: Random.Range with int arguments excludes the max, so swapIndex falls
    /// in 0..i. Each position swaps with one at or before it.
    /// </summary>
    public static void Shuffle<T>( List<T> inList )
    {
        for ( int i = inList.Count - 1; i >= 0; --i ) {
            int swapIndex = UnityEngine.Random.Range( 0, i + 1 );
            T temp = inList[ swapIndex ];
            inList[ swapIndex ] = inList[ i ];
            inList[ i ] = temp;
        }
    }

    public static string ConvertToHexString( byte[] inData )
    {
        if ( inData != null ) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder( );
            builder.Append( "[ " );
            builder.Append( inData.Length );
            builder.Append( " bytes ]" );
            builder.AppendLine( );
            // The outer loop has no increment because the inner loop advances i. Each row holds up
            // to 16 bytes, so 20 bytes give a row of 16 and a row of 4.
            for ( int i = 0, len = inData.Length; i < len;  ) {
                for ( int j = 0; j < 16 && i < len; j++, i++ ) {
                    builder.AppendFormat( "{0:X2}  ", inData[ i ] );
                }

                builder.AppendLine( );
            }
            return builder.ToString( );
        } else {
            // A null array is reported as zero bytes, while an empty array gets the header line
            // with no rows.
            return "[ 0 bytes ]";
        }
    }

    public static bool AreByteArraysEqual( byte[] inA, byte[] inB )
    {
        // Both arrays must be non-null, because Length is read without a check.
        if ( inA.Length != inB.Length ) {
            return false;
        }

        for ( int i = 0, len = inA.Length; i < len; ++i ) {
            if ( inA[ i ] != inB[ i ] ) {
                return false;
            }
        }

        return true;

    }

    public static int CompareVersions( string inLHS, string inRHS )
    {
        // An empty left side counts as lower even when the right side is also empty.
        if ( string.IsNullOrEmpty( inLHS ) ) {
            return -1;
        }

        if ( string.IsNullOrEmpty( inRHS ) ) {
            return 1;
        }

        string[] rhsValues = inRHS.Split( new char[] { '.' } );
        string[] lhsValues = inLHS.Split( new char[] { '.' } );
        int numRHSValues = rhsValues.Length;
        int numLHSValues = lhsValues.Length;
        int maxVersionValues = Mathf.Max( numRHSValues, numLHSValues );
        for ( int i = 0; i < maxVersionValues; i++ ) {

            // A missing segment counts as "0", so "1.2" and "1.2.0" match inside this loop.
            // Segments that fail to parse as int are skipped rather than compared.
            string rhsValue = ( i < numRHSValues ? rhsValues[ i ] : "0" );
            string lhsValue = ( i < numLHSValues ? lhsValues[ i ] : "0" );

            int rhsVal, lhsVal;
            if ( int.TryParse( rhsValue, out rhsVal ) && int.TryParse( lhsValue, out lhsVal ) ) {
                if ( lhsVal < rhsVal ) {
                    return -1;
                } else if ( lhsVal > rhsVal ) {
                    return 1;
                }
            }
        }

        // Number of values in lhs is greater than rhs
        if ( numLHSValues > numRHSValues ) {
            return 1;
        }
        // Number of values in rhs is greater than lhs
        else if ( numLHSValues < numRHSValues ) {
            return -1;
        }
        // The versions are the same!
        return 0;
    }

    public static bool IsClockCloseEnoughForDailyLoginBonus( )
    {
        long deviceTime = GetUTCSecondsSince1970( );
        long serverTime = AuthenticTimeKeeper.Instance.AuthenticSecondsSince1970UTC;
        Debug.Log( "device time is " + deviceTime + " and server time is " + serverTime );
        // Eligible only when the device and server clocks differ by strictly less than the tuned
        // threshold, in seconds.
        if ( Mathf.Abs( deviceTime - serverTime ) < TuningVariables.Instance.DailyLoginBonusTimeDeltaFromRealTimeThreshold ) {
            return true;
        }
        return false;
    }

    public static bool IsEligibleForDailyLoginBonus( )
    {
        // Only players whose HDSpecial status is Owned or higher are checked against the login
        // tracker. Everyone else is never eligible.
        if ( PersistentPlayerData.Instance.GetItemStatus( "HDSpecial" ) >= ItemStatus.Owned ) {
            int secondsTilNextEligibilityTime;
            if ( PersistentPlayerData.Instance.DailyLoginTracker.IsEligibleForBonus( out secondsTilNextEligibilityTime ) ) {
                return true;
            }
        }
        return false;
    }

    public static void SetScaleRecursive( this Transform inTransform, Vector3 inScale )
    {
        inTransform.localScale = inScale;
        // GetComponentsInChildren includes the root's own Transform, so the root is set again in
        // this loop. Inactive children are not returned by this overload.
        Transform[] transforms = inTransform.GetComponentsInChildren<Transform>( );
        foreach ( Transform xForm in transforms ) {
            xForm.localScale = inScale;
        }
    }

    public static void SetLayerRecursive( this GameObject inObject, int inLayer )
    {
        inObject.layer = inLayer;
        // As with scale, the root's own Transform is in this array, and inactive children are not
        // returned.
        Transform[] transforms = inObject.GetComponentsInChildren<Transform>( );
        foreach ( Transform xForm in transforms ) {
            xForm.gameObject.layer = inLayer;
        }
    }

    public static void RemoveParticles( GameObject inObject )
    {
        ParticleSystem[] systems = inObject.GetComponentsInChildren<ParticleSystem>( );
        foreach ( ParticleSystem system in systems ) {
            // Destroys the ParticleSystem components only, not their GameObjects. Unity performs
            // the removal after the current frame's update.
            UnityEngine.Object.Destroy( system );
        }
    }

    public static string ShrinkName( string inNameToShrink )
    {
        // don't shrink obnoxiously long guest names and one word user names
        if ( inNameToShrink == "Max ( You )" ) {
            return inNameToShrink;
        }

        // Keeps everything before the first space: "Red Fox" gives "Red", and a one-word name is
        // returned unchanged. A null name throws.
        string firstWordOnly = inNameToShrink.Split( new char[] { ' ' } )[ 0 ];
        return firstWordOnly;
    }

    public static string GetStringFromDictionary<T>( Dictionary<string, T> inDictionary )
    {
        string dictAsString = string.Empty;
        foreach ( KeyValuePair<string, T> kvp in inDictionary ) {
            // Each entry becomes "key = value" followed by a newline, and an empty dictionary
            // gives an empty string.
            dictAsString += kvp.Key + " = " + kvp.Value + "\n";
        }

        return dictAsString;
    }

    public static string Concat<T>( IEnumerable<T> inCollection, char separator = ',' )
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder( );
        foreach ( T element in inCollection ) {
            // Each element is followed by the separator. A null element throws on ToString.
            builder.Append( element.ToString( ) ).Append( separator );
        }

        // Drops only the final separator, so 1, 2, 3 become "1,2,3", and an empty collection gives
        // an empty string.
        return ( builder.Length > 0 ) ? builder.Remove( builder.Length - 1, 1 ).ToString( ) : string.Empty;
    }


    // Platform safe file IO helper methods:
    public static void WriteAllText( string inFilePath, string inString )
    {
        // These wrappers forward straight to System.IO.File and Path, so I/O exceptions reach the
        // caller unchanged.
        System.IO.File.WriteAllText( inFilePath, inString );
    }

    public static string ReadAllText( string inFilePath )
    {
        return System.IO.File.ReadAllText( inFilePath );
    }

    public static string[] ReadAllLines( string inFilePath )
    {
        return System.IO.File.ReadAllLines( inFilePath );
    }

    public static void WriteAllBytes( string inFilePath, byte[] inBytes )
    {
        System.IO.File.WriteAllBytes( inFilePath, inBytes );
    }

    public static byte[] ReadAllBytes( string inFilePath )
    {
        return System.IO.File.ReadAllBytes( inFilePath );
    }

    public static string GetFullPath( string inPath )
    {
        return Path.GetFullPath( inPath );
    }
    // End file IO helper methods

    // Platform safe run-time type helpers:
    public static bool IsEnum( Type inType )
    {
        // Each helper returns the matching System.Type property with no extra logic.
        return inType.IsEnum;
    }

    public static bool IsGenericType( Type inType )
    {
        return inType.IsGenericType;
    }

    public static bool IsValueType( Type inType )
    {
        return inType.IsValueType;
    }
    // End run-time type helpers.

    // Platform safe persistence path:
    public static string PersistentDataPath
    {
        // Returns Application.persistentDataPath as is, with no caching or path changes.
        get { return Application.persistentDataPath; }
    }
}
