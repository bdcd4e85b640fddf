/*
 * Records, for each user and message type, the UTC seconds-since-1970 time a message was last
 * sent, and round-trips that record through JSON as a flat object mapping key to time.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class SentMessageTracker
{
    public SentMessageTracker()
    {
    }


    public SentMessageTracker( JSONClass inJSON )
    {
        foreach( KeyValuePair<string,JSONNode> keyVal in inJSON )
        {
            _IDAndTypeToTimeOfLastMessageMap[ keyVal.Key ] = keyVal.Value.AsInt;
        }
    }


    /// <summary>
    /// The key is the user id followed directly by the message type's enum name, with no separator.
    /// </summary>
    private string MakeKey( string inUserID, SocialMessage.MessageType inMessageType )
    {
        return( inUserID + inMessageType.ToString() );
    }


    public int GetTimeOfLastSentMessageToUser( string inUserID, SocialMessage.MessageType inMessageType )
    {
        string key = MakeKey( inUserID, inMessageType );
        // A pair that was never messaged reads as time 0.
        int timeOfLastMessage = 0;
        _IDAndTypeToTimeOfLastMessageMap.TryGetValue( key, out timeOfLastMessage );
        return( timeOfLastMessage );
    }


    public void RememberMessagingUser( string inUserId, SocialMessage.MessageType inType )
    {
        string key = MakeKey( inUserId, inType );
        // Overwrites any earlier time, so only the latest send is kept.
        _IDAndTypeToTimeOfLastMessageMap[ key ] = Utils.GetUTCSecondsSince1970();
    }

    public JSONClass GetAsJSON()
    {
        JSONClass jsonClass = new JSONClass();
        foreach( KeyValuePair<string,int> entry in _IDAndTypeToTimeOfLastMessageMap )
        {
            jsonClass[ entry.Key ] = new JSONData( entry.Value );
        }
        return( jsonClass );
    }


    private Dictionary<string, int> _IDAndTypeToTimeOfLastMessageMap = new Dictionary<string, int>();
}
