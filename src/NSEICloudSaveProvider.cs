using SimpleJSON;
using UnityEngine;

public class NSEICloudSaveProvider : ICloudSaveProvider
{
    private System.Action<string, string> _OnDataLoaded;
    private string _SaveGameKey = "SaveGame";

    public NSEICloudSaveProvider()
    {
    }

    public void SaveData(string inData)
    {
        NSEICloudBinding.SetValue(_SaveGameKey, inData);
    }
    public void ResolveData(string inVersion, string inData)
    {
        NSEICloudBinding.SetValue(_SaveGameKey, inData);
    }

    #region ILoadDataTaskProvider implementation
    public void InitForLoading(System.Action<string, string> inOnLoaded)
    {
        Debug.Log("Initting NSEICloudSaveProvider for loading...");

#if !UNITY_EDITOR
        NSEICloudBinding.Init();
        NSEICloudBinding.OnDataLoaded += HandleIncomingCloudData;
        _OnDataLoaded = inOnLoaded;
        NSEICloudBinding.FetchValue(_SaveGameKey);
#endif
    }

    #endregion

    private void HandleIncomingCloudData(string inCloudData)
    {
        Debug.Log("Loaded cloud data: " + inCloudData);

        JSONClass lJSON = JSON.Parse(inCloudData, "iCloudData") as JSONClass;

        string lSaveData;

        if (lJSON.TryGetValue(_SaveGameKey, out lSaveData))
        {
            _OnDataLoaded(null, lSaveData);
        }
        else
        {
            Debug.Log("No save game data found...");
        }
    }
}
