/*
 * Emulates cloud saves with a text file in persistent storage. Saving and resolving both overwrite
 * the file. Loading passes its contents with a null conflict version to the callback, and calls
 * nothing when the file is absent.
 */
using UnityEngine;
using System;
using System.IO;

internal class EditorCloudSaveProvider : ICloudSaveProvider
{
    private Action<string, string> _OnCloudDataLoaded   = null;
	string _FileName = "CloudSaveTest.txt";
    
    public EditorCloudSaveProvider() {}
	
	public void SaveData(string inData)
	{
		Utils.WriteAllText(_FilePath, inData);
	}

    public void ResolveData(string inVersion, string inData)
    {
        Utils.WriteAllText(_FilePath, inData);
    }

    public void InitForLoading(Action<string, string> inOnLoaded)
    {
        _OnCloudDataLoaded = inOnLoaded;

        if (File.Exists(_FilePath))
        {
            var data_as_string = Utils.ReadAllText(_FilePath);
            // A null version makes CloudSaveManager.ResolveData take the plain-save path.
            _OnCloudDataLoaded.Invoke(null, data_as_string);
        }
    }

	string _FilePath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, _FileName);
		}
	}
}
