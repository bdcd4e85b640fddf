/*
 * Keeps a per-device id and exchanges signed player data with a cloud save provider. Outgoing data
 * is written as the device id, an HMAC signature and the data, one per line, and incoming data is
 * split back into those three parts. Incoming data from another device, or any data when a cheat
 * forces it, is held in ReceivedCloudSaveData if its signature matches, and saves are skipped
 * until ResolveData is called. Data from this device, or with a bad signature, is answered at once
 * by resolving with local player data. The device id is read from a file in persistent storage, or
 * generated and written there when the file is absent.
 */
using UnityEngine;

using System;

using BitConverter = System.BitConverter;
using Convert = System.Convert;

using System.IO;

using System.Security.Cryptography;

internal class CloudSaveManager
{
	ICloudSaveProvider _Provider                = null;
	readonly string _FileName                   = "DI.txt";
	
	public CloudSaveManager()
	{
		// Starts with a provider that does nothing; SetCloudSaveProvider replaces it.
		_Provider                               = new DummyCloudSaveProvider();

		if (!ReadIdFile())
		{
			GenerateId();
			SaveIdFile();
		}
	}
    public class CloudDataAndConflictVersion
    {
        public string Data { get; private set; }
        public string ConflictVersion { get; private set; }

        public CloudDataAndConflictVersion(string inVersion, string inData)
        {
            ConflictVersion = inVersion;
            Data = inData;
        }
    }
	
	public CloudDataAndConflictVersion ReceivedCloudSaveData { get; private set; }
	public string LoadedData { get; private set; }
	public string DeviceId { get; private set; }
	
	/// <summary>
	/// HandleIncomingCloudSave splits this text at its first two newlines, so neither the id nor
	/// the signature may contain one.
	/// </summary>
	string SignAndTagData(string inData)
	{
		var signature = DataSigner.Instance.GetHMAC256ForData(inData);
		
		var final_string = DeviceId + "\n" + signature + "\n" + inData;
		return final_string;
	}
	
	public void SaveData(string inData)
	{
		Debug.Log("CloudSaveManager.SaveData");
		// While incoming data is held, saving is skipped so the cloud copy is not overwritten
		// before a choice is made.
		if (ReceivedCloudSaveData == null)
		{
			_Provider.SaveData(SignAndTagData(inData));
		}
		else
		{
			Debug.Log("Skipping cloud save, because we currently have unresolved incoming data");
		}
	}

    /// <summary>
    /// Clears the held data, then writes the chosen data. An empty version means there is no
    /// conflict, so it becomes a plain save.
    /// </summary>
    public void ResolveData(string inVersion, string inData)
    {
        Debug.Log("CloudSaveManager.ResolveData, version: '" + inVersion + "' data:\n'" + new PersistentPlayerData(inData).ToString() + "'");
		
		ReceivedCloudSaveData = null;
		
		var string_to_save = SignAndTagData(inData);
		
		if (string.IsNullOrEmpty(inVersion))
		{
			_Provider.SaveData(string_to_save);
		}
		else
		{
			_Provider.ResolveData(inVersion, string_to_save);
		}
    }
	
	public void StartLoadingData()
	{
		_Provider.InitForLoading(HandleIncomingCloudSave);
	}
	
	
	void HandleIncomingCloudSave(string inConflictVersion, string inCloudSaveData)
	{
		if (!string.IsNullOrEmpty(inCloudSaveData))
		{
			Debug.Log("CloudSaveManager.HandleIncomingCloudSave");
			
			int id_end_index = inCloudSaveData.IndexOf("\n");
			
			// Data with no newline, or later with no second newline, is dropped without any
			// action.
			if (id_end_index > -1)
			{
				var device_id = inCloudSaveData.Substring(0, id_end_index);
				
				Debug.Log("Checking cloud save data, device id is " + device_id + " and my id is " + DeviceId);
				if (CheatManager.Instance.ShouldForceShowCloudChoice || device_id != DeviceId)
				{
					var signature_start_index = id_end_index + 1;
					var signature_end_index = inCloudSaveData.IndexOf("\n", signature_start_index);
					
					if (signature_end_index > -1)
					{
						var signature = inCloudSaveData.Substring(signature_start_index, signature_end_index - signature_start_index);
						
						var data_start_index = signature_end_index + 1;
						
						var data = inCloudSaveData.Substring(data_start_index);
						
						// The signature covers only the data part, not the device id.
						var my_hmac = DataSigner.Instance.GetHMAC256ForData(data);
						
						if (signature == my_hmac)
						{
							Debug.Log("sig is good, device id doesn't match, we have actual cloud save data, so let's store it!");
							ReceivedCloudSaveData = new CloudDataAndConflictVersion(inConflictVersion, data);
						}
						else
						{
							Debug.LogError("sig is bad, resolve using local if it's a conflict");
							ResolveData(inConflictVersion, PersistentPlayerData.Instance.GetAsJSON().ToString());

						}
						
					}
				}
				else
				{
					Debug.Log("It's my device id, so I can resolve using my local data");
					ResolveData(inConflictVersion, PersistentPlayerData.Instance.GetAsJSON().ToString());
				}
			}
			
			
		}
		else
		{
			NORVEVOCrashlytics.Log("Weird, handling incoming cloud save with null cloud save data!");
		}
	}
	
	public void SetCloudSaveProvider(ICloudSaveProvider inProvider)
	{
		_Provider = inProvider;
		Debug.Log("CloudSaveManager.SetCloudSaveProvider to " + inProvider);
	}

	/// <summary>
	/// A fresh random GUID string, persisted by SaveIdFile.
	/// </summary>
	void GenerateId()
	{
		DeviceId = System.Guid.NewGuid().ToString();
	}

    bool ReadIdFile()
	{
		if (File.Exists(_FilePath))
		{
			DeviceId = Utils.ReadAllText(_FilePath);
			return true;
		}
		return false;
	}
	
	void SaveIdFile()
	{
		Utils.WriteAllText(_FilePath, DeviceId);
	}
	
	string _FilePath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, _FileName);
		}
	}
	
}
