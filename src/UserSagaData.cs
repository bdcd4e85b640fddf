/*
 * Keeps the player's best result on each saga level, keyed by level id, and serializes it as a
 * JSON object mapping id to a per-level record. RecordSagaLevelData merges a new result with the
 * stored one, keeping the higher score and the higher star count separately. GetLevelData falls
 * back to a shared empty record for levels with no entry.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class UserSagaData
{
    public UserSagaData()
    {
    }


    public UserSagaData( JSONClass inJSON )
    {
        _LevelData = new Dictionary<string, UserSagaLevelData>();
        foreach( KeyValuePair<string, JSONNode> keyVal in inJSON )
        {
            _LevelData[ keyVal.Key ] = new UserSagaLevelData( keyVal.Value.AsObject );
        }
    }


    public JSONClass GetAsJSON()
    {
        JSONClass root = new JSONClass();
        foreach( KeyValuePair<string, UserSagaLevelData> keyVal in _LevelData )
        {
            root[ keyVal.Key ] = keyVal.Value.GetAsJSON();
        }
        return( root );
    }


    public UserSagaLevelData GetLevelData( string inSagaLevelId )
    {
        UserSagaLevelData sagaLevelData;
        if( _LevelData.TryGetValue( inSagaLevelId, out sagaLevelData ) )
        {
            return( sagaLevelData );
        }
        // The same zero-valued instance is returned for every unknown id, so setting HighScore or
        // StarCount on it changes what all unknown ids return.
        return( _NoData );
    }


    public UserSagaLevelData RecordSagaLevelData( string inSagaLevelId, UserSagaLevelData inSagaLevelData )
    {
        UserSagaLevelData oldEntry = GetLevelData( inSagaLevelId );
        // Each field takes its own maximum; for example, a stored 500 with 2 stars and a new 300
        // with 3 stars give 500 with 3 stars.
        UserSagaLevelData newEntry = new UserSagaLevelData( Mathf.Max( oldEntry.HighScore, inSagaLevelData.HighScore ),
                                                            Mathf.Max( oldEntry.StarCount, inSagaLevelData.StarCount ) );
        // A new object replaces the entry, so records returned earlier are not updated.
        _LevelData[ inSagaLevelId ] = newEntry;
        return( newEntry );
    }


    private Dictionary<string, UserSagaLevelData> _LevelData = new Dictionary<string, UserSagaLevelData>();
    private UserSagaLevelData _NoData = new UserSagaLevelData();
}

public class UserSagaLevelData
{
    public UserSagaLevelData( JSONClass inJSON )
    {
        JSONUtils.LoadFieldsAndPropertiesFromJSON<UserSagaLevelData>( this, inJSON );
    }


    public UserSagaLevelData()
    {
    }


    public UserSagaLevelData( float inHighScore, int inStarCount )
    {
        _HighScore = inHighScore;
        _StarCount = inStarCount;
    }

    public float HighScore
    {
        get
        {
            return( _HighScore );
        }
        set
        {
            _HighScore = value;
        }
    }


    public int StarCount
    {
        get
        {
            return( _StarCount );
        }
        set
        {
            _StarCount = value;
        }
    }

    public bool HasBeaten
    {
        get
        {
            // Any positive high score counts as beaten; the star count is not consulted.
            return( _HighScore > 0.0f );
        }
    }

    public JSONClass GetAsJSON()
    {
        JSONClass root = new JSONClass();
        // Both values are written as strings rather than numbers.
        root[ "HighScore" ] = _HighScore.ToString();
        root[ "StarCount" ] = _StarCount.ToString();
        return( root );
    }

    private int _StarCount;
    private float _HighScore;
}
