/*
 * Places one prefab from a difficulty table. At Start the spawner queues itself with the streaming
 * manager. PrepareForGameDifficulty then caps how much difficulty it may take, and
 * IncrementPendingDifficulty feeds it credit up to that cap. SpawnVariation instantiates the
 * variation matching the accumulated difficulty at the spawner's transform. The cap stays zero
 * until PrepareForGameDifficulty runs, so that call must come first.
 */
#define ALLOW_LOGGING

using UnityEngine;

public class VariationSpawner : MonoBehaviour {
  //Tons of fields !
  [SerializeField]
  private Mesh _DisplayMesh;
  [SerializeField]
  private Material _DisplayMaterial;

  [SerializeField]
  private VariationDifficultyTable _VariationDifficultyTable;
  public VariationDifficultyTable VariationDifficultyTable { get { return _VariationDifficultyTable; } }

  public GameObject Victim;
  public float VisionRadius;

  public float SpeedMultiplier = 1f;

  public float AcceleratioMultiplier = 1f;

  public UberMoveType UberMoveType = UberMoveType.Default;

  public float MaxSpeedFromPlayerAfterHookingMultiplier;

  public GameObject SpawnedObject { get; private set; }

  public float MaxOrientationDegreesPerSecondMultiplier = 1f;

  [SerializeField]
  private float _DifficultyCreditMultiplier = 1f;

  private float _PendingDifficulty;
  private float _MaxDifficultyAllowed;

  void OnDrawGizmos() {
    Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
    Gizmos.DrawSphere(transform.position, 1f);

    if(_DisplayMesh != null && _DisplayMaterial != null) {
      Graphics.DrawMesh(_DisplayMesh, transform.localToWorldMatrix, _DisplayMaterial, 1);
    }
  }

  private void Start() {
    ProceduralStreamingManager.AddPendingVariationSpawner(this);
  }

  public void PrepareForGameDifficulty(float inDifficulty) {
    int theMaxVariationIndexAllowed = _VariationDifficultyTable.GetLastIndexAllowedAtDifficulty(inDifficulty);
    // The cap is the difficulty modifier of the highest table entry allowed at this game
    // difficulty.
    _MaxDifficultyAllowed = _VariationDifficultyTable.GetVariationByIndex(theMaxVariationIndexAllowed).DifficultyModifier;
  }

  /// <summary>
  /// Takes as much of the offered increment as fits under the cap, writes back through the ref the
  /// amount taken times the credit multiplier, and reports whether the cap is reached; e.g. pending
  /// 2, cap 3 and offer 1.5 leave pending at 3, write back 1 times the multiplier and return true.
  /// </summary>
  public bool IncrementPendingDifficulty(ref float ioSpawnerDifficultyIncrement) {
    float theNewPendingDifficulty = Mathf.Min(_PendingDifficulty + ioSpawnerDifficultyIncrement, _MaxDifficultyAllowed);
    ioSpawnerDifficultyIncrement = theNewPendingDifficulty - _PendingDifficulty;
    ioSpawnerDifficultyIncrement = ioSpawnerDifficultyIncrement * _DifficultyCreditMultiplier;
    _PendingDifficulty = theNewPendingDifficulty;

    return _PendingDifficulty == _MaxDifficultyAllowed;
  }

  public virtual void SpawnVariation() {
    int theVariationIndex = _VariationDifficultyTable.GetVariationIndexByDifficulty(_PendingDifficulty);

    VariationDifficulty theVariationDiff = _VariationDifficultyTable.GetVariationByIndex(theVariationIndex);
    if(theVariationDiff == null) {
      Debug.Log("Uhoh! null variation found at index " + theVariationIndex + " of table " + _VariationDifficultyTable);
    }

    if(theVariationDiff.Prefab == null) {
      Debug.Log("Uhoh! null variation.prefab found at index " + theVariationIndex + " of table " + _VariationDifficultyTable);
    }

    GameObject theNewVariation = (GameObject)Object.Instantiate(
      theVariationDiff.Prefab, transform.position, transform.rotation
    );
		// The spawned object is parented to the spawner's parent, so it stays in place after the
		// spawner itself is destroyed below.
		theNewVariation.transform.parent = transform.parent;

    if(Victim != null || VisionRadius > 0f) {
      theNewVariation.SendMessage("UpdateFromVariationSpawner", this, SendMessageOptions.DontRequireReceiver);
    }

    SpawnedObject = theNewVariation;

    if (gameObject.name.Contains("Mammoth"))
    {
    } else {
      Object.Destroy(gameObject, 1f);
    }
  }
}
