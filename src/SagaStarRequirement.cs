/*
 * One condition for earning a star, loaded from a JSON node. GetSourceValue picks the player
 * figure that matches RequirementType. IsSatisfied then compares it with TargetValue: at least the
 * target for score, gold, kills and combos, and at most the target for received damage. ComboType
 * and ComboSize are views over RequirementSubType and RequirementSubValue.
 */
using SimpleJSON;

using UnityEngine;

public class SagaStarRequirement
{
    public SagaStarRequirement(JSONNode inNode)
    {
        JSONUtils.LoadFieldsAndPropertiesFromJSON<SagaStarRequirement>(this, inNode.AsObject);
    }

    public StarRequirementType RequirementType
    {
        get;
        private set;
    }

    public int RequirementSubType
    {
        get;
        private set;
    }

    public int RequirementSubValue
    {
        get;
        private set;
    }

    public float TargetValue
    {
        get;
        private set;
    }

    public ComboType ComboType
    {
        get
        {
            // The int is cast straight to the enum, so setting ComboType rewrites
            // RequirementSubType and the reverse. Kill requirements read the same value as part of
            // a record hash.
            return (ComboType)RequirementSubType;
        }
        set
        {
            RequirementSubType = (int)value;
        }
    }

    public int ComboSize
    {
        get
        {
            return RequirementSubValue;
        }
        set
        {
            RequirementSubValue = value;
        }
    }

    public float GetSourceValue(Player inPlayer)
    {
        switch (RequirementType)
        {
            case StarRequirementType.Score:
                return inPlayer.Score;
            case StarRequirementType.Gold:
                return inPlayer.CurrencyBank.GetCurrentValue(CurrencyType.Gold);
            case StarRequirementType.Kill:
                // The kill count comes from the permanent record, keyed by a hash of MaxWalk, the
                // Monster list and RequirementSubType.
                return inPlayer.PermaRecord.GetValue(TypeHasher.GetHash(MiniGameType.MaxWalk, TypeList.Monster, RequirementSubType));
            case StarRequirementType.Combo:
                return inPlayer.CurrentGameStats.GetComboCountAboveSizeByType(ComboSize, ComboType);
            case StarRequirementType.ReceivedDamage:
                return inPlayer.CurrentGameStats.ReceivedDamage;
        }
        // Requirement types not listed above report 0.
        return 0f;
    }

    public bool IsSatisfied(Player inPlayer)
    {
        var value = GetSourceValue(inPlayer);
        switch (RequirementType)
        {
            case StarRequirementType.Score:
            case StarRequirementType.Kill:
            case StarRequirementType.Combo:
            case StarRequirementType.Gold:
                return value >= TargetValue;
            case StarRequirementType.ReceivedDamage:
                // Damage is an upper bound. With a TargetValue of 0, taking 0 damage passes and
                // taking 5 fails.
                return value <= TargetValue;
        }
        // Unlisted types are never satisfied.
        return false;
    }

    public override string ToString()
    {
        switch (RequirementType)
        {
            case StarRequirementType.Score:
                // "n0" groups thousands and drops decimals, so a float target of 12500 prints as
                // 12,500 under an English culture.
                return string.Format("Beat {0:n0} points", TargetValue);
            case StarRequirementType.Gold:
                return string.Format("Collect at least {0:n0} gold", TargetValue);
            case StarRequirementType.ReceivedDamage:
                // Only an exact 0 target gets the "no damage" wording.
                return TargetValue == 0 ? "Receive no damage" : string.Format("Receive less than or equal to {0:n0} damage", TargetValue);
            case StarRequirementType.Combo:
                switch (ComboType)
                {
                    case ComboType.Count:
                        return string.Format("Make {0:n0} combos of {1:n0} or more targets", TargetValue, ComboSize);
                    case ComboType.CoinCount:
                        return string.Format("Make {0:n0} combos of {1:n0} or more coins", TargetValue, ComboSize);
                    case ComboType.MonsterCount:
                        return string.Format("Make {0:n0} combos of {1:n0} or more monsters", TargetValue, ComboSize);
                }
                // A combo type not listed falls through to the generic text below.
                break;
        }
        return "Do Something Unknown!";
    }
}
