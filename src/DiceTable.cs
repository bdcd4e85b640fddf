using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DiceTable serves as a database for rewards you can gain from dice.
/// </summary>
public class DiceTable : ScriptableObject
{
    /// <summary>
    /// Holds database rewards that come from rolling dice
    /// </summary>
    public enum RewardType
    {
        Gold,
        DiceTokens,
        Resurrection,
        Score,
        Blingonite,
    }

    /// <summary>
    /// Holds properties for a single dicetable entry
    /// </summary>
    [System.Serializable]
    public class DiceTableEntry
    {
        /// <summary>
        /// The name of the entry.
        /// </summary>
        public string Name;
        /// <summary>
        /// The type of the entry.
        /// </summary>
        public RewardType RewardType;
        /// <summary>
        /// The value of the entry.
        /// </summary>
        public int Value;
        /// <summary>
        /// The material that represents this table entry.
        /// </summary>
        public Material Material;
        /// <summary>
        /// Weights the chance for this entry to occur; only used when more than one exist in the given DiceTable.
        /// </summary>
        public float Weight = 1f;

        /// <summary>
        /// Retrieves the proper description for this table entry
        /// </summary>
        public string Description
        {
            get
            {
                // The bracketed hex prefix is a colour tag for the rendering text system; only the
                // text part goes through localization.
                switch (RewardType)
                {
                    case RewardType.Gold:
                        return string.Format("[FFD600]" + LM.Localize("{0} Gold"), Value);
                    case RewardType.DiceTokens:
                        return string.Format("[FF6600]" + LM.Localize("{0} Rolls"), Value);
                    case RewardType.Resurrection:
                        return "[FF0000]" + LM.Localize("Rise from your grave!");
                    case RewardType.Score:
                        return string.Format("[001EFF]" + LM.Localize("{0} Points!"), Value);
                    case RewardType.Blingonite:
                        // Here only the word is localized, and the number is placed in front of it
                        // without a localized pattern.
                        return string.Format("[FF00FF]{0} {1}", Value, LM.Localize("Blingonite"));
                    default:
                        return string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// A sum of all the table weights.
    /// </summary>
    public float GetTotalRewardWeight()
    {
        float totalWeight = 0f;
        foreach (DiceTableEntry entry in _Entries)
        {
            totalWeight += entry.Weight;
        }
        return totalWeight;
    }

    /// <summary>
    /// Returns the first instance of an entry with the given name.
    /// </summary>
    public DiceTableEntry GetEntryByName(string inName)
    {
        foreach (DiceTableEntry entry in _Entries)
        {
            if (entry.Name == inName)
            {
                return entry;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets a random entry in this table.
    /// </summary>
    public DiceTableEntry GetRandomEntry()
    {
        // Two-step chance: first step chooses whether or not the user will win anything...
        if (Random.Range(0f, 1f) <= _ChanceOfAnyReward)
        {
            // ...and second step chooses which reward to award.
            float totalRewardWeight = GetTotalRewardWeight();
            float randomValue = Random.Range(0f, totalRewardWeight);
            float iteratedWeightScore = 0f;
            // This iterates over all of the dice table entries...
            foreach (DiceTableEntry entry in _Entries)
            {
                // ...but it advances more quickly over the larger weighted entries, thus
                // making it more likely to return a higher weighted value at random!
                float nextWeightScore = iteratedWeightScore + entry.Weight;
                // Weights 1, 3 with a draw of 2.0: the first total is 1, which is not above 2, so
                // the second entry (total 4) is returned.
                if (nextWeightScore > randomValue)
                {
                    return entry;
                }
                iteratedWeightScore = nextWeightScore;
            }
        }

        // Also reached if every weight is zero and the draw lands exactly on the total.
        return null;
    }

    /// <summary>
    /// Gets the entry in the table given the specific index.
    /// </summary>
    public DiceTableEntry GetEntryByIndex(int inIndex)
    {
        return _Entries[inIndex];
    }

    [SerializeField]
    private float					_ChanceOfAnyReward = 0.5f;

    [SerializeField]
    private List<DiceTableEntry>	_Entries = new List<DiceTableEntry>();

    public int					Count
    {
        get
        {
            return _Entries.Count;
        }
    }
}
