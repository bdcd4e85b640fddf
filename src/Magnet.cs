/*
 * Pulls nearby coins toward the magnet. Its trigger admits live, non-gem coins that are past
 * FirstTimeAxeable and have no magnet yet, and Update slides each one from where it entered to the
 * magnet. Each target is told its slot through SetMagneter, so a removal can move the last entry
 * into the freed slot and report that entry's new index. HandleAxeDisabled hands the held targets
 * to the axe's hit handling and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public struct AttractedObject {
  public PlayerOrAxeTarget Obj;
  public Transform Trans;
  public Vector3 StartPos;
  /// <summary>
  /// Stored as a reciprocal so AttractTo multiplies each frame instead of dividing.
  /// </summary>
  public float InvDuration;
  public float StartTime;

  public AttractedObject (PlayerOrAxeTarget inObject, float inDuration) {
    Obj = inObject;
    Trans = inObject.transform;
    StartPos = Trans.position;
    InvDuration = 1.0f / inDuration;
    StartTime = Time.timeSinceLevelLoad;
  }

  /// <summary>
  /// Vector3.Lerp clamps t to 0..1, so after the duration the object sits on the target and keeps
  /// following it. For example, with a 0.1 duration, 0.05 seconds after capture the object is
  /// halfway from its start to the magnet's current position.
  /// </summary>
  public void AttractTo (Vector3 inTargetPos, float inMaxSpeed, float inMaxDistThisFrame, float inMaxAccelerationThisFrame) {
    float t = (Time.timeSinceLevelLoad - StartTime) * InvDuration;
    Trans.position = Vector3.Lerp(StartPos, inTargetPos, t);
  }
}

public class Magnet : MonoBehaviour {
  /// <summary>
  /// AttractedObject is a struct, so entries read from this list are copies, and changes must be
  /// written back by index.
  /// </summary>
  public List<AttractedObject> AttractedObjects { get { return _AttractedObjects; } }

  private SphereCollider _Collider;

  [SerializeField]
  private float _MaxSpeed = 5.0f;
  [SerializeField]
  private float _MaxAcceleration = 7.0f;
  [SerializeField]
  private float _LerpDuration = 0.1f;

  public float Radius {
    // Maps the value linearly onto the collider radius: 0 gives 0.6 and 1 gives 1.0.
    set { _Collider.radius = 0.6f + (value * 0.4f); }
  }

  private List<AttractedObject> _AttractedObjects = new List<AttractedObject>();

  void Awake () {
    _Collider = GetComponent<SphereCollider>();
  }

  void Update () {
    float distanceThisFrame = _MaxAcceleration * Time.deltaTime;
    float speedThisFrame = _MaxSpeed * Time.deltaTime;
    for (int i = 0, count = _AttractedObjects.Count; i < count; i++) {
      AttractedObject attractedObject = _AttractedObjects[i];
      // Entries whose transform is gone, or whose target is not yet past FirstTimeAxeable, are
      // released and replaced by the last entry. Because the loop then moves on, the entry swapped
      // into this slot waits until the next frame.
      if (attractedObject.Trans != null && Time.time > attractedObject.Obj.FirstTimeAxeable) {
        attractedObject.AttractTo(transform.position, _MaxSpeed, speedThisFrame, distanceThisFrame);
      }
      else {
        int lastIndex = count - 1;
        attractedObject.Obj.SetMagneter(null, -1);
        if (i < lastIndex) {
          AttractedObject lastAttractedObject = _AttractedObjects[lastIndex];
          _AttractedObjects[i] = lastAttractedObject;
          lastAttractedObject.Obj.SetMagneter(this, i);
        }
        _AttractedObjects.RemoveAt(lastIndex);
        count--;
        continue;
      }
    }
  }
  
  public void RemoveAttractedObject (PlayerOrAxeTarget inPlayerOrAxeTarget, int inAtIndex) {
    // The bounds check and the identity check confirm the slot still holds this target before the
    // fast swap-with-last removal.
    if (inAtIndex < _AttractedObjects.Count && _AttractedObjects[inAtIndex].Obj == inPlayerOrAxeTarget) {
      int lastAttractedObjectIndex = _AttractedObjects.Count - 1;
      if (inAtIndex < lastAttractedObjectIndex) {
        _AttractedObjects[lastAttractedObjectIndex].Obj.SetMagneter(this, inAtIndex);
        _AttractedObjects[inAtIndex] = _AttractedObjects[lastAttractedObjectIndex];
      }
      _AttractedObjects.RemoveAt(lastAttractedObjectIndex);
    }
    else {
      NORVEVOCrashlytics.Log("trying to remove attracted object at index " + inAtIndex + " when we only have " + _AttractedObjects.Count + " objects.  if that seems okay, then the problem is that index isn't the object we expected");
      Debug.LogError("trying to remove attracted object at index " + inAtIndex + " when we only have " + _AttractedObjects.Count + " objects.  if that seems okay, then the problem is that index isn't the object we expected");
      // The fallback search removes with RemoveAt, which shifts later entries down one slot
      // without reporting their new indices.
      for (int i = 0, count = _AttractedObjects.Count; i < count; i++) {
        if (_AttractedObjects[i].Obj == inPlayerOrAxeTarget) {
          _AttractedObjects.RemoveAt(i);
          return;
        }
      }
    }
  }

  public void OnTriggerEnter (Collider inOtherCollider) {
    Coin coin = inOtherCollider.gameObject.GetComponent<Coin>();
    if (coin != null && coin.IsAlive && coin.TypeOfGem == GemType.NotAGem && Time.time > coin.FirstTimeAxeable && !coin.HasMagneter) {
      // The new entry's index is Count - 1, and the coin records it so the entry can later be
      // removed by slot.
      _AttractedObjects.Add(new AttractedObject(coin, _LerpDuration));
      coin.SetMagneter(this, _AttractedObjects.Count - 1);
    }
  }

  public void HandleAxeDisabled (Axe inAxe) {
    // Walking from the end means that if a hit handler removes its own entry, only entries already
    // visited are moved.
    for (int i = _AttractedObjects.Count - 1; i >= 0; i--) {
      AttractedObject attractedObject = _AttractedObjects[i];
      if (attractedObject.Obj != null) {
        attractedObject.Obj.HandleHitByAxe(inAxe);
      }
    }
    // Drops whatever entries remain.
    _AttractedObjects.Clear();
  }
}
