// Stand-in for the Facebook SDK for Unity (FB, FBResult): the SDK is there, nobody is signed in unless a test signs a player in.
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

/// <summary>Answer to an SDK call. An empty Error means success.</summary>
public class FBResult
{
	public FBResult(string inText, string inError = null)
	{
		Text = inText;
		Error = inError;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
	public Texture2D Texture { get; private set; }
}

/// <summary>The SDK's static entry points. Every request is answered through its callback.</summary>
public static class FB
{
	const string NotSignedIn = "not signed in";

	static string _AccountUserId;       // the player a test signed in; null = nobody
	static string _AccountAccessToken;
	static bool _IsLoggedIn;
	static readonly Queue<FBResult> _QueuedResults = new Queue<FBResult>();

	public static bool IsLoggedIn { get { return _IsLoggedIn; } }
	public static string UserId { get { return _IsLoggedIn ? _AccountUserId : string.Empty; } }
	public static string AccessToken { get { return _IsLoggedIn ? _AccountAccessToken : string.Empty; } }

	/// <summary>The init callback comes on the next frame, as the SDK loads asynchronously.</summary>
	public static void Init(Action inOnInitComplete, Action<bool> inOnHideUnity)
	{
		SdkStandIn.Later(inOnInitComplete);
	}

	public static void ActivateApp() { }

	/// <summary>Succeeds only for a player a test signed in; otherwise the player cancels.</summary>
	public static void Login(string inScope, Action<FBResult> inCallback)
	{
		FBResult result;
		if (_AccountUserId != null)
		{
			_IsLoggedIn = true;
			result = new FBResult("{\"is_logged_in\":true,\"user_id\":\"" + _AccountUserId + "\",\"access_token\":\"" + _AccountAccessToken + "\"}");
		}
		else
		{
			result = new FBResult(string.Empty, "User cancelled login: " + NotSignedIn);
		}
		Answer(inCallback, result);
	}

	public static void Logout() { _IsLoggedIn = false; }

	public static void API(string inQuery, HttpMethod inMethod, Action<FBResult> inCallback)
	{
		API(inQuery, inMethod, inCallback, null);
	}

	public static void API(string inQuery, HttpMethod inMethod, Action<FBResult> inCallback, Dictionary<string, string> inFormData)
	{
		Answer(inCallback, NextResult());
	}

	public static void AppRequest(string inMessage, string[] inTo, List<object> inFilters, string[] inExcludeIds, int? inMaxRecipients,
		string inData, string inTitle, Action<FBResult> inCallback)
	{
		Answer(inCallback, NextResult());
	}

	/// <summary>No app link ever opened the game: an empty answer when signed in.</summary>
	public static void GetDeepLink(Action<FBResult> inCallback)
	{
		Answer(inCallback, _IsLoggedIn ? new FBResult(string.Empty) : new FBResult(string.Empty, NotSignedIn));
	}

	/// <summary>Test hook: only a test calls this. Signs the player in now (IsLoggedIn, UserId, AccessToken);
	/// Logout ends the session and a later Login opens it again for the same player.</summary>
	public static void TestSignIn(string inUserId, string inAccessToken)
	{
		_AccountUserId = inUserId;
		_AccountAccessToken = inAccessToken;
		_IsLoggedIn = true;
	}

	/// <summary>Test hook: only a test calls this. Queues the answer to the next API or AppRequest call
	/// made while signed in (in order); with inError set the answer is that error.</summary>
	public static void TestQueueResult(string inText, string inError = null)
	{
		_QueuedResults.Enqueue(new FBResult(inText, inError));
	}

	internal static void ResetStandIn()
	{
		_AccountUserId = null;
		_AccountAccessToken = null;
		_IsLoggedIn = false;
		_QueuedResults.Clear();
	}

	// Signed in: the queued answer, else an empty JSON object. Signed out: an error.
	static FBResult NextResult()
	{
		if (!_IsLoggedIn)
			return new FBResult(string.Empty, NotSignedIn);
		return _QueuedResults.Count > 0 ? _QueuedResults.Dequeue() : new FBResult("{}");
	}

	static void Answer(Action<FBResult> inCallback, FBResult inResult)
	{
		if (inCallback != null)
			inCallback(inResult);
	}
}
