/*
 * Gameplay video provider backed by the Kamcord SDK. It is available only when the SDK is enabled,
 * the local flag set by SetEnabled is on, and the player's video recording setting is on.
 * Recording calls map straight onto SDK calls. Sharing sets the title, level, score and share
 * descriptions, then opens the SDK's share view.
 */
using UnityEngine;

public class KamcordProvider : IGameplayVideoProvider
{
	private bool _Enabled = true;
	
	public KamcordProvider()
	{
		Kamcord.SetFacebookAppID("YOUR_FACEBOOK_APP_ID");
	}
	
	public void SetEnabled(bool inEnabled)
	{
		_Enabled = inEnabled;
	}
	
	public int GetFPS() { return (int)Kamcord.VideoFPS(); }
	
	public void SetFPS(int inFPS)
	{
		// Only 15, 20 or 30 are accepted; any other value is logged and ignored, so the current
		// rate stays.
		if (inFPS == 30 || inFPS == 20 || inFPS == 15)
		{
			Kamcord.SetVideoFPS((uint)inFPS);
		}
		else
		{
			Debug.Log("KAMCORD: Setting KamcordFPS to invalid value: " + inFPS + ". Must be 15/20/30");
		}
	}
		
	public bool IsDeviceSupported()
	{
		return false;
	}

	public bool IsAvailable()
	{
		// Logs the reason only for the first of the SDK and local checks that fails; a disabled
		// player setting is not logged.
		bool isAvailable = Kamcord.IsEnabled() && _Enabled && PersistentPlayerData.Instance.VideoRecordingEnabled;
		
		if (!Kamcord.IsEnabled())
		{
			UnityEngine.Debug.Log(Kamcord.GetDisabledReason());
		}
		else if (!_Enabled)
		{
			UnityEngine.Debug.Log("Manually Disabled By User");
		}
		return isAvailable;
	}

	public void StartRecording()
	{
		Debug.Log("Starting KAMCORD recording session");
		Kamcord.StartRecording();
	}

	public void PauseRecording()
	{
        Debug.Log("Paused KAMCORD recording session");
        Kamcord.Pause();
	}

	public void ResumeRecording()
	{
        Debug.Log("Resumed KAMCORD recording session");
		Kamcord.Resume();
	}

	public void EndRecording()
	{
		Debug.Log("End KAMCORD recording session");
		Kamcord.StopRecording();
	}
	
	public void ShareRecording(double inRecordingDuration)
	{
		string displayString = "MAX AXE - ";

		Player player = MaxAxeGame.Instance.Player;

		// Level and score are set only when a player exists; the level name is looked up by the
		// saved level index.
		if (player != null)
		{
			displayString += player.Score + " ";
			Kamcord.SetLevelAndScore(PlayerLevelManager.Instance.Levels[PersistentPlayerData.Instance.PlayerLevelIndex].Name, player.Score);
		}

		displayString += LM.Localize("Share Description");

		Kamcord.SetVideoTitle(LM.Localize("Share Description"));

		string appLinkString = LM.Localize("VideoShareAppLinkDescription") + "https://share.example/game";
		Kamcord.SetTwitterDescription(appLinkString);
		Kamcord.SetFacebookDescription(appLinkString);
		Kamcord.SetDefaultEmailBody(appLinkString);
		
		Kamcord.SetYouTubeSettings(appLinkString,"Max Axe, game, loot, barbarian, epic, quest, high score, axe, free game");
		
		Debug.Log("Opening KAMCORD Share view");
		Kamcord.ShowView();
	}
}
