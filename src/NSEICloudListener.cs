/*
 * Hands each changed-store JSON string it receives to OnLoaded, if one is set.
 */
using UnityEngine;

public class NSEICloudListener : MonoBehaviour {
    public System.Action<string> OnLoaded;

    public void StoreDidChange(string inChangedJSON)
    {
        if (OnLoaded != null)
            OnLoaded(inChangedJSON);
    }
}
