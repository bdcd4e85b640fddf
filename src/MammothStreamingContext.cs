/*
 * Picks tiles for a mammoth section, serving tutorial tiles in order first. After that it draws
 * Easy, Medium or Hard tiles at random, with odds set by the current difficulty, and always at a
 * fixed custom speed. Once the mammoth has died, it serves one tile from the Safe event, pops
 * itself off the streaming manager's stack and forces the context beneath into the Winter theme.
 */
using UnityEngine;

public class MammothStreamingContext : ProceduralStreamingContext
{
    int _TutorialTileCount = 0;
    int _DifficultyForEasy = 0;
    int _DifficultyForMedium = 0;
    int _DifficultyForHard = 1;

    float _MediumDifficultyChanceForEasy = 0.5f;
    float _HardDifficultyChanceForEasy = 0.2f;
    float _HardDifficultyChanceForMedium = 0.5f;

    /// <summary>
    /// Difficulty thresholds are shifted by the tutorial tile count; with 3 tutorial tiles, Easy
    /// and Medium begin at 3 and Hard at 4. Players who saw the tutorial start at the Easy
    /// threshold and others at 0. Either value is then lowered by one, so one increase of 1.0, the
    /// per-tile step passed to the base, brings it back.
    /// </summary>
    public MammothStreamingContext(int inTileNotToRepeatCount, TileSet inTileSet, int inInitialDifficulty) : base(inTileNotToRepeatCount, inTileSet, inInitialDifficulty, 1.0f)
    {
        ProceduralEvent tutorialEvent = inTileSet.GetEvent("Tutorial");
        _TutorialTileCount = tutorialEvent.TileList.Count;

        _DifficultyForEasy += _TutorialTileCount;
        _DifficultyForMedium += _TutorialTileCount;
        _DifficultyForHard += _TutorialTileCount;

        if (PersistentPlayerData.Instance.HasSeenMammothTutorial)
        {
            NextDifficultyToLoad = _DifficultyForEasy;
        }
        else
        {
            NextDifficultyToLoad = 0.0f;
        }

        NextDifficultyToLoad--;
    }

    public bool HasMammothDied
    {
        get;
        set;
    }

    #region ProceduralStreamingContext Members

    public override Tile PickNextTile()
    {
        ProceduralEvent pickedTileSet = null;
        string eventNameToPick = "Easy";

        if (HasMammothDied)
        {
            pickedTileSet = this.TileSet.GetEvent("Safe");

            // Popping first makes ProcStreamCtx the context beneath, which the cast requires to be
            // a WalkingStreamingContext.
            ProceduralStreamingManager.Instance.PopContextFromStack();
            ((WalkingStreamingContext) ProceduralStreamingManager.Instance.ProcStreamCtx).ForceImmediateThemeSwitch("Winter");

            return pickedTileSet.TileList[0];
        }

        if (NextDifficultyToLoad < _DifficultyForEasy)
        {
            pickedTileSet = this.TileSet.GetEvent("Tutorial");

            Debug.Log("From tutorial, loading difficulty: " + NextDifficultyToLoad);
            // Truncated difficulty indexes the ordered tutorial list, so difficulties 0, 1 and 2
            // give tutorial tiles 0, 1 and 2.
            return pickedTileSet.TileList[(int)NextDifficultyToLoad];
        }
        else if (NextDifficultyToLoad < _DifficultyForMedium)
        {
            eventNameToPick = "Easy";
        }
        else if(NextDifficultyToLoad < _DifficultyForHard)
        {
            // From the Easy threshold up to the Hard one, a single roll splits Easy and Medium
            // evenly.
            float randomValue = Random.value;
            if (randomValue < _MediumDifficultyChanceForEasy)
            {
                eventNameToPick = "Easy";
            }
            else
            {
                eventNameToPick = "Medium";
            }
        }
        else
        {
            // At or above the Hard threshold, a roll below 0.2 gives Easy, 0.2 up to 0.5 gives
            // Medium, and anything higher gives Hard: 20, 30 and 50 percent.
            float randomValue = Random.value;
            if (randomValue < _HardDifficultyChanceForEasy)
            {
                eventNameToPick = "Easy";
            }
            else if (randomValue < _HardDifficultyChanceForMedium)
            {
                eventNameToPick = "Medium";
            }
            else
            {
                eventNameToPick = "Hard";
            }
        }

        pickedTileSet = this.TileSet.GetEvent(eventNameToPick);

        return GetTileFromList(pickedTileSet.TileList);
    }

    public override void GetSpeedForTile(Tile inTile, out float outSpeed, out bool outIsUsingCustomSpeed)
    {
        outSpeed = 2.0f;
        outIsUsingCustomSpeed = true;
        
    }

    #endregion
}
