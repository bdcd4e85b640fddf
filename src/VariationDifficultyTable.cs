/*
 * A ScriptableObject listing prefab variations. Each lookup returns the entry just before the
 * first one whose value exceeds the given difficulty, so the list must be ascending in that value.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VariationDifficulty
{
    public GameObject Prefab;
    public float DifficultyModifier;
    public float MinDifficultyToAppear;
}

public class VariationDifficultyTable : ScriptableObject
{
    [SerializeField]
    List<VariationDifficulty> _Variations = new List<VariationDifficulty>();

    /// <summary>
    /// Entry 0 is always allowed and an empty list gives -1. Example: minimums 0, 3, 6 at
    /// difficulty 4 give index 1.
    /// </summary>
    public int GetLastIndexAllowedAtDifficulty(float inDifficulty)
    {
        int count = _Variations.Count;
        for (int i=1, iMax=count; i<iMax; ++i)
        {
            VariationDifficulty currentVariation = _Variations[i];
            if (currentVariation.MinDifficultyToAppear > inDifficulty)
            {
                return i - 1;
            }
        }

        return count - 1;
    }

    /// <summary>
    /// Uses the same scan as above, compared on DifficultyModifier.
    /// </summary>
    public int GetVariationIndexByDifficulty(float inDifficulty)
    {
        for (int i = 1; i < _Variations.Count; ++i)
        {
            if (_Variations[i].DifficultyModifier > inDifficulty)
            {
                return i - 1;
            }
        }

        return _Variations.Count - 1;
    }

    public VariationDifficulty GetVariationByIndex(int inIndex)
    {
        return _Variations[inIndex];
    }

    public VariationDifficulty GetFirstEntry()
    {
        return _Variations.Count > 0 ? _Variations[0] : null;
    }
}
