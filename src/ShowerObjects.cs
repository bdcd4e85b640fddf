/*
 * Drops a randomly sized set of pooled objects, one at a time, at random points ahead of the
 * player. Each object falls along an animation curve to a resting height. The Start coroutine
 * spawns into _DroppingObjects through SpawnObject, while Update advances the spawned entries that
 * have not landed. A landed object gets its collider back. After the last drop has had time to
 * finish, the object can destroy itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowerObjects : MonoBehaviour
{
    public struct DroppingObject
    {
        public Transform ObjectTransform;
        public float DropRatio;
        public Vector3 Position;
        public bool HasImpacted;

        public DroppingObject(Transform inObjectTransform)
        {
            DropRatio = 0f;
            HasImpacted = false;
            ObjectTransform = inObjectTransform;
            Position = inObjectTransform.position;
        }
    }

    /// <summary>
    /// Picked in Start from _ObjectCountMin up to but excluding _ObjectCountMax, and used to size
    /// _DroppingObjects.
    /// </summary>
    private int _ObjectCount;
    [SerializeField]
    private AnimationCurve _ObjectDropCurve;
    [SerializeField]
    private GameObject _ObjectDropImpactPrefab;
    /// <summary>
    /// Drop progress per second; one full fall takes _ObjectDropDuration seconds.
    /// </summary>
    private float _InvObjectDropDuration;
    [SerializeField]
    private bool _DestroyGameObjectPostShower;

    /// <summary>
    /// Objects fall at equal rates and land in spawn order, so entries below this index are done
    /// and skipped by Update.
    /// </summary>
    private int _FirstObjectToUpdateIndex;
    private DroppingObject[] _DroppingObjects;
    private int _CurrentObjectCount;

    [SerializeField]
    private float _TimeBetweenObjectDrops = 5f;
    [SerializeField]
    private int _ObjectCountMin = 15;
    [SerializeField]
    private int _ObjectCountMax = 20;
    [SerializeField]
    private float _ObjectLifetime = 10f;
    [SerializeField]
    private float _ObjectDropXRange = 8f;
    [SerializeField]
    private float _ObjectDropZRange = 15f;
    [SerializeField]
    private float _ObjectDropDuration = 1f;
    [SerializeField]
    private float _ObjectDropRatioAtImpact = 0.8f;
    [SerializeField]
    private float _ObjectDropHeight = 10f;
    [SerializeField]
    private float _ObjectFinalHeight = 1f;
    [SerializeField]
    private List<GameObject> _ObjectPrefabs = new List<GameObject>();

    private IEnumerator Start()
    {
        _ObjectCount = UnityEngine.Random.Range(_ObjectCountMin, _ObjectCountMax);
        _InvObjectDropDuration = 1f / _ObjectDropDuration;
        _DroppingObjects = new DroppingObject[_ObjectCount];

        Transform playerTransform = MaxAxeGame.Instance.Player.transform;
        for (int objectIndex = 0; objectIndex < _ObjectCount; ++objectIndex)
        {
            // Z starts at 20% of the range, so with the default 15 nothing lands closer than 3
            // units ahead of the player.
            Vector3 randomObjectLocation = new Vector3(UnityEngine.Random.Range(-_ObjectDropXRange, _ObjectDropXRange),
                0f,
                UnityEngine.Random.Range(_ObjectDropZRange * 0.2f, _ObjectDropZRange));
            Vector3 desiredPosition = playerTransform.position + playerTransform.rotation * randomObjectLocation;
            SpawnObject(desiredPosition, playerTransform.rotation);
            yield return new WaitForSeconds(_TimeBetweenObjectDrops);
        }

        // Waits two drop durations so the last object has landed before any destruction.
        yield return new WaitForSeconds(_ObjectDropDuration * 2);
        if (_DestroyGameObjectPostShower)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        float currentUpdateAmt = _InvObjectDropDuration * Time.deltaTime;

        for (int currentObjectIndex = _FirstObjectToUpdateIndex;
            currentObjectIndex < _CurrentObjectCount; ++currentObjectIndex)
        {
            UpdateDroppingObject(ref _DroppingObjects[currentObjectIndex], currentUpdateAmt);
        }
    }

    /// <summary>
    /// Crossing _ObjectDropRatioAtImpact spawns one pooled impact effect at ground level, returned
    /// after 2 seconds. While falling, height is the curve value scaled between _ObjectFinalHeight
    /// and _ObjectDropHeight: with 1 and 10, a value of 0.5 gives 5.5.
    /// </summary>
    private void UpdateDroppingObject(ref DroppingObject ioDroppingObject, float inUpdateAmount)
    {
        float nextDropRatio = ioDroppingObject.DropRatio + inUpdateAmount;
        if (!ioDroppingObject.HasImpacted && nextDropRatio > _ObjectDropRatioAtImpact)
        {
            ioDroppingObject.HasImpacted = true;
            Vector3 impactPos = ioDroppingObject.Position;
            impactPos.y = 0f;
            GameObject impactPart =
                PoolingManager.Instance.GetObjectFromPool(_ObjectDropImpactPrefab, impactPos, Quaternion.identity);
            PoolingManager.Instance.ReturnObjectToPool(impactPart, 2f);
        }

        // On landing the height snaps to _ObjectFinalHeight rather than relying on the curve's end
        // value, and the collider turned off at spawn comes back on.
        if (nextDropRatio >= 1f)
        {
            nextDropRatio = 1f;
            ++_FirstObjectToUpdateIndex;
            ioDroppingObject.Position.y = _ObjectFinalHeight;
            ioDroppingObject.ObjectTransform.collider.enabled = true;
        }
        else
        {
            ioDroppingObject.Position.y = _ObjectDropCurve.Evaluate(nextDropRatio) * (_ObjectDropHeight - _ObjectFinalHeight) +
                _ObjectFinalHeight;
        }

        if (ioDroppingObject.ObjectTransform)
        {
            ioDroppingObject.ObjectTransform.transform.position = ioDroppingObject.Position;
        }

        ioDroppingObject.DropRatio = nextDropRatio;
    }

    /// <summary>
    /// Called exactly _ObjectCount times from Start, so _CurrentObjectCount stays within the array.
    /// The object starts at _ObjectDropHeight with the player's rotation, returns to the pool after
    /// _ObjectLifetime seconds, and falls with its collider disabled.
    /// </summary>
    private void SpawnObject(Vector3 inDesiredPosition, Quaternion inRotation)
    {
        inDesiredPosition.y = _ObjectDropHeight;
        int index = UnityEngine.Random.Range(0, _ObjectPrefabs.Count);
        GameObject objectTemplate = _ObjectPrefabs[index];
        GameObject newObject =
            PoolingManager.Instance.GetObjectFromPool(objectTemplate,
                inDesiredPosition,
                inRotation);
        PoolingManager.Instance.ReturnObjectToPool(newObject, _ObjectLifetime);
        _DroppingObjects[_CurrentObjectCount++] = new DroppingObject(newObject.transform);
        _DroppingObjects[_CurrentObjectCount - 1].ObjectTransform.collider.enabled = false;
    }
}
