using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// ComboTable lists the combo sizes that earn a bonus, weakest first. A combo takes the last entry
/// whose MinCount it reaches, so with entries at 2, 3 and 5 a 4-hit combo takes the one at 3.
/// </summary>
public class ComboTable : ScriptableObject
{
    /// <summary>
    /// Holds what one combo size earns and how it is shown
    /// </summary>
    [System.Serializable]
    public class ComboEntry
    {
        /// <summary>
        /// Localization key of the banner text; also the target of Skill missions.
        /// </summary>
        public string Description;
        /// <summary>
        /// The smallest combo count that reaches this entry.
        /// </summary>
        public int MinCount = 2;
        /// <summary>
        /// The combo's score is paid this many times in all.
        /// </summary>
        public int ScoreMultiplier = 1;
        public Color Color = Color.white;
        /// <summary>
        /// Size of the bonus popup, where 72 is the size it was rendered at.
        /// </summary>
        public int FontSize = 72;
        public float ShakeScale = 1f;
        public AudioClip Audio;
        /// <summary>
        /// Spawned when the combo ends (golden shower, slime axe ...); may be empty.
        /// </summary>
        public GameObject ComboRewardPrefab;
    }

    [SerializeField]
    private List<ComboEntry> _Entries = new List<ComboEntry>();

    private string _AllSpecialDescriptions;

    public int Count
    {
        get { return _Entries.Count; }
    }

    public ComboEntry GetEntry(int inIndex)
    {
        return _Entries[inIndex];
    }

    /// <summary>
    /// Index of the entry a combo of this size reaches, or -1 when it reaches none.
    /// </summary>
    public int GetEntryIndex(int inComboCount)
    {
        int foundIndex = -1;
        for (int i = 0, count = _Entries.Count; i < count; i++)
        {
            if (inComboCount >= _Entries[i].MinCount)
            {
                foundIndex = i;
            }
        }
        return foundIndex;
    }

    /// <summary>
    /// The localized banners of the entries that spawn a reward, run together, so their glyphs can
    /// be put in the font texture up front.
    /// </summary>
    public string AllSpecialDescriptions
    {
        get
        {
            if (_AllSpecialDescriptions == null)
            {
                StringBuilder builder = new StringBuilder();
                foreach (ComboEntry entry in _Entries)
                {
                    if (entry.ComboRewardPrefab != null)
                    {
                        builder.Append(LM.Localize(entry.Description));
                    }
                }
                _AllSpecialDescriptions = builder.ToString();
            }
            return _AllSpecialDescriptions;
        }
    }
}
