/*
 * Records the name, number, difficulty, walk speed and tile set of a streamed-in tile, and keeps a
 * multi-line debug description that ToString returns.
 */
using UnityEngine;

public class StreamedInLevelInfo
{
    public float Difficulty
    {
        get;
        private set;
    }

    public int TileNumber
    {
        get;
        private set;
    }

    public string Name
    {
        get;
        private set;
    }

    public bool IsCustomOverride
    {
        get;
        private set;
    }

    public float WalkSpeed
    {
        get;
        private set;
    }
    
    /// <summary>
    /// The score multiplier for default walk speed
    /// </summary>
    public float ScoreMultiplier
    {
        get;
        private set;
    }

    public string TileSetName
    {
        get;
        private set;
    }

    /// <summary>
    /// Stays at the zero vector until UpdateWhenLevelStreamingComplete sets it.
    /// </summary>
    public Vector3 NextLevelPosition
    {
        get;
        private set;
    }

    public string Description
    {
        get;
        private set;
    }
    
    public StreamedInLevelInfo(string inName, int inTileNumber, float inDifficulty, float inWalkSpeed, bool inIsSpeedOverride, string inTileSetName)
    {
        Name = inName;
        TileNumber = inTileNumber;
        Difficulty = inDifficulty;
        WalkSpeed = inWalkSpeed;
        // The speed-override flag is stored as IsCustomOverride.
        IsCustomOverride = inIsSpeedOverride;
        TileSetName = inTileSetName;
        UpdateDescription();
    }
    
    /// <summary>
    /// Rebuilds the description so it includes the new position; otherwise ToString would keep
    /// showing the earlier one.
    /// </summary>
    public void UpdateWhenLevelStreamingComplete(Vector3 inNextLevelPosition)
    {
        NextLevelPosition = inNextLevelPosition;
        UpdateDescription();
    }
    
    #region Overrides
    public override string ToString()
    {
        return Description;
    }
    #endregion
    
    /// <summary>
    /// Must run after every property change, since Description is a cached string rather than built
    /// on each read.
    /// </summary>
    void UpdateDescription()
    {
        Description =
            string.Format("{0}\nTileNumber: {1}\nAt Difficulty: {2}\nWalk Speed: {3}\nTile Set: {4}\nNext Level Pos: {5:f2}",
                Name, TileNumber, Difficulty, WalkSpeed,
                TileSetName, NextLevelPosition);
    }
}
