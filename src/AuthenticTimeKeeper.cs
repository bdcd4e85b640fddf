/*
 * Keeps a UTC time in seconds taken from a signed server reply instead of from the device clock.
 * The lazily created instance loads the last signed value from a file, then asks the server for a
 * fresh one when the rules in UpdateTimeFromServerIfNecessary allow. A reply is accepted, saved
 * and used only if its signature checks out and its number parses. A value of 0 means no verified
 * time is known.
 */
using System.Security.Cryptography;
using System.IO;
using System;
using UnityEngine;

class AuthenticTimeKeeper
{
    static string _TimeURL = "https://time.example/T.txt"; 
    static string _FileName = "ATK.txt";

    /// <summary>
    /// Seconds, by device clock, that must pass after a successful fetch before another fetch is
    /// tried.
    /// </summary>
    const long TIME_TO_LOAD_FROM_SERVER_IF_DEVICE_TIME_CHANGED = 3600;
    
    static AuthenticTimeKeeper _Instance;
    public static AuthenticTimeKeeper Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new AuthenticTimeKeeper();
            }
            return _Instance;
        }
    }
    
    long _AuthenticUTCSecondsSince1970 = 0;
    public long AuthenticSecondsSince1970UTC { get { return _AuthenticUTCSecondsSince1970;} }
    
    /// <summary>
    /// Device time of the last successful fetch. It stays 0 until a fetch succeeds in this run, so
    /// after a file load only the age of the stored time gates the next request.
    /// </summary>
    long _LastDeviceTimeWeUpdated = 0;
    
    Rester _Rester;

    AuthenticTimeKeeper()
    {
        if (File.Exists(FilePath))
        {
            string previousDataRaw = Utils.ReadAllText(FilePath);

            _AuthenticUTCSecondsSince1970 = ExtractVerifiedTime(previousDataRaw);
        }
        _Rester = Rester.StaticCreate();
        UpdateTimeFromServerIfNecessary();
    }

    /// <summary>
    /// Does nothing itself; calling it through Instance is enough to run the constructor.
    /// </summary>
    public void EnsureLoaded()
    {
    }

    public void UpdateTimeFromServerIfNecessary()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            long currentTime = Utils.GetUTCSecondsSince1970();
            //Only try to load it if our in-memory authentic time is still 0, OR, 
            //our last device time was over an hour ago and our time is still more than the config duration ago
            if (_AuthenticUTCSecondsSince1970 == 0 || (_LastDeviceTimeWeUpdated + TIME_TO_LOAD_FROM_SERVER_IF_DEVICE_TIME_CHANGED < currentTime &&
                _AuthenticUTCSecondsSince1970 + TuningVariables.Instance.AuthenticTimeUpdateThreshold < currentTime))
            {
                //Try to fetch the new time
                _Rester.Get(_TimeURL, (string inError, string inData) => {
                    inData = inData.Trim();
                    if (!string.IsNullOrEmpty(inError))  
                    {
                        Debug.LogError("Error fetching new time: " + inError);
                    }
                    else
                    {
                        long serverTime = ExtractVerifiedTime(inData);

                        if (serverTime == 0)
                        {
                            Debug.LogError("Error validating sig of time data");
                        }
                        else
                        {
                            Debug.Log("Loaded new time: " + _AuthenticUTCSecondsSince1970);
                            Utils.WriteAllText(FilePath, inData);
                            // currentTime is the device time captured when the request was made,
                            // not when the reply arrived.
                            _LastDeviceTimeWeUpdated = currentTime;
                            _AuthenticUTCSecondsSince1970 = serverTime;
                        }
                    }
                });
            }
        }
    }

    string FilePath
    {
        get {
            return Application.persistentDataPath + "/" + _FileName;
        }
    }

    long ExtractVerifiedTime(string inData)
    {
        // Expects exactly two lines: the decimal time, then its signature. Any other shape, a bad
        // signature or an unparsable number yields 0. Trimming each line drops a trailing carriage
        // return.
        string[] lines = inData.Split(new char[] {'\n'});
        if (lines.Length == 2)
        {
            string timeValue = lines[0].Trim();
            string signature = lines[1].Trim();

            long time;
            if (DataSigner.Instance.IsSignatureValid(timeValue, signature, DataSigner.KeyPurpose.Time) && 
                Int64.TryParse(timeValue, out time))
            {
                return time;
            }
        }
        return 0;
    }
}
