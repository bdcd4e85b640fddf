/*
 * Stages a coin shower tied to the camera. After a delay the clouds roll in, then coins spawn one
 * at a time at random points ahead of the player, and each drops along an animation curve. Finally
 * the clouds roll out and the object destroys itself. The Start coroutine fills _DroppingCoins
 * through SpawnCoin while Update advances the spawned coins that have not landed; the two share
 * the array, the spawn count and the first-unfinished index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Combo/Golden Shower")]
public class GoldenShower : MonoBehaviour
{
    public struct DroppingCoin
    {
        public Transform	CoinTransform;
        public float		DropRatio;
        public Vector3		Position;
        public bool			HasImpacted;

        public DroppingCoin(Transform inCoinTransform)
        {
            DropRatio = 0f;
            HasImpacted = false;
            CoinTransform = inCoinTransform;
            Position = inCoinTransform.position;
        }
    }

    /// <summary>
    /// Picked in Start from _CoinCountMin up to but excluding _CoinCountMax, so 15 to 19 with the
    /// defaults; it also sizes _DroppingCoins.
    /// </summary>
    private int								_CoinCount;
    [SerializeField]
    private AnimationCurve					_CoinDropCurve;
    [SerializeField]
    private GameObject						_CoinDropImpactPrefab;
    /// <summary>
    /// Drop progress per second, so one full drop takes _CoinDropDuration seconds.
    /// </summary>
    private float							_InvCoinDropDuration;
    /// <summary>
    /// All coins fall at the same rate, so they land in spawn order; those below this index are
    /// finished and skipped.
    /// </summary>
    private int								_FirstCoinToUpdateIndex;
    private DroppingCoin[]					_DroppingCoins;
    private int								_CurrentCoinCount;
    [SerializeField]
    private GameObject						_LeftBase;
    [SerializeField]
    private GameObject						_RightBase;

    [SerializeField]
    private float							_TimeBeforeCloudsRoll = 1f;
    [SerializeField]
    private float							_TimeBeforeCoinsDrops = 2f;
    [SerializeField]
    private Vector3							_CloudEulerRotation = new Vector3(0f, 90f, -90f);
    [SerializeField]
    private float							_CloudDistanceFromCamera = 1.8f;
    [SerializeField]
    private float							_TimeBetweenCoinDrops = 5f;
    [SerializeField]
    private int								_CoinCountMin = 15;
    [SerializeField]
    private int								_CoinCountMax = 20;
    [SerializeField]
    private float							_CoinLifetime = 10f;
    [SerializeField]
    private float							_CoinDropXRange = 8f;
    [SerializeField]
    private float							_CoinDropZRange = 15f;
    [SerializeField]
    private float							_CoinDropDuration = 1f;
    [SerializeField]
    private float							_CoinDropRatioAtImpact = 0.8f;
    [SerializeField]
    private float							_CoinDropHeight = 10f;
    [SerializeField]
    private List<GameObject>				_CoinPrefabs = new List<GameObject>();

    private void Awake()
    {
        ComboUtils.AdjustForAspectRatio(_LeftBase, _RightBase, new Vector3(0f, 0f, 1f));
    }

    private IEnumerator Start()
    {
        _CoinCount = UnityEngine.Random.Range(_CoinCountMin, _CoinCountMax);
        _InvCoinDropDuration = 1f / _CoinDropDuration;
        _DroppingCoins = new DroppingCoin[_CoinCount];
        ComboUtils.AttachToCamera(gameObject, new Vector3(0f, 0, _CloudDistanceFromCamera), _CloudEulerRotation);

        yield return new WaitForSeconds(_TimeBeforeCloudsRoll);
        animation.Play("Cloud Roll In");
        audio.Play();

        yield return new WaitForSeconds(_TimeBeforeCoinsDrops);
        Transform playerTransform = MaxAxeGame.Instance.Player.transform;
        for (int coinIndex = 0; coinIndex < _CoinCount; ++coinIndex)
        {
            // X spans ±_CoinDropXRange sideways and Z runs from 0 to _CoinDropZRange ahead, both
            // in the player's frame; the player's rotation turns this into a world offset.
            Vector3 randomCoinLocation = new Vector3(UnityEngine.Random.Range(-_CoinDropXRange, _CoinDropXRange), 0f, UnityEngine.Random.Range(0f, _CoinDropZRange));
            Vector3 desiredPosition = playerTransform.position + playerTransform.rotation * randomCoinLocation;
            SpawnCoin(desiredPosition, Quaternion.identity);
            yield return new WaitForSeconds(_TimeBetweenCoinDrops);
        }

        // Waits two drop durations so the last coin has landed before the clouds leave.
        yield return new WaitForSeconds(_CoinDropDuration * 2);
        animation.Play("Cloud Roll Out");
        yield return new WaitForSeconds(_TimeBeforeCoinsDrops);
        Destroy(gameObject);
    }

    private void Update()
    {
        float currentUpdateAmt = _InvCoinDropDuration * Time.deltaTime;
        
        for (int currentCoinIndex = _FirstCoinToUpdateIndex; currentCoinIndex < _CurrentCoinCount; ++currentCoinIndex)
        {
            UpdateDroppingObject(ref _DroppingCoins[currentCoinIndex], currentUpdateAmt);
        }
    }

    /// <summary>
    /// Progress runs from 0 to 1. Crossing _CoinDropRatioAtImpact spawns one pooled impact effect
    /// at ground level, returned after 2 seconds. Height is the curve value scaled between 1 and
    /// _CoinDropHeight, so with the defaults a curve value of 0.5 gives 0.5 * 9 + 1 = 5.5.
    /// </summary>
    private void UpdateDroppingObject(ref DroppingCoin ioDroppingObject, float inUpdateAmount)
    {
        float nextDropRatio = ioDroppingObject.DropRatio + inUpdateAmount;
        if (!ioDroppingObject.HasImpacted && nextDropRatio > _CoinDropRatioAtImpact)
        {
            ioDroppingObject.HasImpacted = true;
            Vector3 impactPos = ioDroppingObject.Position;
            impactPos.y = 0f;
            GameObject impactPart = PoolingManager.Instance.GetObjectFromPool(_CoinDropImpactPrefab, impactPos, Quaternion.identity);
            PoolingManager.Instance.ReturnObjectToPool(impactPart, 2f);
        }

        // Clamps at 1 and advances the first index, which, given landing order, is this coin's own
        // index.
        if (nextDropRatio >= 1f)
        {
            nextDropRatio = 1f;
            ++_FirstCoinToUpdateIndex;
        }

        ioDroppingObject.Position.y = _CoinDropCurve.Evaluate(nextDropRatio) * (_CoinDropHeight - 1f) + 1f;
        // A destroyed transform tests false, so its position is not written.
        if (ioDroppingObject.CoinTransform)
        {
            ioDroppingObject.CoinTransform.transform.position = ioDroppingObject.Position;
        }
        ioDroppingObject.DropRatio = nextDropRatio;
    }

    /// <summary>
    /// The spawn loop calls this exactly _CoinCount times, keeping _CurrentCoinCount within the
    /// array. Any listed prefab may be picked; the coin starts at _CoinDropHeight and goes back to
    /// the pool after _CoinLifetime seconds.
    /// </summary>
    private void SpawnCoin(Vector3 inDesiredPosition, Quaternion inRotation)
    {
        inDesiredPosition.y = _CoinDropHeight;
        int coinIndex = UnityEngine.Random.Range(0, _CoinPrefabs.Count);
        GameObject coinTemplate = _CoinPrefabs[coinIndex];
        GameObject newObject =
            PoolingManager.Instance.GetObjectFromPool(coinTemplate,
            inDesiredPosition,
            inRotation);
        PoolingManager.Instance.ReturnObjectToPool(newObject, _CoinLifetime);
        _DroppingCoins[_CurrentCoinCount++] = new DroppingCoin(newObject.transform);
    }
}
