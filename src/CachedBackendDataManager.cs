/*
 * Keeps a cache of named text resources and can refresh it from a server. At construction each
 * resource is loaded from a signed local .cache file, or from a bundled TextAsset if no valid file
 * exists; a change of _VersionString purges the local files first. The DownloadData coroutine
 * fetches a versioned index and downloads only the entries whose last-modified time differs from
 * the cached one. It checks each file's signature line and stages the results in a separate
 * dictionary. CommitUpdatedBackendFiles must run after a successful download to move staged files
 * into the live cache and write them to disk on the thread pool. GetTextData and GetJSONData read
 * only the live cache.
 */
#define ALLOW_LOGGING

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Ionic.Zlib;
using SimpleJSON;
using UnityEngine;

public class CachedBackendDataManager
{
	/// <summary>
	/// Created lazily by Instance; the constructor loads local files at once, so the first access
	/// reads from disk.
	/// </summary>
	private static CachedBackendDataManager _Instance = null;
	
	/// <summary>
	/// Live data keyed by resource name; GetTextData reads from here.
	/// </summary>
	private Dictionary<string, CachedBackendFile> _DataCache = new Dictionary<string, CachedBackendFile>();
	/// <summary>
	/// Staging area for the current download; entries reach _DataCache only through
	/// CommitUpdatedBackendFiles.
	/// </summary>
	private Dictionary<string, CachedBackendFile> _DownloadingDataCache = new Dictionary<string, CachedBackendFile>();
	
	/// <summary>
	/// Time budget: the index download gets this many seconds from its start. Each later file adds
	/// _ExpectedPerFileDownloadDuration to ExpectedEndTime, so the deadline grows. Example: index
	/// starts at t=100, so the deadline is 110. The first file starting at t=103 moves it to 120,
	/// and a second starting at t=108 moves it to 130.
	/// </summary>
	private float _ExpectedIndexDownloadDuration = 10.0f;
	private float _ExpectedPerFileDownloadDuration = 10.0f;

#region Files Caching and Getting
	private string _DefaultURLBase;
	
	/// <summary>
	/// UTC seconds of the last committed update, read from the last-update info file; 0 when
	/// unknown or reset.
	/// </summary>
	private int _LastUpdateTime;
	
	/// <summary>
	/// Resources loaded at startup and purged together. Each needs a bundled TextAsset of the same
	/// name unless a valid local cache file exists.
	/// </summary>
	private string[] _ResourcesToCache = new string[] 
	{ 
		"Hints", 
		"Items", 
		"Missions", 
		"PlayerLevels", 
		"ProceduralTileUniverse", 
		"TutorialPopups", 
		"TuningVariables", 
		"DefaultLeaderboard", 
  		"Saga",
  		"Shop",
		"MammothLevels",
		"LoginBonusTable",
		"Achievements",
		"PlayerSkins",
		"DefaultAvatars",
		"Food"
	};

    private readonly string _CachedFileExtension = ".cache";
	private readonly string _IndexFilePath = "BackendDataIndex.tsv.gz";
	private readonly string _JenkinsURLBase = "http://jenkins.example/MaxAxe/";
	private readonly string _ProductionURLBase = "https://cdn.example/";

	private readonly string _LastUpdateInfoFileName = "LUI.txt";
#endregion
	
	/// <summary>
	/// Appears in the download URL prefix and in the last-update file. If the stored value differs
	/// at startup, all local cache files are purged.
	/// </summary>
	private readonly string _VersionString = "5";
	private string _LastUpdateVersion = string.Empty;
	
	
	// Singleton class
	private CachedBackendDataManager()
	{
		// Production is the default; the BackendDataLocation setter can switch the base before
		// DownloadData builds its URLs.
		_DefaultURLBase = _ProductionURLBase;
		LoadLocalCachedFiles();
	}
	
	public static CachedBackendDataManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new CachedBackendDataManager();
			}
			
			return _Instance;
		}
	}
	
	public AppropriateVersionInfo AppropriateVersionInfo { get; private set; }
	
	public BackendUpdateStatus BackendUpdateStatus { get; private set; }
	public float ExpectedEndTime { get; private set; }
	public int DownloadingFileNum { get; private set; }
	public int MaxFileNum { get; private set; }
	
	public string VersionString
	{
		get { return _VersionString; }
	}
	
	public BackendDataLocation BackendDataLocation
	{
		set
		{
			// Values other than the two listed leave the current base unchanged.
			switch (value)
			{
				case BackendDataLocation.Jenkins:
					_DefaultURLBase = _JenkinsURLBase;
					break;
				case BackendDataLocation.Production:
					_DefaultURLBase = _ProductionURLBase;
					break;
			}
		}
	}

	public bool IsItTimeToCheckForData
	{
		get
		{
			int utcSeconds = Utils.GetUTCSecondsSince1970();
			// True once an hour (3600 seconds) has passed since the last update. With
			// _LastUpdateTime at 0 it is true at once.
			int checkTime = _LastUpdateTime + 3600;
			return utcSeconds >= checkTime;
		}
	}

	public IEnumerator DownloadData()
	{
		// Staging is cleared on every call, even when the download below is skipped.
		_DownloadingDataCache.Clear();
		
		// Skipped when offline or when a download is already in progress; the status is then left
		// as it was.
		if (Application.internetReachability != NetworkReachability.NotReachable && BackendUpdateStatus != BackendUpdateStatus.Loading)
		{
			float indexStartTime = Time.timeSinceLevelLoad;
			ExpectedEndTime = indexStartTime + _ExpectedIndexDownloadDuration;
			
			BackendUpdateStatus = BackendUpdateStatus.Loading;
			// The index counts as one file toward MaxFileNum. The files to recache are added
			// later, and DownloadingFileNum counts files started, for progress display.
			MaxFileNum = 1;
			DownloadingFileNum = 0;
			
			string indexFileURL = _DefaultURLBase + FileNameVersionPrefix + _IndexFilePath;
			WWW www = new WWW(indexFileURL);
			yield return www;
			
			float indexDownloadTime = Time.timeSinceLevelLoad - indexStartTime;
			Debug.Log("Index download took: " + indexDownloadTime);
			
			// The deadline is only checked after the request completes; a slow download is not cut
			// off while it runs.
			if (Time.timeSinceLevelLoad > ExpectedEndTime)
			{
				// Timeout exceeded
				Debug.Log("Took too long to download index file, so aborting!");
				BackendUpdateStatus = BackendUpdateStatus.Aborted;
			}
			else if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Error downloading index file, so aborting: " + www.error);
				BackendUpdateStatus = BackendUpdateStatus.Aborted;
			}
			else
			{
				// index file should be zipped, but also maybe not if we 
				// are pointing at a local web server (IIS zips http by default, for example)
				string indexFileText;
				// Whether to gunzip is decided by ".gz" appearing in the URL, not by the response
				// content.
				if (indexFileURL.IndexOf(".gz") != -1)
				{
					indexFileText = UnGzip(www.bytes);
				}
				else
				{
					indexFileText = www.text;
				}
					
				BackendIndexFile backendIndexFile;
				if (!BackendIndexFile.TryParse(indexFileText, out backendIndexFile))
				{
					Debug.Log("Error parsing backend index file, so aborting");
					BackendUpdateStatus = BackendUpdateStatus.Aborted;
				}
				else
				{
					// Version info is kept from the index even if a later file fails and the
					// update aborts.
					AppropriateVersionInfo = backendIndexFile.AppropriateVersionInfo;
					
					List<BackendIndexFile.Element> elementsToRecache = GetElementsToRecache(backendIndexFile.Elements);
					MaxFileNum += elementsToRecache.Count;
					
					int elementIndex = 0;
					
					// Also stops when AbortLoad sets Aborted from outside; that is seen here after
					// the current yield returns.
					while (elementIndex < elementsToRecache.Count && BackendUpdateStatus != BackendUpdateStatus.Aborted)
					{					
						BackendIndexFile.Element elementToCache = elementsToRecache[elementIndex];
						
						string url = elementToCache.URL;
						
						// Entry URLs not starting with "http" are treated as relative and joined
						// to the current base.
						if (url.IndexOf("http") != 0)
						{
							url = _DefaultURLBase + url;
						}
						
						float fileStartTime = Time.timeSinceLevelLoad;
						if (fileStartTime > ExpectedEndTime)
						{
							// Timeout exceeded
							Debug.Log("Timeout before downloading '" + url + "'");
							BackendUpdateStatus = BackendUpdateStatus.Aborted;
							break;
						}
						else
						{
							ExpectedEndTime += _ExpectedPerFileDownloadDuration;
						}

						DownloadingFileNum++;
						
						www = new WWW(url);
						yield return www;
						
						Debug.Log("File " + url + " took " + (Time.timeSinceLevelLoad - fileStartTime));
						
						if (!string.IsNullOrEmpty(www.error))
						{
							Debug.Log("Error downloading '" + url + "': " + www.error);
							BackendUpdateStatus = BackendUpdateStatus.Aborted;
							break;
						}
						else
						{
							string fileText;
							
							if (url.IndexOf(".gz") != -1)
							{
								fileText = UnGzip(www.bytes);
							}
							else
							{
								fileText = www.text;
							}
							
							// A downloaded file's first line is its signature and the rest is the
							// data; both parts are trimmed before the check.
							int firstEndLineIndex = fileText.IndexOf('\n');
							if (firstEndLineIndex < 0)
							{
								Debug.LogError("No signature line in '" + url + "' so aborting...");
								BackendUpdateStatus = BackendUpdateStatus.Aborted;
								break;
							}
							string signature = fileText.Substring(0, firstEndLineIndex).Trim();
							string data = fileText.Substring(firstEndLineIndex+1).Trim();
							
							// A failed check sets Aborted without a break; the loop condition then
							// ends the loop.
							if (DataSigner.Instance.IsSignatureValid(data, signature, DataSigner.KeyPurpose.Server))
							{
								CachedBackendFile cachedBackendFile = new CachedBackendFile(signature, elementToCache.LastModifiedTime, data);
								_DownloadingDataCache[elementToCache.ResourceName] = cachedBackendFile;
							}
							else
							{
								Analytics.Instance.SendEvent("Signature Validation Fail", new object[]{"Resource", url});
								Debug.LogError("Signature verify failed for '" + url + "' so aborting...");
								BackendUpdateStatus = BackendUpdateStatus.Aborted;
							}
						}
						
						++elementIndex;
					}
				}
			}
			
			// Only a run that never aborted becomes Loaded. This includes the case where no files
			// needed recaching.
			if (BackendUpdateStatus == BackendUpdateStatus.Loading)
			{
				BackendUpdateStatus = BackendUpdateStatus.Loaded;
			}
		}
		
		yield break;
	}
	
	/// <summary>
	/// Callers can use this to stop a running DownloadData between files.
	/// </summary>
	public void AbortLoad()
	{
		BackendUpdateStatus = BackendUpdateStatus.Aborted;
	}
	
	private string UnGzip(byte[] inBytes)
	{
		byte[] decompressedBytes = Utils.Decompress(inBytes);
		// Decompressed bytes are read as UTF-8.
		string decompressedString = System.Text.Encoding.UTF8.GetString(decompressedBytes, 0, decompressedBytes.Length);
		return decompressedString;
	}

	/// <summary>
	/// Carries a path and its text to a thread-pool worker, because QueueUserWorkItem passes a
	/// single object state.
	/// </summary>
	private class DataToSave
	{
		private string _FilePath;
		private string _Data;
		
		public DataToSave(string inFilePath, string inData)
		{
			_FilePath = inFilePath;
			_Data = inData;
		}
		
		public void Save()
		{
			Utils.WriteAllText(_FilePath, _Data);
		}
	}
	
	private void SaveDataToFile(object inDataToSave)
	{
		// Writes queued on the thread pool run one at a time under this lock.
		lock(this)
		{
			DataToSave dataToSave = (DataToSave)inDataToSave;
			dataToSave.Save();
		}
	}

	/// <summary>
	/// Does work only after a download ended as Loaded. The in-memory cache updates at once, while
	/// disk writes finish later on worker threads. Staging is cleared in every case, so a second
	/// call does nothing.
	/// </summary>
	public void CommitUpdatedBackendFiles()
	{
		if (BackendUpdateStatus == BackendUpdateStatus.Loaded)
		{
			// Commit all files
			foreach (KeyValuePair<string, CachedBackendFile> kvp in _DownloadingDataCache)
			{
				CachedBackendFile cachedBackendFile = kvp.Value;
				string resourceName = kvp.Key;
				
				cachedBackendFile = _DownloadingDataCache[resourceName];
				_DataCache[resourceName] = cachedBackendFile;
				
				// Each resource is saved as "<name>.cache" in the persistent data path, the same
				// path LoadLocalCachedResource reads.
				string localPath = Path.Combine(Utils.PersistentDataPath, resourceName + _CachedFileExtension);
				Debug.Log("dispatching thread to save " + localPath);
				ThreadPool.QueueUserWorkItem(SaveDataToFile, new DataToSave(localPath, cachedBackendFile.GetAsLocalFileString()));
			}
			
			// Stamps the current time as the last update, so IsItTimeToCheckForData stays false
			// for the next hour.
			SaveLastUpdateInfo();
			
			// Send some stuff to analytics
			Analytics.Instance.SendEvent("SavedBackendFiles");
		} 
		
		_DownloadingDataCache.Clear();
	}
	
	private List<BackendIndexFile.Element> GetElementsToRecache(ICollection<BackendIndexFile.Element> inElements)
	{
		List<BackendIndexFile.Element> elementsToRecache = new List<BackendIndexFile.Element>();
		
		foreach (BackendIndexFile.Element element in inElements)
		{
			if (ShouldRecache(element))
			{
				elementsToRecache.Add(element);
			}
		}
		
		return elementsToRecache;
	}
	
	/// <summary>
	/// Any difference in last-modified time triggers a download, not only a newer one. Resources
	/// loaded from bundled TextAssets have time 0, so they are recached unless the index also lists
	/// 0.
	/// </summary>
	private bool ShouldRecache(BackendIndexFile.Element inBackendElement)
	{
		CachedBackendFile cachedBackendFile;
		if (_DataCache.TryGetValue(inBackendElement.ResourceName, out cachedBackendFile) && 
			inBackendElement.LastModifiedTime == cachedBackendFile.LastModifiedTime)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// If the stored version differs from _VersionString, all cache files and the last-update file
	/// are deleted before loading. Each resource is then loaded from the bundled asset.
	/// </summary>
	private void LoadLocalCachedFiles()
	{
		LoadLastUpdateInfo();
		
		// If we've updated the app version
		if (_LastUpdateVersion != _VersionString)
		{
			// Purge local data
			foreach (string resourceName in _ResourcesToCache)
			{
				PurgeLocalCachedResource(resourceName);
			}
			
			DeleteLastUpdateInfo();
		}

		foreach (string resourceName in _ResourcesToCache)
		{
			LoadLocalCachedResource(resourceName);
		}

	}
	
	/// <summary>
	/// The file holds "time:version" and optionally ":required:requested". For example, "3600:5"
	/// gives time 3600 and version "5" and leaves AppropriateVersionInfo unchanged. A time field
	/// that does not parse gives 0.
	/// </summary>
	private void LoadLastUpdateInfo()
	{
		string updateInfoFile = Path.Combine(Utils.PersistentDataPath, _LastUpdateInfoFileName);
		if (File.Exists(updateInfoFile))
		{
			string lastUpdateFile = Utils.ReadAllText(updateInfoFile);
			string[] lastUpdateSplit = lastUpdateFile.Split(new char[]{':'});
			
			_LastUpdateVersion = (lastUpdateSplit.Length > 1 ? lastUpdateSplit[1] : string.Empty);
			if (lastUpdateSplit.Length >= 4)
			{
				AppropriateVersionInfo = new AppropriateVersionInfo(lastUpdateSplit[2], lastUpdateSplit[3]);
			}
			
			if (!Int32.TryParse(lastUpdateSplit[0], out _LastUpdateTime))
			{
				_LastUpdateTime = 0;
			}
		}
	}
	
	private void DeleteLastUpdateInfo()
	{
		_LastUpdateTime = 0;
		// A null version never equals _VersionString, so a later LoadLocalCachedFiles purges again
		// until a new update is saved.
		_LastUpdateVersion = null;
		AppropriateVersionInfo = null;
		
		string path = Path.Combine(Utils.PersistentDataPath, _LastUpdateInfoFileName);
		if (File.Exists(path))
		{
			File.Delete(path);
			Debug.Log("Deleted file: " + path);
		}
	}
	
	private void SaveLastUpdateInfo()
	{
		_LastUpdateTime = Utils.GetUTCSecondsSince1970();
		
		string path = Path.Combine(Utils.PersistentDataPath, _LastUpdateInfoFileName);
		// Writes the same colon-separated layout that LoadLastUpdateInfo splits.
		string lastUpdate = _LastUpdateTime.ToString() + ":" + _VersionString;
		if (AppropriateVersionInfo != null)
		{
			lastUpdate += ":" + AppropriateVersionInfo.Required + ":" + AppropriateVersionInfo.Requested;
		}

		ThreadPool.QueueUserWorkItem(SaveDataToFile, new DataToSave(path, lastUpdate));
	}
	
	/// <summary>
	/// Returns null for names not in the cache. During a download it logs an error but still
	/// returns the current live data, since staged files are not yet committed.
	/// </summary>
	public string GetTextData(string inDataName)
	{
		if(BackendUpdateStatus == BackendUpdateStatus.Loading)
		{
			Debug.LogError("Why are you accessing data while it's loading?");
		}
		
		CachedBackendFile cachedEntry;
		if (_DataCache.TryGetValue(inDataName, out cachedEntry))
		{
			return cachedEntry.Data;
		}
		
		return null;
	}

	public JSONClass GetJSONData(string inDataName)
	{
		// If the text does not parse as a JSON object, everything is purged and reloaded from
		// bundled assets, then parsed once more. The result can still be null.
		JSONClass jsonClass = (JSON.Parse(GetTextData(inDataName),inDataName) as JSONClass);
		if(jsonClass == null)
		{
			Debug.LogError("JSON Parse Error for resource " + inDataName);
			Analytics.Instance.SendEvent("JSON Parse Error", new object[]{"Resource Name", inDataName});
			Purge ();
            jsonClass = (JSON.Parse(GetTextData(inDataName),inDataName) as JSONClass);
        }	
		return jsonClass;
	}
	
	/// <summary>
	/// Purge all locally cached required and optional backend resources/files
	/// </summary>
	public void Purge()
	{
		foreach (string resourceName in _ResourcesToCache)
		{
			PurgeLocalCachedResource(resourceName);
		}
		
		DeleteLastUpdateInfo();
		
		// Reloads right away, so the live cache again holds the bundled data for every listed
		// resource.
		LoadLocalCachedFiles();
	}
	
	private void PurgeLocalCachedResource(string inResourceName)
	{
		string path = Path.Combine(Utils.PersistentDataPath, inResourceName + _CachedFileExtension);
		if (File.Exists(path))
		{
			File.Delete(path);
			Debug.Log("Deleted file: " + path);
		}
	}

	/// <summary>
	/// A local cache file is used only if it parses and its signature verifies. Otherwise the
	/// bundled TextAsset is used with no signature and time 0. An entry like that makes
	/// GetAsLocalFileString return null.
	/// </summary>
	private void LoadLocalCachedResource(string inResourceName)
	{	
		CachedBackendFile cachedBackendFile = null;
		
		string localPath = Path.Combine(Utils.PersistentDataPath, inResourceName + _CachedFileExtension);
		if (File.Exists(localPath))
		{
			string cachedBackendFileData = Utils.ReadAllText(localPath);
			CachedBackendFile.TryParse(cachedBackendFileData, out cachedBackendFile, inResourceName);
		}
		
		if (cachedBackendFile == null)
		{
			TextAsset resourceFile = Resources.Load(inResourceName, typeof(TextAsset)) as TextAsset;
			cachedBackendFile = new CachedBackendFile(null, 0, resourceFile.text);
		}
		
		_DataCache[inResourceName] = cachedBackendFile;
	}
	
	
	private string FileNameVersionPrefix
	{
		// With version "5" this gives "V5_", which is put in front of the index file name in the
		// download URL.
		get { return "V" + _VersionString + "_"; }
	}
}
