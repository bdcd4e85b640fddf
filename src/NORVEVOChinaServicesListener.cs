/*
 * Turns string payloads received by one persistent Unity object into typed static C# events for
 * purchases, achievements, sign-in, leaderboards, saved games and video ads. InitIfNecessary has
 * to run first; it creates that object, which survives scene loads. Each receiving method checks
 * for subscribers, parses any JSON with SimpleJSON into product, purchase, player or score objects
 * or plain strings, and raises the matching success event. Several success handlers send an
 * unreadable payload to the matching failure event instead. Subscribers attach to the static
 * events, so they never need a reference to the component itself.
 */
#define ALLOW_LOGGING
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;



public class NORVEVOChinaServicesListener : MonoBehaviour
{
	/// <summary>
	/// Signature for a saved-game conflict: the save key, the server's version string, the server's
	/// data and the operation name, in the order SavedGameConflict fills them.
	/// </summary>
	public delegate void OnSaveGameConflict(string inKey, string inVersion, string inResultData, string inOperation);

    /// <summary>
    /// Static, so it covers the whole process; nothing here clears it, so once it is set later
    /// calls to InitIfNecessary do nothing.
    /// </summary>
    static bool _HasInitted = false;


    /// <summary>
    /// Creates the single listener object on the first call only; repeated calls are no-ops.
    /// </summary>
    public static void InitIfNecessary()
    {
        if (!_HasInitted)
        {
            // Create a GameObject containing our listener
            GameObject lNewObject = new GameObject("NORVEVOChinaServicesListener");

            // Add the listener component to it
            lNewObject.AddComponent<NORVEVOChinaServicesListener>();

            // Ensure our listener sticks around
            DontDestroyOnLoad(lNewObject);

            _HasInitted = true;
        }
    }


    #region IAP
    /// <summary>
    /// Events are static, so handlers stay attached whichever listener instance raises them; every
    /// raising method checks for null first because invoking a delegate with no subscribers throws.
    /// </summary>
    public static event Action<List<NORVEVOChinaServicesIAPProduct>> RefreshProductDataSuceededEvent;
    public static event Action<string> RefreshProductDataFailedEvent;

    public static event Action<NORVEVOChinaServicesPurchase> PurchaseSucceededEvent;
    public static event Action<string> PurchaseFailedEvent;

    public static event Action<NORVEVOChinaServicesPurchase> ConsumeSucceededEvent;
    public static event Action<string> ConsumeFailedEvent;

    public static event Action<List<NORVEVOChinaServicesPurchase>> FetchUnconsumedPurchasesSucceededEvent;
    public static event Action<string> FetchUnconsumedPurchasesFailedEvent;

    public static event Action<string> UpdateAchievementSucceededEvent;
    public static event Action<string, string> UpdateAchievementFailedEvent;

    /// <summary>
    /// Expects a JSON array of product objects, so an array of two objects yields a two-item list.
    /// When nobody subscribes to the success event nothing is parsed, so a bad payload then raises
    /// no failure either.
    /// </summary>
    public void RefreshProductDataSuceeded(string inJSON)
    {
        if (RefreshProductDataSuceededEvent != null)
        {
            JSONArray lJSONProducts = JSON.Parse(inJSON, "NORVEVOChinaServicesListerner.RefreshProductDataSuceeded") as JSONArray;

            if (lJSONProducts != null)
            {
                List<NORVEVOChinaServicesIAPProduct> lSKUs = new List<NORVEVOChinaServicesIAPProduct>();

                foreach (JSONClass lObject in lJSONProducts)
                {
                    lSKUs.Add(new NORVEVOChinaServicesIAPProduct(lObject));
                }

                RefreshProductDataSuceededEvent(lSKUs);
            }
            else
            {
                // Goes through the failure method so that failure subscribers get a fixed message
                // rather than the raw payload.
                RefreshProductDataFailed("Unreadable result");
            }
        }
    }


    public void RefreshProductDataFailed(string inError)
    {
        if (RefreshProductDataFailedEvent != null)
            RefreshProductDataFailedEvent(inError);
    }

    /// <summary>
    /// Expects a single JSON object; anything else, an array included, turns into PurchaseFailed
    /// with "Unreadable result".
    /// </summary>
    public void PurchaseSucceeded(string inJSON)
    {
        if (PurchaseSucceededEvent != null)
        {
            JSONClass lJSONPurchase = JSON.Parse(inJSON, "NORVEVOChinaServicesListerner.PurchaseSucceeded") as JSONClass;

            if (lJSONPurchase != null)
            {
                NORVEVOChinaServicesPurchase lPurchase = new NORVEVOChinaServicesPurchase(lJSONPurchase);

                PurchaseSucceededEvent(lPurchase);
            }
            else
            {
                PurchaseFailed("Unreadable result");
            }
        }

    }




    public void PurchaseFailed(string inError)
    {
        if (PurchaseFailedEvent != null)
            PurchaseFailedEvent(inError);
    }

    /// <summary>
    /// Same shape as PurchaseSucceeded: one purchase object, and an unreadable payload is reported
    /// through ConsumeFailed.
    /// </summary>
    public void ConsumeSucceeded(string inJSON)
    {
        if (ConsumeSucceededEvent != null)
        {
            JSONClass lJSONPurchase = JSON.Parse(inJSON, "NORVEVOChinaServicesListerner.ConsumeSucceeded") as JSONClass;

            if (lJSONPurchase != null)
            {
                NORVEVOChinaServicesPurchase lPurchase = new NORVEVOChinaServicesPurchase(lJSONPurchase);

                ConsumeSucceededEvent(lPurchase);
            }
            else
            {
                ConsumeFailed("Unreadable result");
            }
        }
    }

    public void ConsumeFailed(string inError)
    {
        if (ConsumeFailedEvent != null)
            ConsumeFailedEvent(inError);
    }

    /// <summary>
    /// The payload is a JSON array of purchase objects, one entry per purchase that is still
    /// unconsumed.
    /// </summary>
    public void FetchUnconsumedPurchasesSucceeded(string inJSON)
    {
        if (FetchUnconsumedPurchasesSucceededEvent != null)
        {

            List<NORVEVOChinaServicesPurchase> lPurchases = new List<NORVEVOChinaServicesPurchase>();

            if (string.IsNullOrEmpty(inJSON)) // No purchases to fetch, so this is a success!
            {
                FetchUnconsumedPurchasesSucceededEvent(lPurchases);
                return;
            }

            // Only a non-empty payload that is not an array counts as a failure here.
            JSONArray lJSONPurchases = JSON.Parse(inJSON, "NORVEVOChinaServicesListerner.FetchUnconsumedPurchasesSucceeded") as JSONArray;

            if (lJSONPurchases != null)
            {
                foreach (JSONClass lObject in lJSONPurchases)
                {
                    lPurchases.Add(new NORVEVOChinaServicesPurchase(lObject));
                }

                FetchUnconsumedPurchasesSucceededEvent(lPurchases);

            }
            else
            {
                FetchUnconsumedPurchasesFailed("Unreadable result");
            }
        }
    }

    public void FetchUnconsumedPurchasesFailed(string inError)
    {
        if (FetchUnconsumedPurchasesFailedEvent != null)
            FetchUnconsumedPurchasesFailedEvent(inError);
    }

    /// <summary>
    /// The payload is the bare achievement id and is passed on without parsing.
    /// </summary>
    public void UpdateAchievementSucceeded(string inAchievementId)
    {
        if (UpdateAchievementSucceededEvent != null)
            UpdateAchievementSucceededEvent(inAchievementId);
    }

    /// <summary>
    /// Unlike the plain failure methods, this payload is a JSON object; its Error and AchievementId
    /// fields become the two event arguments, in that order.
    /// </summary>
    public void UpdateAchievementFailed(string inJSONString)
    {
        if (UpdateAchievementFailedEvent != null)
        {
            string lError;
            string lAchievementId;

            JSONClass lJSONFailure = JSON.Parse(inJSONString, "NORVEVOChinaServicesListener.UpdateAchievementFailed") as JSONClass;

            lJSONFailure.TryGetValue("Error", out lError);
            lJSONFailure.TryGetValue("AchievementId", out lAchievementId);

            UpdateAchievementFailedEvent(lError, lAchievementId);
        }
    }
    #endregion

    #region GameServices


    // Auth
    public static event Action<NORVEVOChinaServicesPlayer> SignInSucceededEvent;
    public static event Action<string> SignInFailedEvent;

    public static event Action SignOutSucceededEvent;
    public static event Action<string> SignOutFailedEvent;

    /// <summary>
    /// Expects a JSON player object. If it doesn't parse, no event is raised at all, neither
    /// success nor SignInFailed.
    /// </summary>
    public void SignInSucceeded(string inPlayerJSON)
    {
        if (SignInSucceededEvent != null)
        {
            JSONClass lPlayerJSON = JSON.Parse(inPlayerJSON, "NORVEVOChinaServicesListener.HandleSignInSucceeded") as JSONClass;

            if (lPlayerJSON != null)
            {
                SignInSucceededEvent(new NORVEVOChinaServicesPlayer(lPlayerJSON));

            }
        }
    }

    public void SignInFailed(string inError)
    {
        if (SignInFailedEvent != null)
            SignInFailedEvent(inError);
    }

    public void SignOutSucceeded()
    {
        if (SignOutSucceededEvent != null)
            SignOutSucceededEvent();
    }

    public void SignOutFailed(string inError)
    {
        if (SignOutFailedEvent != null)
            SignOutFailedEvent(inError);
    }

    // Scores
    public static event Action<string, List<NORVEVOChinaServicesScore>> RequestScoresSucceededEvent;
    /// <summary>
    /// Arguments are (leaderboard id, scores) on success and (error, leaderboard id) on failure.
    /// </summary>
    public static event Action<string, string> RequestScoresFailedEvent;

    /// <summary>
    /// The payload is an object carrying a LeaderboardId string and a Scores array. The id is
    /// required for success; the array is not.
    /// </summary>
    public void RequestScoresSucceeded(string inJSON)
    {
        if (RequestScoresSucceededEvent != null)
        {
            List<NORVEVOChinaServicesScore> lScores = new List<NORVEVOChinaServicesScore>();

            string lLeaderboardId;

            JSONClass lJSONMessage = JSONNode.Parse(inJSON, "NORVEVOChinaServicesListener.HandleRequestScoresSucceeded") as JSONClass;

            if (lJSONMessage != null && lJSONMessage.TryGetValue("LeaderboardId", out lLeaderboardId))
            {
                JSONArray lJSONPlayers;

                // If Scores is missing, the list stays empty and the result is still reported as
                // success for that leaderboard.
                lJSONMessage.TryGetValue("Scores", out lJSONPlayers);

                if (lJSONPlayers != null)
                {

                    foreach (JSONNode lData in lJSONPlayers)
                    {
                        JSONClass lPlayer = lData as JSONClass;

                        lScores.Add(new NORVEVOChinaServicesScore(lPlayer));
                    }
                }
                RequestScoresSucceededEvent(lLeaderboardId, lScores);
            }
            else if (RequestScoresFailedEvent != null) // Can't parse the return
            {
                // No leaderboard id is known when parsing fails, so an empty string fills that
                // argument.
                RequestScoresFailedEvent("Unreadable result", string.Empty);
            }
        }
    }

    /// <summary>
    /// The payload is an object with Error and LeaderboardId fields, passed to the event in that
    /// order.
    /// </summary>
    public void RequestScoresFailed(string inJSONString)
    {
        if (RequestScoresFailedEvent != null)
        {
            string lError;
            string lLeaderboardId;

            JSONClass lMessage = JSON.Parse(inJSONString, "NORVEVOChinaServicesListener.UpdateAchievementFailed") as JSONClass;

            lMessage.TryGetValue("Error", out lError);
            lMessage.TryGetValue("LeaderboardId", out lLeaderboardId);

            RequestScoresFailedEvent(lError, lLeaderboardId);
        }
    }

    #region Saved Games


    /// <summary>
    /// The load and save success events both carry (key, data).
    /// </summary>
    public static event Action<string, string> LoadSavedGameSucceededEvent;
    public static event Action<string> LoadSavedGameFailedEvent;
    public static event OnSaveGameConflict SavedGameConflictEvent;
    public static event Action<string> ResolveSavedGameFailedEvent;

    public static event Action<string, string> SaveSavedGameSucceededEvent;
    public static event Action<string> SaveSavedGameFailedEvent;


    /// <summary>
    /// Parses Key and Data before checking for subscribers, unlike the purchase handlers, and never
    /// reroutes to a failure event.
    /// </summary>
    public void LoadSavedGameSucceeded(string inJSONString)
    {


        JSONClass lResponse = JSONNode.Parse(inJSONString, "NORVEVOChinaServicesListener.LoadSavedGameSucceeded") as JSONClass;
        string lKey;
        lResponse.TryGetValue("Key", out lKey);
        string lData;
        lResponse.TryGetValue("Data", out lData);

        if (LoadSavedGameSucceededEvent != null)
        {
            LoadSavedGameSucceededEvent(lKey, lData);
        }

      
    }

    /// <summary>
    /// The payload's ServerData field becomes the delegate's inResultData argument; Key, Version
    /// and Operation pass through under their own names.
    /// </summary>
    public void SavedGameConflict(string inJSONString)
    {
        JSONClass lResponse = JSONNode.Parse(inJSONString, "NORVEVOChinaServicesListener.SavedGameConflict") as JSONClass;
        string lKey;
        lResponse.TryGetValue("Key", out lKey);
        string lVersion;
        lResponse.TryGetValue("Version", out lVersion);
        string lData;
        lResponse.TryGetValue("ServerData", out lData);

        string lOperation;
        lResponse.TryGetValue("Operation", out lOperation);

        if (SavedGameConflictEvent != null)
        {
            SavedGameConflictEvent(lKey, lVersion, lData, lOperation);

        }



    }

    /// <summary>
    /// The saved-game failure methods hand the raw error string straight to their events.
    /// </summary>
    public void LoadSavedGameFailed(string inError)
    {
        if (LoadSavedGameFailedEvent != null)
            LoadSavedGameFailedEvent(inError);
    }



    public void ResolveSavedGameFailed(string inError)
    {
        if (ResolveSavedGameFailedEvent != null)
        {
            ResolveSavedGameFailedEvent(inError);
        }
    }




    /// <summary>
    /// Same Key and Data shape as a load result, reported through SaveSavedGameSucceededEvent.
    /// </summary>
    public void SaveSavedGameSucceeded(string inJSONString)
    {
        JSONClass lResponse = JSONNode.Parse(inJSONString, "NORVEVOChinaServicesListener.SaveSavedGameSucceeded") as JSONClass;
        string lKey;
        lResponse.TryGetValue("Key", out lKey);
        string lData;
        lResponse.TryGetValue("Data", out lData);

        if (SaveSavedGameSucceededEvent != null)
        {
            SaveSavedGameSucceededEvent(lKey, lData);
        }

    }

    public void SaveSavedGameFailed(string inError)
    {
        if (SaveSavedGameFailedEvent != null)
        {
            SaveSavedGameFailedEvent(inError);
        }


    }


    #endregion
    #endregion


    #region Ads
    public static event Action<bool> VideoAdClosedEvent;

    /// <summary>
    /// The string goes through bool.TryParse, which ignores case: "True" or "true" gives true, and
    /// anything it can't parse, empty included, gives false, so no reward is granted.
    /// </summary>
    public void VideoAdClosed(string inShouldGiveRewardString)
    {

        if (VideoAdClosedEvent != null)
        {
            bool lShouldGiveReward;
            bool.TryParse(inShouldGiveRewardString, out lShouldGiveReward);

            VideoAdClosedEvent(lShouldGiveReward);
        }
    }
    #endregion

}
