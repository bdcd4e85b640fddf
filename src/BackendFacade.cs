/*
 * Sends player account data to a backend as JSON over HTTP POST, through one lazily created shared
 * instance. The constructor fixes the base URL, and each request appends an endpoint name to it. A
 * non-empty test URL from CheatManager replaces the default. CreateAccount gathers the account,
 * bank, level, language and tutorial fields into one JSON object. Both requests report back
 * through HandleAccountUpdated, which only logs the outcome.
 */
using UnityEngine;
using SimpleJSON;


public class BackendFacade
{
	private static BackendFacade _Instance;
	private Rester _Rester;
	private string _ServerURL = "http://127.0.0.1:3000/";
	
	
	// Get the shared instance.
	public static BackendFacade Instance 
	{ 
		get { 
			// Built on first access, so CheatManager.Instance must already be usable at that point
			// because the constructor reads it.
			if( _Instance == null )
			{
				
				_Instance = new BackendFacade();
			}
			return _Instance; 
		} 
	}
	
	// We can't call this directly, because it's a singleton
	protected BackendFacade()
	{
		_Rester = Rester.StaticCreate();
		if( string.IsNullOrEmpty(CheatManager.Instance.TestServerURL) == false )
		{
			// contains http://
			if( CheatManager.Instance.TestServerURL.Contains("http") )
			{
				_ServerURL = CheatManager.Instance.TestServerURL;
			}
			else
			{
				_ServerURL = "http://" + CheatManager.Instance.TestServerURL;
			}
			
			// contains last / 
			if( _ServerURL.EndsWith("/") == false )
			{
				_ServerURL += "/";
			}
		}
	}

	public void CreateAccount( )
	{
		JSONClass jsonParams = new JSONClass();
		// A non-empty cheat Facebook id always wins over the saved account id.
		jsonParams[ "FBID" ] = string.IsNullOrEmpty(CheatManager.Instance.TestFacebookID) == false ? CheatManager.Instance.TestFacebookID : PersistentPlayerData.Instance.AccountData.FacebookId;
		jsonParams[ "PlayerBank" ] = PersistentPlayerData.Instance.PlayerBank.GetAsJSON();
		jsonParams[ "Level" ] = new JSONData(PersistentPlayerData.Instance.PlayerLevelIndex);
		jsonParams[ "Language" ] = LocalizationManager.Instance.CurrentLanguage.ToString();

		JSONClass itemHash = new JSONClass();
		// Items is always sent as an empty JSON object.
		jsonParams[ "Items" ] = itemHash;
		jsonParams[ "TutorialStage" ] = new JSONData((int)PersistentPlayerData.Instance.TutorialStage);
		
		_Rester.Post( _ServerURL + "createAccount", jsonParams, HandleAccountUpdated );
	}

	public void UpdateAccount( )
	{
		JSONClass jsonParams = new JSONClass();
		
		// Posts an empty JSON object; nothing from the player is included.
		_Rester.Post( _ServerURL + "testJSON", jsonParams, HandleAccountUpdated );
	}
	

	/// <summary>
	/// Rester callback: a non-empty error is logged in place of the result, and no state changes
	/// either way.
	/// </summary>
	private void HandleAccountUpdated( string inError, string inResult )
	{
		Debug.Log(string.IsNullOrEmpty(inError) ? inResult : inError);
	}
}
