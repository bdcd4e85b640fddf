/*
 * Chooses what a collectable placeholder spawns: the current theme's collectable pickup when a
 * chain of checks passes, otherwise the default coin bag. The cheat flag skips every check except
 * the need for currency info for the theme.
 */
using UnityEngine;

public class UnbornRandomizerCollectable : UnbornRandomizer
{
    [SerializeField] private GameObject _DefaultCoinBag;

    public override GameObject PickPrefab()
    {
        string theme = ProceduralStreamingManager.Instance.ProcStreamCtx.TileSet.Name;
        bool forced = CheatManager.Instance.ShouldForceCollectableSpawn;

        StreamedInLevelInfo currentLevelInfo = ProceduralStreamingManager.Instance.CurrentStreamedInLevelInfo;
        // Unless forced, the level must be at tile 2 or later; the && binds tighter than ||.
        if (forced || currentLevelInfo != null && currentLevelInfo.TileNumber >= 2)
        {
            CurrencyInfo currencyInfo = CurrencyPrefabMap.Instance.GetCurrencyInfoByTheme(theme);

            if (currencyInfo != null)
            {
                CurrencyType currencyType = currencyInfo.CurrencyType;
                PlayerBank playerBank = MaxAxeGame.Instance.Player.CurrencyBank;

                if (playerBank.GetCurrentValue(currencyType) < 10)
                {
                    int tilesVisited = playerBank.TilesVisitedByUserCount;

                    int lastTileOffered;
                    int lastTileAcquired;
                    playerBank.GetLastTileOfferedAndAcquired(currencyType, out lastTileOffered, out lastTileAcquired);

                    if (forced || tilesVisited > lastTileOffered + TuningVariables.Instance.CollectableMinTileCountBetweenOffers) // Make sure they are not regurgitating the same collectable constantly.
                    {
                        // The chance grows with tiles past the acquire gap. With 20 tiles visited,
                        // the last acquire at tile 5 and a gap of 5, the result is 10, and at a
                        // rate of 0.05 per tile that gives a 0.5 chance; zero or less never
                        // offers.
                        int numTilesSinceAcquired = tilesVisited - lastTileAcquired - TuningVariables.Instance.CollectableMinTileCountBetweenAcquires;

                        if (forced || numTilesSinceAcquired > 0)
                        {
                            float probUploadCollectable = numTilesSinceAcquired * TuningVariables.Instance.CollectableDropRateIncreasePerTile;
                            if (forced || Random.value < probUploadCollectable)
                            {
                                // Records the offer, so the next offer must wait out the minimum
                                // tile gap after this one.
                                playerBank.RegisteredOffered(currencyType);
                                return currencyInfo.InGamePickup;
                            }
                        }
                    }
                }
            }
        }

        return _DefaultCoinBag;
    }
}
