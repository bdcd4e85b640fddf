/*
 * When a collider carrying a Player enters this trigger, a running mount prefab is cloned at the
 * spawn point's position and rotation and told to run to that player.
 */
using UnityEngine;

public class RunningMountStartTrigger : MonoBehaviour
{
    [SerializeField]
    private RunningMount _RunningMountPrefab;

    [SerializeField]
    private Transform _MountSpawnPoint;


    public void OnTriggerEnter(Collider inOtherCollider)
    {
        var player = inOtherCollider.GetComponent<Player>();
        if (player != null)
        {
            SpawnRunningMountForPlayer(player);
        }
    }

    private void SpawnRunningMountForPlayer(Player inPlayer)
    {
        // Instantiate returns a plain Object, so it is cast to GameObject to get the RunningMount
        // component. Each entry by a Player spawns another mount.
        var mount = ((GameObject)Instantiate(_RunningMountPrefab.gameObject, _MountSpawnPoint.position, _MountSpawnPoint.rotation)).GetComponent<RunningMount>();

        mount.StartRunningToPlayer(inPlayer);
    }
}
