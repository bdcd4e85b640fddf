/*
 * Spawns a fixed number of monsters, one per interval, once the player first comes within the
 * vision radius; all come from the first entry of the difficulty table. Each spawn registers the
 * spawner as its kill listener, and HandleTargetKilled counts kills until they match the spawn
 * count, then places a reward at the last victim. The vision radius is drawn as a gizmo.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class MonsterSpawner : MonoBehaviour, ITargetKilledListener {
  [SerializeField] private VariationDifficultyTable _VariationDifficultyTable;
  [SerializeField] private PlayerOrAxeTarget _RewardForKillingAllPrefab;

  [SerializeField] private Animation _MonsterProxyAnimation;

  [SerializeField] private int _ToSpawnCount = 5;
  /// <summary>
  /// Counts kills reported by spawned targets and is compared for equality with _ToSpawnCount, so
  /// the reward appears at most once.
  /// </summary>
  private int _MonstersKilledCount;
  [SerializeField] private float _TimeBetweenSpawns = 0.5f;
	
	[SerializeField] private float _VisionRadius = 20.0f;
  [SerializeField] private Color _VisionRadiusColor = Color.red;

  private bool _HasSeenPlayer = false;

  private float _TimeTillNextSpawn;
	private int _SpawnedCount;

  public VariationDifficultyTable VariationDifficultyTable { get { return _VariationDifficultyTable; } }

	// Use this for initialization
	void Start () {
	
	}
	
	void Update () {
		if ( _SpawnedCount < _ToSpawnCount ) {
			if ( !_HasSeenPlayer)
			{
				// Compares squared distances to avoid a square root: radius 20 means a squared
				// distance under 400.
				float playerDist = (transform.position - MaxAxeGame.Instance.Player.transform.position).sqrMagnitude;
				if (playerDist < _VisionRadius*_VisionRadius)
					_HasSeenPlayer = true;
			}
			else if ( _TimeTillNextSpawn <= 0.0f ) {
				// The timer starts at 0, so the first monster spawns the frame after the player is
				// seen; each spawn resets it to _TimeBetweenSpawns and later frames count it down.
				SpawnMonster();
			} else {
				_TimeTillNextSpawn -= Time.deltaTime;
			}
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = _VisionRadiusColor;
		Gizmos.DrawWireSphere(transform.position, _VisionRadius);
	}

	void SpawnMonster() {
		GameObject GObToSpawn = _VariationDifficultyTable.GetFirstEntry().Prefab;
		GameObject cloneBaby = (GameObject)Instantiate( GObToSpawn, transform.position, transform.rotation );
		// With a proxy animation the spawn is parented to the spawner and its clip is added and
		// made the default; otherwise it becomes a sibling of the spawner.
		if (_MonsterProxyAnimation != null)
		{
			cloneBaby.transform.parent = this.transform;
			cloneBaby.animation.AddClip(_MonsterProxyAnimation.clip, _MonsterProxyAnimation.clip.name);
			cloneBaby.animation.clip = _MonsterProxyAnimation.clip;
		}
		else
		{
			cloneBaby.transform.parent = this.transform.parent;
		}

		PlayerOrAxeTarget target = cloneBaby.GetComponent<PlayerOrAxeTarget>();
		if ( target != null ) {
			// Only spawns with a PlayerOrAxeTarget report kills back here.
			target.MonsterKilledListener = this;
		}
		// DontRequireReceiver lets spawns without a SeePlayer method pass silently.
		cloneBaby.SendMessage("SeePlayer", null, SendMessageOptions.DontRequireReceiver);
		_TimeTillNextSpawn = _TimeBetweenSpawns;
		++_SpawnedCount;
	}

	public void HandleTargetKilled( PlayerOrAxeTarget inDeadTarget ) {
    // if the last monster died
    if ( ++_MonstersKilledCount == _ToSpawnCount && _RewardForKillingAllPrefab != null ) {
      GameObject rewardObj = (GameObject)Instantiate( _RewardForKillingAllPrefab.gameObject, inDeadTarget.transform.position, inDeadTarget.transform.rotation );

      PlayerOrAxeTarget reward = rewardObj.GetComponent<PlayerOrAxeTarget>();
      if ( reward != null ) {
        // The reward's FirstTimeAxeable is set half a second ahead of now.
        reward.FirstTimeAxeable = Time.time + 0.5f;
      }

      MissionEventHandler.Instance.HandleSpawnerCleared( inDeadTarget );
    }
	}
} //MonsterSpawner
