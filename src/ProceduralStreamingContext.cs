/*
 * Base for tile pickers that share a tile set, a running difficulty and a bounded queue of recent
 * tiles. A subclass implements PickNextTile, for example by choosing an event from TileSet and
 * calling GetTileFromList, as MammothStreamingContext does. Each tile actually used is reported
 * through HandleUsedTile, which raises the difficulty by the per-tile step and records the tile so
 * later picks skip it for a while.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ProceduralStreamingContext
{
    protected int _TileNotToRepeatCount;
    private TileSet _TileSet;

    public int TileCountUsed
    {
        get;
        protected set;
    }

    /// <summary>
    /// Kept as a float; GetTileFromList truncates it, so 4.9 filters tiles by difficulty 4.
    /// </summary>
    public float NextDifficultyToLoad
    {
        get;
        protected set;
    }

    public float DifficultyIncreasePerTile
    {
        get;
        private set;
    }

    public float MonsterDifficultyAdjustmentToMake
    {
        get;
        private set;
    }

    public TileUniverse TileUniverse
    {
        get;
        set;
    }

    /// <summary>
    /// What tiles are accessable in this context.
    /// </summary>
    public TileSet TileSet
    {
        get
        {
            return _TileSet;
        }
        set
        {
            _TileSet = value;
            // The constructor assigns through this setter, so HandleTileSetChanged also runs
            // during base construction, before any derived constructor body has run.
            HandleTileSetChanged();
        }
    }

    /// <summary>
    /// Invalid tiles track the ids of the last x tiles played and determine if you can advance to those
    /// tiles. This prevents repeats, and loops.
    /// </summary>
    protected Queue<Tile> _RecentlyUsedTiles = new Queue<Tile>();

    public ProceduralStreamingContext(int inTileNotToRepeatCount, TileSet inTileSet, int inInitialDifficulty, float inDifficultyIncreasePerTile)
    {
        TileCountUsed = 0;
        _TileNotToRepeatCount = inTileNotToRepeatCount;
        NextDifficultyToLoad = inInitialDifficulty;

        // always by default just have monsters be the same difficulty as the tile
        MonsterDifficultyAdjustmentToMake = NextDifficultyToLoad;
        
        DifficultyIncreasePerTile = inDifficultyIncreasePerTile;
        TileSet = inTileSet;
    }

    public abstract Tile PickNextTile();

    public virtual void GetSpeedForTile(Tile inTile, out float outSpeed, out bool outIsUsingCustomSpeed)
    {
        outSpeed = 1.0f;
        outIsUsingCustomSpeed = false;
    }

    public virtual ProceduralEvent GetChoosableEvent(bool inShouldPreferUnused, bool inShouldAllowThemeSwitch)
    {
        return null;
    }
    
    protected virtual void HandleTileSetChanged()
    {
    }
    
    public void IncDifficulty(float inDifficultyIncrease)
    {
        NextDifficultyToLoad += inDifficultyIncrease;
    }
    
    public void AdjustMonsterDifficulty(bool inShouldbuffMonsters, float inBaseTileDifficulty)
    {
        // With difficulty 7.5 and a base of 5, buffing gives 2.5; not buffing always gives -1.
        MonsterDifficultyAdjustmentToMake = inShouldbuffMonsters ? NextDifficultyToLoad - inBaseTileDifficulty : -1.0f;
    }
    
    public bool HasRecentlyUsedTile(Tile inTile)
    {
        return _RecentlyUsedTiles.Contains(inTile);
    }
    
    public string GetRecentlyUsedTilesAsString()
    {
        string recentlyUsedTiles = string.Empty;
        foreach (Tile tile in _RecentlyUsedTiles)
        {
            recentlyUsedTiles += tile.SceneName + " ";
        }

        return recentlyUsedTiles;
    }
    
    public void HandleUsedTile(Tile inTile)
    {
        IncDifficulty(DifficultyIncreasePerTile);
        // Keeps at most _TileNotToRepeatCount entries: with a count of 3, using a fourth tile
        // drops the oldest.
        if (_RecentlyUsedTiles.Count >= _TileNotToRepeatCount)
        {
            _RecentlyUsedTiles.Dequeue();
        }
        
        _RecentlyUsedTiles.Enqueue(inTile);
        TileCountUsed++;
    }
    
    public Tile GetTileFromList(TileList inTileList)
    {
        // Trim the end of the list to only level tiles with difficulty less than the difficulty of the current level
        int intDifficulty = (int)NextDifficultyToLoad;
        int indexToTrimList = inTileList.GetFirstIndexOfTileGreaterThanDifficulty(intDifficulty);

        int startIndex = 0;
        
        // Only indexes below indexToTrimList are eligible, since Random.Range with integers
        // excludes its upper bound.
        int pickedIndex = UnityEngine.Random.Range(startIndex, indexToTrimList);
        
        Tile pickedTile = inTileList[pickedIndex];
        
        int originalPickedIndex = pickedIndex;
        // Steps forward past recently used tiles, wrapping to the start: with an upper bound of 4
        // and tiles 2 and 3 recent, a pick of 2 moves to 3 and then to 0. If every eligible tile
        // is recent, the loop stops back at the first pick and returns it anyway.
        while (HasRecentlyUsedTile(pickedTile))
        {
            pickedIndex++;
            if (pickedIndex >= indexToTrimList)
            {
                pickedIndex = startIndex;
            }
            
            pickedTile = inTileList[pickedIndex];
            
            if (pickedIndex == originalPickedIndex)
            {
                break;
            }
        }
        
        return pickedTile;
    }
}
