/*
 * Builds one player level from its JSON config: its name, the XP needed to complete it, an
 * optional currency reward, and the ids of items and events unlocked on completion. Reading the
 * item list also writes into ItemManager's item data, so ItemManager must already hold its items
 * when levels are constructed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;


public class PlayerLevel
{
    public PlayerLevel( JSONClass inLevelNode, int inLevelNum )
    {
        Name = inLevelNode[ "Name" ].Value;
        XPToComplete = inLevelNode[ "XPToComplete" ].AsInt;

        JSONClass currencyJSON = null;
        // Without a "Bank" node, CurrencyCollection stays null.
        if( inLevelNode.TryGetValue( "Bank", out currencyJSON ) == true )
        {
            CurrencyCollection = new CurrencyCollection( currencyJSON );
        }
        
        JSONArray itemsUnlockedJSON = null;
        if( inLevelNode.TryGetValue( "ItemsUnlockedOnCompletion", out itemsUnlockedJSON ) == true )
        {
            foreach( JSONNode itemIdNode in itemsUnlockedJSON )
            {
                string itemId = itemIdNode.Value;
                // The id is kept even when no item matches it.
                _ItemsUnlockedOnCompletion.Add( itemIdNode.Value );
                ItemData item = ItemManager.Instance.GetItemByID( itemId );
                if( item == null )
                {
                    Debug.LogError( "No item with id '" + itemId + "' even though level " + inLevelNum + " is trying to unlock it." );
                }
                else
                {
                    // Items unlocked by completing this level require the next level; for example,
                    // level 3 sets RequiredPlayerLevel to 4.
                    item.RequiredPlayerLevel = inLevelNum + 1;
                }
            }
        }

        JSONArray eventsUnlockedJSON = null;
        if( inLevelNode.TryGetValue( "EventsUnlockedOnCompletion", out eventsUnlockedJSON ) == true )
        {
            foreach( JSONNode itemIdNode in eventsUnlockedJSON )
            {
                string eventID = itemIdNode.Value;
                _EventsUnlockedOnCompletion.Add( eventID );
            }
        }
    }


    public string Name
    {
        get;
        private set;
    }


    public int XPToComplete
    {
        get;
        private set;
    }


    public CurrencyCollection CurrencyCollection
    {
        get;
        private set;
    }


    /// <summary>
    /// Returns the live list, so changes a caller makes persist in this level.
    /// </summary>
    public List<string> ItemsUnlockedOnCompletion
    {
        get
        {
            return _ItemsUnlockedOnCompletion;
        }
    }

    public List<string> EventsUnlockedOnCompletion
    {
        get
        {
            return _EventsUnlockedOnCompletion;
        }
    }


	private List<string> _ItemsUnlockedOnCompletion = new List<string>();
    private List<string> _EventsUnlockedOnCompletion = new List<string>();
}
