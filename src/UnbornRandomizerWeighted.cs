/*
 * Picks one prefab at random with a chance proportional to its weight, using running totals of the
 * weights that are computed once and kept on the entries.
 */
using UnityEngine;

public class UnbornRandomizerWeighted : UnbornRandomizer
{
    [SerializeField] private WeightedSpawn[] _WeightedSpawns;
    private float _CachedWeightedSumInternal = 0;

    private float CachedWeightSum
    {
        get
        {
            // Caps are cumulative: weights 1 and 3 give caps 1 and 4 and a sum of 4. A sum of zero
            // counts as not yet computed, so all-zero weights are summed again on every call, and
            // weight changes after the first sum are not seen.
            if (_CachedWeightedSumInternal == 0)
            {
                float sum = 0;
                for (int i = 0, count = _WeightedSpawns.Length; i < count; ++i)
                {
                    WeightedSpawn curSpawn = _WeightedSpawns[i];
                    sum += curSpawn.Weight;
                    curSpawn.CachedCap = sum;
                }
                _CachedWeightedSumInternal = sum;
            }

            return _CachedWeightedSumInternal;
        }
    }

    public override GameObject PickPrefab()
    {
        float totalWeight = CachedWeightSum;

        float randomNumber = Random.Range(0.0f, totalWeight);
        for (int i = 0, count = _WeightedSpawns.Length; i < count; ++i)
        {
            WeightedSpawn curSpawn = _WeightedSpawns[i];

            // With caps 1 and 4, a roll of 0.7 picks the first entry and 2.5 the second;
            // Random.Range can return the total itself, which the <= still catches.
            if (randomNumber <= curSpawn.CachedCap)
            {
                return curSpawn.Prefab;
            }
        }

        Debug.LogError("Somehow pick prfab returned null with a random number of " + randomNumber + " and cached weight sum " + totalWeight);
        return null;
    }

    [System.Serializable]
    class WeightedSpawn
    {
        public GameObject Prefab;
        public float Weight = 1;

        public float CachedCap { get; set; } // I'm the kind of guy who uses auto-properties for internal use.
    }

}
