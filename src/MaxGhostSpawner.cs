using UnityEngine;

/// <summary>
/// Sends the ghost of Max's best run at the player the moment this run's score passes the high
/// score it started with: once a run, ahead of the player and facing them.
/// </summary>
public class MaxGhostSpawner
{
    private const float kDistanceAhead = 20f;
    private const float kGhostLifetime = 30f;

    private Monster _MaxGhostPrefab;
    private Player _Player;
    private long _ScoreToBeat;
    private bool _HasSpawned;

    public MaxGhostSpawner(Monster inMaxGhostPrefab, Player inPlayer)
    {
        _MaxGhostPrefab = inMaxGhostPrefab;
        _Player = inPlayer;
        _ScoreToBeat = PersistentPlayerData.Instance.HighScore;
    }

    /// <summary>
    /// A first game has no high score and so no ghost.
    /// </summary>
    public void HandleScoreUpdate(int inScore)
    {
        if (!_HasSpawned && _MaxGhostPrefab != null && _ScoreToBeat > 0 && inScore > _ScoreToBeat)
        {
            _HasSpawned = true;
            Transform playerTransform = _Player.transform;
            Vector3 position = playerTransform.position + playerTransform.forward * kDistanceAhead;
            Quaternion rotation = Quaternion.LookRotation(-playerTransform.forward);
            PoolingManager.Instance.SpawnTemporaryObject(_MaxGhostPrefab.gameObject, position, rotation, kGhostLifetime);
        }
    }
}
