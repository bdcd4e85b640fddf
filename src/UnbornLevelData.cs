using UnityEngine;

#region Serialization Classes

/// <summary>
/// This class is used by JSONUtils to populate its fields.
/// </summary>
public class UnbornLevelData
{
    #region Construction and save/load
    /// <summary>
    /// Scalar properties are filled by name from the JSON. The object list is a nested array, so it
    /// is built separately.
    /// </summary>
    public UnbornLevelData(SimpleJSON.JSONClass inJSON)
    {
        JSONUtils.LoadFieldsAndPropertiesFromJSON(this, inJSON); 

        UnbornObjectCollection = new UnbornObjectCollection(inJSON["UnbornObjectCollection"] as SimpleJSON.JSONArray);
    }

    /// <summary>
    /// Constructs an UnbornLevelData instance from a LevelBase
    /// </summary>
    /// <param name="inLevelBase"></param>
    public UnbornLevelData(LevelBase inLevelBase, UnbornObjectCollection inUnbornObjectCollection)
    {
        // Copies only the streaming settings. The object collection is stored as the same
        // reference, not rebuilt.
        NextTileOffset                              = inLevelBase.NextTileOffset;
        NextTileYaw                                 = inLevelBase.NextTileYaw;
        DistanceThresholdToStreamNextLevel          = inLevelBase.DistanceThresholdToStreamNextLevel;

        UnbornObjectCollection                      = inUnbornObjectCollection;
    }
    /// <summary>
    /// Constructs an UnbornLevelData instance from a components pulled from the LevelBase
    /// </summary>
    /// <param name="inNextTileOffset"></param>
    /// <param name="inNextTileYaw"></param>
    /// <param name="inDistanceThresholdToStreamNextLevel"></param>
    public UnbornLevelData(Vector3 inNextTileOffset, float inNextTileYaw, float inDistanceThresholdToStreamNextLevel, UnbornObjectCollection inUnbornObjectCollection)
    {
        NextTileOffset                              = inNextTileOffset;
        NextTileYaw                                 = inNextTileYaw;
        DistanceThresholdToStreamNextLevel          = inDistanceThresholdToStreamNextLevel;

        UnbornObjectCollection                      = inUnbornObjectCollection;
    }
    #endregion

    /// <summary>
    /// Note that these names can't change until we can make JSONUtils smarter, i.e.
    /// 1. Use an attribute on those fields to specify its JSON mapping, or
    /// 2. Specifying which JSONClass fields we need via constant strings that are reused here.
    /// </summary>

    public Vector3 NextTileOffset { get; private set; }
    public float NextTileYaw { get; private set; }
    public float DistanceThresholdToStreamNextLevel { get; private set; }

    public UnbornObjectCollection UnbornObjectCollection { get; private set; }

    #region JSON Serialization
    /// <summary>
    /// Writes the same keys the JSON constructor reads, so the output can be loaded back in.
    /// </summary>
    public SimpleJSON.JSONClass GetAsJSON()
    {
        SimpleJSON.JSONClass unbornLevelData    = new SimpleJSON.JSONClass();

        unbornLevelData["NextTileOffset"]       = new SimpleJSON.JSONData(NextTileOffset);
        // Yaw and threshold are written with two decimals, so 12.3456 reloads as 12.35.
        unbornLevelData["NextTileYaw"]          = NextTileYaw.ToString("f2");
        unbornLevelData["DistanceThresholdToStreamNextLevel"] = DistanceThresholdToStreamNextLevel.ToString("f2");
        unbornLevelData["UnbornObjectCollection"] = UnbornObjectCollection.GetAsJSON();

        return unbornLevelData;
    }
    #endregion
}
#endregion
