/*
 * Holds the player's balance of each currency type. For each currency it also keeps markers of the
 * tile count when that currency was last offered and last acquired, plus the time it was last
 * acquired. Banks load from and save to JSON keyed by currency name, and they can be merged,
 * copied, or reset to zero balances. Every lookup goes through GetBankedCurrency, which creates a
 * zero entry for an absent currency, so even reading a balance can add an entry that GetAsJSON
 * later writes out. Collection-based add and subtract and the merge methods raise
 * OnCurrencyChange, while the single-currency add and force methods only refresh GoldString for
 * gold.
 */
#define ALLOW_LOGGING

using UnityEngine;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

public class PlayerBank
{
    public PlayerBank()
    {
        UpdateGoldString();
    }

    /// <summary>
    /// One currency's balance plus the tile markers and acquisition time that PlayerBank uses to
    /// track when the currency was offered and gained; a default instance has all four set to 0.
    /// </summary>
    private class BankedCurrency
    {
        public BankedCurrency()
        {
        }


        /// <summary>
        /// An object node is loaded through JSONUtils. Any other node is read as a bare integer
        /// balance, with both tile markers set to 1 and the acquisition time set to now, so
        /// HasEverReceivedCurrency reports true for it.
        /// </summary>
        public BankedCurrency( JSONNode inNode )
        {
            if( inNode.AsObject != null )
            {
                JSONUtils.LoadFieldsAndPropertiesFromJSON<BankedCurrency>( this, (JSONClass) inNode );
            }
            else
            {
                Value = inNode.AsInt;
                LastTileAcquired = 1;
                LastTileOffered = 1;
                LastSecondsSince1970Acquired = Utils.GetUTCSecondsSince1970();
            }
        }

        public int Value
        {
            get;
            private set;
        }

        public int LastTileAcquired
        {
            get;
            private set;
        }

        public int LastTileOffered
        {
            get;
            private set;
        }

        public int LastSecondsSince1970Acquired
        {
            get;
            private set;
        }


        public JSONClass GetAsJSON()
        {
            JSONClass root = new JSONClass();
            root[ "Value" ] = new JSONData( Value );
            root[ "LastTileAcquired" ] = new JSONData( LastTileAcquired );
            root[ "LastTileOffered" ] = new JSONData( LastTileOffered );
            root[ "LastSecondsSince1970Acquired" ] = new JSONData( LastSecondsSince1970Acquired );
            return( root );
        }


        /// <summary>
        /// Copies the markers but zeroes the balance, so the currency keeps its history without its
        /// amount.
        /// </summary>
        public void InitFromBankedCurrency( BankedCurrency inOtherBC )
        {
            Value = 0;
            LastTileOffered = inOtherBC.LastTileOffered;
            LastTileAcquired = inOtherBC.LastTileAcquired;
            LastSecondsSince1970Acquired = inOtherBC.LastSecondsSince1970Acquired;
        }


        /// <summary>
        /// Merges two histories: each marker keeps the later of the two values and the balances
        /// add. For example, offered markers 5 and 8 with values 10 and 3 give marker 8 and value
        /// 13.
        /// </summary>
        public void AddInBankedCurrency( BankedCurrency inOtherBC )
        {
            LastTileOffered = Mathf.Max( inOtherBC.LastTileOffered, LastTileOffered );
            LastTileAcquired = Mathf.Max( inOtherBC.LastTileAcquired, LastTileAcquired );
            LastSecondsSince1970Acquired = Mathf.Max( inOtherBC.LastSecondsSince1970Acquired, LastSecondsSince1970Acquired );
            Value += inOtherBC.Value;
        }


        public void ForceValue( int inValue )
        {
            Value = inValue;
        }


        /// <summary>
        /// Only a positive gain with a non-negative tile moves the acquisition markers; a zero or
        /// negative amount changes the balance alone.
        /// </summary>
        public void AddValue( int inValue, int inTileAcquired )
        {
            Value += inValue;
            if( inValue > 0 && inTileAcquired >= 0 )
            {
                LastTileAcquired = inTileAcquired;
                LastSecondsSince1970Acquired = Utils.GetUTCSecondsSince1970();
            }
        }

        public void SubtractValue( int inValue )
        {
            Value -= inValue;
        }

        public void RegisteredOffered( int inTileOffered )
        {
            LastTileOffered = inTileOffered;
        }
    }

    /// <summary>
    /// Keys that are not exact, case-sensitive CurrencyType names are skipped when loading.
    /// </summary>
    public PlayerBank( JSONClass inClass )
    {
        foreach( KeyValuePair<string,JSONNode> keyVal in inClass )
        {
            if( System.Enum.IsDefined( typeof( CurrencyType ), keyVal.Key ) )
            {
                CurrencyType cType = (CurrencyType) System.Enum.Parse( typeof( CurrencyType ), keyVal.Key );
                _Table[ cType ] = new BankedCurrency( keyVal.Value );
            }
        }
        // The tile count is not saved, so it resumes from the latest tile marker that was.
        foreach( BankedCurrency bankedCurrency in _Table.Values )
        {
            // For example, one currency with offered 12 and acquired 9 and another with offered 4
            // and acquired 15 resume the count at 15.
            TilesVisitedByUserCount = Mathf.Max( TilesVisitedByUserCount, Mathf.Max( bankedCurrency.LastTileOffered, bankedCurrency.LastTileAcquired ) );
        }

        // Runs after loading so the cheat override values replace the loaded balances, and before
        // UpdateGoldString so the gold text shows the result.
        ApplyCheat();
        UpdateGoldString();
    }

    public event System.Action OnCurrencyChange;

    /// <summary>
    /// Starts from an empty bank and merges this one into it, which copies balances, markers and
    /// tile count; OnCurrencyChange subscribers are not carried over.
    /// </summary>
    public PlayerBank Clone()
    {
        PlayerBank bank = new PlayerBank();
        bank.AddInBank( this );
        return( bank );
    }

    public string GoldString
    {
        get;
        private set;
    }

    public int TilesVisitedByUserCount
    {
        get;
        private set;
    }

    public void IncTilesVisitedByUserCount()
    {
        ++TilesVisitedByUserCount;
    }

    private Dictionary<CurrencyType, BankedCurrency> _Table = new Dictionary<CurrencyType, BankedCurrency>();

    public void AddCurrency( CurrencyCollection inCurrencyCollection )
    {
        int relicCount = RelicCount;
        foreach( KeyValuePair<CurrencyType, int> entry in inCurrencyCollection.Entries )
        {
            CurrencyType currencyType = entry.Key;
            BankedCurrency bankedCurrency = GetBankedCurrency( currencyType );
            int amountToAdd = entry.Value;
            // Each relic amount is clamped between 0 and the room left under MaxRelicCount.
            // relicCount advances inside the loop, so several relic types in one collection share
            // that room: with 28 relics held and two relic entries of 2, the first adds 2 and the
            // second adds 0.
            if(CurrencyCollection.IsRelic(currencyType))
            {
                amountToAdd = Mathf.Clamp(amountToAdd, 0, MaxRelicCount - relicCount);
                relicCount += amountToAdd;
            }
            // Each addition is stamped with the current tile count as its acquisition marker.
            bankedCurrency.AddValue( amountToAdd, TilesVisitedByUserCount );
        }

        UpdateGoldString();
        FireCurrencyChange();
    }

    private void FireCurrencyChange()
    {
        if( OnCurrencyChange != null )
        {
            OnCurrencyChange();
        }
    }

    /// <summary>
    /// With the Hard option, only the collection's Hard amount is deducted; with any other option,
    /// every non-Hard entry is deducted. Balances are not checked here and can drop below zero;
    /// CanAfford with the same option tests the same set of currencies.
    /// </summary>
    public void SubtractCurrency( CurrencyCollection inCurrencyCollection, CurrencyOption inCurrencyOption )
    {
        if( inCurrencyOption == CurrencyOption.Hard )
        {
            BankedCurrency bankedCurrency = GetBankedCurrency( CurrencyType.Hard );
            bankedCurrency.SubtractValue( inCurrencyCollection[ CurrencyType.Hard ] );
        }
        else
        {
            foreach( KeyValuePair<CurrencyType, int> entry in inCurrencyCollection.Entries )
            {
                if( entry.Key != CurrencyType.Hard )
                {
                    BankedCurrency bankedCurrency = GetBankedCurrency( entry.Key );
                    bankedCurrency.SubtractValue( entry.Value );
                }
            }

            // Only this branch can change gold, so only it refreshes GoldString.
            UpdateGoldString();
        }
        FireCurrencyChange();
    }


    public bool CanAfford( CurrencyCollection inCurrencyCollection, CurrencyOption inCurrencyOption )
    {
        // A null collection is logged and treated as unaffordable.
        if( inCurrencyCollection == null )
        {
            NORVEVOCrashlytics.Log("Missing currency collection when seeing if something can be afforded");
            return false;
        }
        
        if( inCurrencyOption == CurrencyOption.Hard )
        {
            return( this[ CurrencyType.Hard ] >= inCurrencyCollection[ CurrencyType.Hard ] );
        }
        else
        {
            // Every non-Hard entry must be covered. Looking up a currency the bank lacks creates
            // it at 0, so any positive price in that currency fails.
            foreach( KeyValuePair<CurrencyType, int> entry in inCurrencyCollection.Entries )
            {
                CurrencyType currentCurrencyType = entry.Key;
                if( ( currentCurrencyType != CurrencyType.Hard ) && ( this[ currentCurrencyType ] < inCurrencyCollection[ currentCurrencyType ] ) )
                {
                    return( false );
                }
            }
        }
        return( true );
    }


    /// <summary>
    /// Keeps the larger tile count and merges in each currency from the other bank, adding balances
    /// and keeping the later markers.
    /// </summary>
    public void AddInBank( PlayerBank inOldBank )
    {
        TilesVisitedByUserCount = Mathf.Max( inOldBank.TilesVisitedByUserCount, TilesVisitedByUserCount );
        foreach( KeyValuePair<CurrencyType, BankedCurrency> entry in inOldBank._Table )
        {
            BankedCurrency bankedCurrency = GetBankedCurrency( entry.Key );
            bankedCurrency.AddInBankedCurrency( entry.Value );
        }
        UpdateGoldString();
        FireCurrencyChange();
    }


    /// <summary>
    /// Takes the other bank's tile count and markers but with zero balances; currencies present
    /// only in this bank keep their balances.
    /// </summary>
    public void InitFromBank( PlayerBank inOriginalBank )
    {
        TilesVisitedByUserCount = inOriginalBank.TilesVisitedByUserCount;
        foreach( KeyValuePair<CurrencyType, BankedCurrency> entry in inOriginalBank._Table )
        {
            BankedCurrency bankedCurrency = GetBankedCurrency( entry.Key );
            bankedCurrency.InitFromBankedCurrency( entry.Value );
        }
        UpdateGoldString();
        FireCurrencyChange();
    }


    private void ApplyCheat()
    {
        if( CheatManager.Instance.ShouldUseCurrencyOverride )
        {
            ForceCurrency( CurrencyType.Rez, CheatManager.Instance.RezCount );
            ForceCurrency( CurrencyType.Hard, CheatManager.Instance.BlingCount );
            ForceCurrency( CurrencyType.Gold, CheatManager.Instance.GoldCount );
            ForceCurrency( CurrencyType.ForestToken, CheatManager.Instance.ForestTokenCount );
            ForceCurrency( CurrencyType.WinterToken, CheatManager.Instance.WinterTokenCount );
            ForceCurrency( CurrencyType.EgyptToken, CheatManager.Instance.EgyptTokenCount );
        }
    }


    /// <summary>
    /// Each currency is stored under its enum name, the key format the JSON constructor accepts.
    /// </summary>
    public JSONClass GetAsJSON()
    {
        JSONClass root = new JSONClass();
        foreach( KeyValuePair<CurrencyType, BankedCurrency> entry in _Table )
        {
            root[ entry.Key.ToString() ] = entry.Value.GetAsJSON();
        }
        return( root );
    }


    /// <summary>
    /// Sets the balance without touching markers or raising OnCurrencyChange.
    /// </summary>
    public void ForceCurrency( CurrencyType inCurrencyType, int inValue )
    {
        BankedCurrency bankedCurrency = GetBankedCurrency( inCurrencyType );
        bankedCurrency.ForceValue( inValue );
        if( inCurrencyType == CurrencyType.Gold )
        {
            GoldString = bankedCurrency.Value.ToString( "n0" );
        }
    }


    /// <summary>
    /// Relic amounts are clamped as in the collection overload: with 29 relics held, asking for 5
    /// adds 1. No OnCurrencyChange is raised.
    /// </summary>
    public void AddCurrency( CurrencyType inCurrencyType, int inToAdd )
    {
        if(CurrencyCollection.IsRelic(inCurrencyType))
        {
            inToAdd = Mathf.Clamp(inToAdd, 0, MaxRelicCount - RelicCount);
        }

        BankedCurrency bankedCurrency = GetBankedCurrency( inCurrencyType );
        bankedCurrency.AddValue( inToAdd, TilesVisitedByUserCount );
        if( inCurrencyType == CurrencyType.Gold )
        {
            GoldString = bankedCurrency.Value.ToString( "n0" );
        }
    }


    public void RegisteredOffered( CurrencyType inCurrencyType )
    {
        BankedCurrency bankedCurrency = GetBankedCurrency( inCurrencyType );
        bankedCurrency.RegisteredOffered( TilesVisitedByUserCount );
    }

    public int GetCurrentValue( CurrencyType inCurrencyType )
    {
        return GetBankedCurrency( inCurrencyType ).Value;
    }


    public int this[ CurrencyType inCurrencyType ]
    {
        get
        {
            return GetBankedCurrency( inCurrencyType ).Value;
        }
    }


    public void GetLastTileOfferedAndAcquired( CurrencyType inCurrencyType, out int outLastTileOffered, out int outLastTileAcquired )
    {
        BankedCurrency bankedCurrency = GetBankedCurrency( inCurrencyType );
        outLastTileOffered = bankedCurrency.LastTileOffered;
        outLastTileAcquired = bankedCurrency.LastTileAcquired;
    }


    /// <summary>
    /// True when the acquired marker is above 0, such as after a positive add at tile 1 or later;
    /// an add at tile 0 leaves it false.
    /// </summary>
    public bool HasEverReceivedCurrency( CurrencyType inCurrencyType )
    {
        BankedCurrency bankedCurrency = GetBankedCurrency( inCurrencyType );
        return( bankedCurrency.LastTileAcquired > 0 );
    }


    public bool HasRelic
    {
        get
        {
            return RelicCount > 0;
        }
    }

    /// <summary>
    /// Sums the balances of every currency type that CurrencyCollection classes as a relic.
    /// </summary>
    public int RelicCount
    {
        get
        {   
            int numOfRelics = 0;

            foreach( KeyValuePair<CurrencyType, BankedCurrency> entry in _Table )
            {
                CurrencyType currencyType = entry.Key;
                
                if(CurrencyCollection.IsRelic(currencyType))
                {
                    BankedCurrency relicBankedCurrency = entry.Value;

                    numOfRelics += relicBankedCurrency.Value;
                }
            }

            return numOfRelics;
        }
    }

    public int MaxRelicCount
    {
        get
        {
            return 30;
        }
    }

    /// <summary>
    /// The "n0" format gives a whole number with the current culture's group separators; for
    /// example, 1234567 becomes 1,234,567 under an English culture.
    /// </summary>
    private void UpdateGoldString()
    {
        GoldString = GetCurrentValue( CurrencyType.Gold ).ToString( "n0" );
    }


    /// <summary>
    /// Creates and stores a zero entry for any currency not yet in the table, so callers never
    /// receive null.
    /// </summary>
    private BankedCurrency GetBankedCurrency( CurrencyType inCurrencyType )
    {
        BankedCurrency bankedCurrency = null;
        if( _Table.TryGetValue( inCurrencyType, out bankedCurrency ) == false )
        {
            bankedCurrency = new BankedCurrency();
            _Table[ inCurrencyType ] = bankedCurrency;
        }
        return( bankedCurrency );
    }

    /// <summary>
    /// Lists each currency as Name:Value followed by a space, for example "Gold:120 Hard:5 ".
    /// </summary>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        foreach( KeyValuePair<CurrencyType, BankedCurrency> entry in _Table )
        {
            builder.Append( entry.Key );
            builder.Append( ':' );
            builder.Append( entry.Value.Value );
            builder.Append( ' ' );
        }
        return( builder.ToString() );
    }

}
