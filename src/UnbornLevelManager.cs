/*
 * A lazy singleton that, on first use, loads named level data from the cached backend JSON under
 * the key "MammothLevels". On request it turns a stored entry into a fresh LevelBase object.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

internal class UnbornLevelManager
{
    #region Construction & Instancing
    protected UnbornLevelManager()
    {
        AddUnbornLevels(CachedBackendDataManager.Instance.GetJSONData("MammothLevels"));
    }

    static UnbornLevelManager _Instance = null;
    public static UnbornLevelManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new UnbornLevelManager();
            }

            return _Instance;
        }
    }
    #endregion

    #region Unborn Level Management
    /// <summary>
    /// Adds unborn levels, even if they already exist.
    /// </summary>
    /// <param name="inJSON"></param>
    public void AddUnbornLevels(JSONClass inJSON)
    {
        // Keys are level names; a name already present is replaced by the new data, never
        // duplicated.
        foreach (KeyValuePair<string, JSONNode> kvp in inJSON)
        {
            _UnbornLevels[kvp.Key] = new UnbornLevelData(kvp.Value as JSONClass);
        }
    }

    /// <summary>
    /// Tries to load an unborn level and bootstraps it.
    /// </summary>
    /// <param name="inName"></param>
    /// <returns></returns>
    public LevelBase TryToLoadLevel(string inName)
    {
        UnbornLevelData unbornLevelData;
        // Unknown names return null and create nothing. Each successful call builds a new
        // GameObject, so loading the same name twice gives two levels.
        if (!_UnbornLevels.TryGetValue(inName, out unbornLevelData))
        {
            return null;
        }

        GameObject levelObject = new GameObject(inName);
        LevelBase level = levelObject.AddComponent<LevelBase>();
        level.Reset(unbornLevelData);
        return level;
    }
    #endregion

    private Dictionary<string, UnbornLevelData> _UnbornLevels = new Dictionary<string, UnbornLevelData>();
}
