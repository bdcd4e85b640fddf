/*
 * Returns the player ID held by the manager for the given social platform: RaldaZoManager for
 * Facebook and NSEGPGSManager for Google Play Game Services.
 */
using UnityEngine;

public class SocialUtils
{
    public static string GetPlayerIDFromPlatform(SocialPlatform inPlatform)
    {
        string socialMediumPlayerID = string.Empty;
        // Any other platform value leaves the result as the empty string.
        switch (inPlatform)
        {
            case (SocialPlatform.Facebook):
                {
                    socialMediumPlayerID = RaldaZoManager.Instance.PlayerID;
                    break;
                }
            case (SocialPlatform.GooglePlayGameServices):
                {
                    socialMediumPlayerID = NSEGPGSManager.Instance.PlayerID;
                    break;
                }
        }

        return socialMediumPlayerID;
    }
}
