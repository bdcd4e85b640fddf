using System;
using UnityEngine;

/// <summary>
/// The running combo of one throw (or of one explosion, or of one magnet pull): what was hit and
/// the score it earned. Score is paid as it comes in; when the combo ends, the ComboTable entry
/// for its size pays the rest of its multiplier, shows its banner and spawns its reward.
/// </summary>
[Serializable]
public class Combo
{
    private Player _Player;

    /// <summary>
    /// Raw target score received during this combo, before the table multiplier.
    /// </summary>
    private int _Score;

    private int[] _MonsterCountsByType = new int[(int)MonsterType.MAX];

    /// <summary>
    /// Where the bonus popup appears: the last target added.
    /// </summary>
    private Vector3 _LastTargetPosition;

    public int Count { get; private set; }

    public int CoinCount { get; private set; }

    public int CoinValue { get; private set; }

    public int MonsterCount { get; private set; }

    public void Init(Player inPlayer)
    {
        _Player = inPlayer;
        Reset();
    }

    public void Reset()
    {
        Count = 0;
        CoinCount = 0;
        CoinValue = 0;
        MonsterCount = 0;
        _Score = 0;
        Array.Clear(_MonsterCountsByType, 0, _MonsterCountsByType.Length);
    }

    public void AddTarget(PlayerOrAxeTarget inTarget)
    {
        Count++;
        _LastTargetPosition = inTarget.transform.position;
        if (inTarget is Coin)
        {
            CoinCount++;
            CoinValue += inTarget.CoinValue;
        }
        else if (inTarget.IsMonster())
        {
            MonsterCount++;
            _MonsterCountsByType[(int)((Monster)inTarget).MonsterType]++;
        }
    }

    public int GetMonsterCountByType(MonsterType inMonsterType)
    {
        return _MonsterCountsByType[(int)inMonsterType];
    }

    public void ReceiveScore(int inScore)
    {
        _Score += inScore;
        _Player.ReceiveScoreOutsideOfCombo(inScore, true);
    }

    /// <summary>
    /// The player's OnComboEnded (the tutorial) sees every ended combo, even an empty one, and may
    /// veto its reward. A combo that reaches a table entry then pays (ScoreMultiplier - 1) times its
    /// score on top, e.g. 30 points at x3 adds 60, and is reported to the HUD and missions.
    /// </summary>
    public void End()
    {
        if (_Player == null)
        {
            return;
        }
        MaxAxeGame game = MaxAxeGame.Instance;
        ComboTable table = game != null ? game.ComboTable : null;
        int entryIndex = table != null ? table.GetEntryIndex(Count) : -1;
        ComboTable.ComboEntry entry = entryIndex >= 0 ? table.GetEntry(entryIndex) : null;

        bool isRewardAllowed = _Player.OnComboEnded == null || _Player.OnComboEnded(this, entry);

        if (Count > 0)
        {
            _Player.CurrentGameStats.RegisterCombo(this);
            PersistentPlayerData.Instance.RecordCombo(this);
        }

        if (entry != null && isRewardAllowed)
        {
            if (entry.ScoreMultiplier > 1)
            {
                _Player.ReceiveScoreOutsideOfCombo(_Score * (entry.ScoreMultiplier - 1), true);
            }
            if (game.HUD != null)
            {
                game.HUD.ComboDisplay.SetString(entry);
                game.HUD.ComboDisplay.AddScoreBonusPopup(entry, entryIndex, _LastTargetPosition);
            }
            if (entry.Audio != null && UIAudioManager.Instance != null)
            {
                UIAudioManager.Instance.PlayComboAudio(entry.Audio, entryIndex);
            }
            if (entry.ComboRewardPrefab != null)
            {
                // Reward prefabs (golden shower, slime axe, ...) place themselves, mostly on the camera.
                Transform playerTransform = _Player.transform;
                UnityEngine.Object.Instantiate(entry.ComboRewardPrefab, playerTransform.position, playerTransform.rotation);
            }
            MissionEventHandler.Instance.HandleCombo(this, entry);
        }
        Reset();
    }
}
