/*
 * A singleton built on the first read of Instance, which loads every saga level from the cached
 * backend "Saga" data and tracks which level to play. StartSagaLevel records the level and calls
 * Start. Start clears the menu stack and loads a scene by name: the next tutorial level if
 * StartLevelManager names one, otherwise the current level's initial tile.
 */
using System.Collections.Generic;

using SimpleJSON;

using UnityEngine;

public class SagaManager
{
    static SagaManager _Instance = null;
    List<SagaLevel> _SagaLevels = new List<SagaLevel>();

    SagaManager()
    {
        var sagaJim = CachedBackendDataManager.Instance.GetJSONData("Saga");
        JSONArray levelsJim;
        // If "Levels" is missing, the list stays empty.
        if (sagaJim.TryGetValue("Levels", out levelsJim))
        {
            foreach (JSONNode levelJim in levelsJim)
            { 
                _SagaLevels.Add(new SagaLevel(levelJim.AsObject));
            }
        }
    }

    public List<SagaLevel> SagaLevels
    {
        get
        {
            return _SagaLevels;
        }
    }

    public SagaLevel CurrentSagaLevel
    {
        get;
        private set;
    }

    public static SagaManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new SagaManager();
            }
            return _Instance;
        }
    }

    public void SetNextSagaLevel(SagaLevel inSagaLevel)
    {
        CurrentSagaLevel = inSagaLevel;
    }

    public void Start()
    {
        var tutorialLevelName = StartLevelManager.Instance.GetNextTutorialLevelName();
        // A null or empty tutorial name falls back to CurrentSagaLevel, so a level must have been
        // set before this point.
        tutorialLevelName = string.IsNullOrEmpty(tutorialLevelName) ? CurrentSagaLevel.InitialTileName : tutorialLevelName;
        MenuManager.Instance.ClearTopAndStack();

        Application.LoadLevel(tutorialLevelName);
    }

    public void StartSagaLevel(SagaLevel inSagaLevel)
    {
        CurrentSagaLevel = inSagaLevel;
        Start();
    }
}
