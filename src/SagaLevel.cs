/*
 * Holds one saga level's settings loaded from JSON. JSONUtils fills the simple properties;
 * optional "StarRequirementCollections" and "TileSet" entries are then built into objects, and a
 * WalkSpeedCurve is always created. CalculateRecentlyEarnedStarCount tests the star collections
 * against the game's current player.
 */
using SimpleJSON;

using UnityEngine;

public class SagaLevel
{
    /// <summary>
    /// The default of 1 stays in effect unless something overwrites it through
    /// DifficultyIncreasePerTile.
    /// </summary>
    float _DifficultyIncreasePerTile = 1f;

    private string _id { get; set; }

    public SagaLevel(JSONClass inJSON)
    {
        JSONUtils.LoadFieldsAndPropertiesFromJSON<SagaLevel>(this, inJSON);

        JSONArray starRequirementCollections;
        if (inJSON.TryGetValue("StarRequirementCollections", out starRequirementCollections))
        {
            int count = starRequirementCollections.Count;
            // When the key is absent this array stays null.
            StarRequirementCollections = new SagaStarRequirementCollection[count];

            for (int i = 0; i < count; ++i)
            {
                StarRequirementCollections[i] = new SagaStarRequirementCollection(starRequirementCollections[i]);
            }
        }
        
        JSONClass tileSet;
        if (inJSON.TryGetValue("TileSet", out tileSet))
        {
            // TileSet receives Name, so this step depends on the loader having already set Name.
            TileSet = new TileSet(Name, tileSet);
        }

        JSONClass walkSpeedCurveJSON;
        inJSON.TryGetValue("WalkSpeedCurve", out walkSpeedCurveJSON);
        // When "WalkSpeedCurve" is missing, the out variable is left null and the curve is built
        // from null.
        WalkSpeedCurve= new WalkSpeedCurve(walkSpeedCurveJSON);
    }
    
    public string ID { get { return _id; } }
    
    public string Name
    {
        get;
        private set;
    }

    public string InitialTileName
    {
        get;
        private set;
    }

    public int InitialDifficulty
    {
        get;
        private set;
    }

    public int StaminaCost
    {
        get;
        private set;
    }

    public int TotalTileCount
    {
        get;
        private set;
    }

    public int FirstEventTileIndex
    {
        get;
        private set;
    }

    public bool ShouldUseWarmupTile
    { get; private set; }

    public WalkSpeedCurve WalkSpeedCurve
    {
        get;
        private set;
    }

    public float DifficultyIncreasePerTile
    {
        get
        {
            return _DifficultyIncreasePerTile;
        }
        set
        {
            _DifficultyIncreasePerTile = value;
        }
    }

    public SagaStarRequirementCollection[] StarRequirementCollections
    {
        get;
        private set;
    }

    public TileSet TileSet
    {
        get;
        private set;
    }

    public int CalculateRecentlyEarnedStarCount()
    {
        // Scans from the last collection backwards and returns the highest satisfied index plus
        // one. For example, with three collections where only the first two pass, it returns 2; if
        // only the third passes, it returns 3. StarRequirementCollections must be non-null here.
        for (var i = StarRequirementCollections.Length-1; i >= 0; --i)
        {
            if (StarRequirementCollections[i].IsSatisfied(MaxAxeGame.Instance.Player))
            {
                return i+1;
            }
        }
        return 0;
    }
}
