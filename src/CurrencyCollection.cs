using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// An amount per CurrencyType: a price, a reward, or a balance minus a price. Read from a JSON
/// object keyed by currency name, e.g. {"Gold": 250, "ForestToken": 2}; keys that are not a
/// CurrencyType name are skipped. A currency that is not in the collection reads as 0.
/// Enumerating gives the entries in the order they were added.
/// </summary>
public class CurrencyCollection : IEnumerable<KeyValuePair<CurrencyType, int>>
{
    private Dictionary<CurrencyType, int> _Table = new Dictionary<CurrencyType, int>();

    public CurrencyCollection()
    {
    }

    /// <summary>
    /// A null node gives an empty collection.
    /// </summary>
    public CurrencyCollection( JSONClass inClass )
    {
        if( inClass == null )
        {
            return;
        }

        foreach( KeyValuePair<string, JSONNode> keyVal in inClass )
        {
            if( System.Enum.IsDefined( typeof( CurrencyType ), keyVal.Key ) )
            {
                CurrencyType cType = (CurrencyType) System.Enum.Parse( typeof( CurrencyType ), keyVal.Key );
                _Table[ cType ] = keyVal.Value.AsInt;
            }
        }
    }

    public int this[ CurrencyType inCurrencyType ]
    {
        get
        {
            int value = 0;
            _Table.TryGetValue( inCurrencyType, out value );
            return value;
        }
    }

    public int GetCurrentValue( CurrencyType inCurrencyType )
    {
        return this[ inCurrencyType ];
    }

    public IEnumerable<KeyValuePair<CurrencyType, int>> Entries
    {
        get { return _Table; }
    }

    public int Count
    {
        get { return _Table.Count; }
    }

    /// <summary>
    /// Entries other than Hard.
    /// </summary>
    public int SoftCurrencyTypeCount
    {
        get
        {
            int count = 0;
            foreach( CurrencyType currencyType in _Table.Keys )
            {
                if( currencyType != CurrencyType.Hard )
                {
                    ++count;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// The currency with the largest amount; the first one added wins a tie. Gold for an empty
    /// collection.
    /// </summary>
    public CurrencyType DominantCurrencyType
    {
        get
        {
            CurrencyType dominant = CurrencyType.Gold;
            int largest = int.MinValue;
            foreach( KeyValuePair<CurrencyType, int> entry in _Table )
            {
                if( entry.Value > largest )
                {
                    largest = entry.Value;
                    dominant = entry.Key;
                }
            }
            return dominant;
        }
    }

    public static bool IsRelic( CurrencyType inCurrencyType )
    {
        return inCurrencyType == CurrencyType.ForestToken
            || inCurrencyType == CurrencyType.WinterToken
            || inCurrencyType == CurrencyType.EgyptToken;
    }

    /// <summary>
    /// Gives a price with no Hard amount its Hard price, at the rates the currency conversion uses:
    /// gold at GoldPerHard (at least 1 Hard) and relics at HardPerCollectable each. For example, 320
    /// gold and 2 relics at 100 and 5 cost 3 + 10 = 13 Hard. Other currencies add nothing, and a
    /// price with nothing to convert gets no Hard entry.
    /// </summary>
    public void AutoCalculateHardCost()
    {
        if( _Table.ContainsKey( CurrencyType.Hard ) )
        {
            return;
        }

        int hardCost = 0;
        bool hasConvertibleCost = false;
        foreach( KeyValuePair<CurrencyType, int> entry in _Table )
        {
            if( entry.Value <= 0 )
            {
                continue;
            }
            if( entry.Key == CurrencyType.Gold )
            {
                int goldPerHard = Mathf.Max( 1, TuningVariables.Instance.GoldPerHard );
                hardCost += Mathf.Max( 1, Mathf.RoundToInt( entry.Value / (float) goldPerHard ) );
                hasConvertibleCost = true;
            }
            else if( IsRelic( entry.Key ) )
            {
                hardCost += TuningVariables.Instance.HardPerCollectable * entry.Value;
                hasConvertibleCost = true;
            }
        }

        if( hasConvertibleCost )
        {
            _Table[ CurrencyType.Hard ] = hardCost;
        }
    }

    /// <summary>
    /// A store may override how much a currency pack gives: the pack's dominant currency takes the
    /// new amount. An empty collection stays empty.
    /// </summary>
    public void UpdateExistingValue( int inValue )
    {
        if( _Table.Count > 0 )
        {
            _Table[ DominantCurrencyType ] = inValue;
        }
    }

    public IEnumerator<KeyValuePair<CurrencyType, int>> GetEnumerator()
    {
        return _Table.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// The balance left after paying inCost, per currency of the price; a shortfall is negative.
    /// For example, 120 gold minus a price of 200 gold gives Gold -80.
    /// </summary>
    public static CurrencyCollection operator -( PlayerBank inBank, CurrencyCollection inCost )
    {
        CurrencyCollection difference = new CurrencyCollection();
        foreach( KeyValuePair<CurrencyType, int> entry in inCost._Table )
        {
            difference._Table[ entry.Key ] = inBank[ entry.Key ] - entry.Value;
        }
        return difference;
    }

    public static CurrencyCollection operator *( CurrencyCollection inCollection, int inMultiplier )
    {
        CurrencyCollection product = new CurrencyCollection();
        foreach( KeyValuePair<CurrencyType, int> entry in inCollection._Table )
        {
            product._Table[ entry.Key ] = entry.Value * inMultiplier;
        }
        return product;
    }
}
