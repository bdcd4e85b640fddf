/*
 * Maps name strings onto game enums. EnumParseStringTemplate parses a string into any enum type.
 * GetAppropriateEnumForValue finds which of several enum types defines a name and returns that
 * category as a TypeList. GetEnumValueFromStringAndType takes such a category plus the name and
 * returns the enum's integer value.
 */
using UnityEngine;

public static class EnumUtils
{
    #region Enum Parse
    /// <summary>
    /// Wraps Enum.Parse, so a name not in T, or a null or empty string, throws rather than giving a
    /// default. With inIgnoreCase true, a name that differs only in letter case still matches.
    /// </summary>
    public static T EnumParseStringTemplate<T>( string inString, bool inIgnoreCase )
    {
        T returnValue = (T)System.Enum.Parse( typeof( T ), inString, inIgnoreCase );

        return returnValue;
    }
    #endregion

    #region Enum Utilities
    /// <summary>
    /// The enums are checked in a fixed order and the first one that defines inValue wins, so a
    /// name present in two of them resolves to the earlier one (MonsterType before ProjectileType,
    /// and so on). Enum.IsDefined with a string is case-sensitive. "Damage" is matched literally
    /// rather than looked up in any enum, and anything unmatched gives TypeList.Invalid.
    /// </summary>
    public static TypeList GetAppropriateEnumForValue( string inValue )
    {
        if( System.Enum.IsDefined( typeof( MonsterType ), inValue ) )
        {
            return TypeList.Monster;
        }
        else if( System.Enum.IsDefined( typeof( ProjectileType ), inValue ) )
        {
            return TypeList.Projectile;
        }
        else if( System.Enum.IsDefined( typeof( CoinType ), inValue ) )
        {
            return TypeList.Coin;
        }
        else if( System.Enum.IsDefined( typeof( FoodType ), inValue ) )
        {
            return TypeList.Food;
        }
        else if( System.Enum.IsDefined( typeof( RockType ), inValue ) )
        {
            return TypeList.Rock;
        }
        else if( System.Enum.IsDefined( typeof( BushType ), inValue ) )
        {
            return TypeList.Bush;
        }
        else if( System.Enum.IsDefined( typeof( CrateType ), inValue ) )
        {
            return TypeList.Crate;
        }
        else if( System.Enum.IsDefined( typeof( CurrencyType ), inValue ) )
        {
            return TypeList.Currency;
        }
        else if( System.Enum.IsDefined( typeof( MiscType ), inValue ) )
        {
            return TypeList.Misc;
        }
        else if( inValue == "Damage" )
        {
            return TypeList.Damage;
        }

        return TypeList.Invalid;
    }

    /// <summary>
    /// Only the Monster, Projectile, Coin, Food, Bush and Rock categories are converted; any other
    /// category leaves the result at -1. Parsing ignores case, and a name not in the chosen enum
    /// throws inside EnumParseStringTemplate.
    /// </summary>
    public static int GetEnumValueFromStringAndType( TypeList inType, string inValue )
    {
        int value = -1;

        switch( inType )
        {
            case TypeList.Monster:
                value = (int)EnumParseStringTemplate<MonsterType>( inValue, true );
                break;
            case TypeList.Projectile:
                value = (int)EnumParseStringTemplate<ProjectileType>( inValue, true );
                break;
            case TypeList.Coin:
                value = (int)EnumParseStringTemplate<CoinType>( inValue, true );
                break;
            case TypeList.Food:
                value = (int)EnumParseStringTemplate<FoodType>( inValue, true );
                break;
            case TypeList.Bush:
                value = (int)EnumParseStringTemplate<BushType>( inValue, true );
                break;
            case TypeList.Rock:
                value = (int)EnumParseStringTemplate<RockType>( inValue, true );
                break;
        }

        return value;
    }
    #endregion // Enum Utilities
}
