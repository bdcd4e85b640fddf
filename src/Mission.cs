/*
 * Builds a mission definition from a JSON object and holds its settings plus a list of objectives,
 * each parsed from its own JSON object. The Mission constructor fills properties by reflection,
 * matching JSON keys to property names, and hands each entry of the "Objectives" array to the
 * Objective constructor. Each Objective loads its fields from JSON, then turns its Target string
 * into a TypeList category and a single typed enum value that the event handlers compare against
 * game objects. IsComplete compares a tracked number to the objective's Goal using the configured
 * comparison.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class Mission
{
    /// <summary>
    /// Difficulty and the index come from the caller, not from the JSON. A key that names no public
    /// property of Mission and is not "Objectives" is ignored. Objectives are appended in array
    /// order, which fixes the index each one keeps for the rest of the game.
    /// </summary>
    public Mission( SimpleJSON.JSONClass inClass, MissionDifficulty inDifficulty, int inIndexInDifficulty )
    {
        Difficulty = inDifficulty;
        IndexInDifficulty = inIndexInDifficulty;

        foreach( var kvp in inClass )
        {
            System.Reflection.PropertyInfo prop = typeof( Mission ).GetProperty( kvp.Key );

            if( prop != null )
            {
                // A property the shared helper reports it did not set falls through to the type-
                // and key-specific cases below.
                bool isGenericType = JSONUtils.SetClassPropertyFromJSONNode<Mission>( this, prop, kvp.Value );

                if( !isGenericType )
                {
                    if( prop.PropertyType == typeof( Texture ) )
                    {
                        // The JSON string is used as a Resources path. Resources.Load returns null
                        // when nothing is found there, which leaves Icon null.
                        Icon = (Texture)Resources.Load( kvp.Value, typeof( Texture ) );
                    }
                    else if( kvp.Key == "EventsToFavor" )
                    {
                        EventsToFavor = JSONUtils.MakeStringListFromJSONArray( kvp.Value.AsArray );
                    }
                }
            }
            else if( kvp.Key == "Objectives" )
            {
                var objectiveList = kvp.Value.AsArray;
                // The foreach casts each array element to JSONClass, so an element of another node
                // type throws here.
                foreach( SimpleJSON.JSONClass objectiveClass in objectiveList )
                {
                    _ObjectiveList.Add( new Objective( objectiveClass ) );
                }
            }
        }
    }

    public string ID
    {
        get;
        private set;
    }

    public Texture Icon
    {
        get;
        private set;
    }

    public string Description
    {
        get;
        private set;
    }

    public int Goal
    {
        get;
        private set;
    }

    public bool Cumulative
    {
        get;
        private set;
    }

    public int Cost
    {
        get;
        private set;
    }

    public int DayOfActivation
    {
        get;
        set;
    }

    public MissionDifficulty Difficulty
    {
        get;
        private set;
    }

    public int IndexInDifficulty
    {
        get;
        private set;
    }

    public List<string> EventsToFavor
    {
        get;
        private set;
    }

    /// <summary>
    /// Derived from Difficulty's underlying number: a difficulty whose value is 0 gives 1, and
    /// value 2 gives 3.
    /// </summary>
    public int Value
    {
        get
        {
            return (int)Difficulty + 1;
        }
    }

    public List<Objective> ObjectiveList
    {
        get
        {
            return _ObjectiveList;
        }
    }

    /// <summary>
    /// Backing list for ObjectiveList; the constructor appends to it.
    /// </summary>
    public List<Objective> _ObjectiveList = new List<Objective>();

    public class Objective
    {
        public enum ObjectiveType
        {
            Kill,
            Distance,
            Skill,
            Collection,
            Avoid,
            Combo,
            Death
        }

        public Objective( SimpleJSON.JSONClass inDetails )
        {
            JSONUtils.LoadFieldsAndPropertiesFromJSON<Objective>( this, inDetails );

            // Skill, Distance and Combo objectives keep Target as a free-form key that the
            // handlers compare as a string. Only the other types resolve it into an enum.
            if( Type != ObjectiveType.Skill &&
                Type != ObjectiveType.Distance &&
                Type != ObjectiveType.Combo )
            {
                TypeList tl = EnumUtils.GetAppropriateEnumForValue( Target );
                if( tl == TypeList.Invalid )
                {
                    // Debug.Break pauses the editor, but the constructor carries on and stores
                    // TypeList.Invalid as TargetType.
                    Debug.LogError( "Invalid Target Type " + Target + " in objective type " + Type );
                    Debug.Break();
                }

                TargetType = tl;
                // Every typed field is first set to MAX, so only the field matching the category
                // holds a real value. Categories with no case below (Crate, Currency, Misc,
                // Damage, Invalid) leave all of them at MAX.
                MonsterType = MonsterType.MAX;
                BushType = BushType.MAX;
                ProjectileType = ProjectileType.MAX;
                FoodType = FoodType.MAX;
                CoinType = CoinType.MAX;
                RockType = RockType.MAX;

                switch( tl )
                {
                    case TypeList.Monster:
                        MonsterType = EnumUtils.EnumParseStringTemplate<MonsterType>( Target, true );
                        break;
                    case TypeList.Bush:
                        BushType = EnumUtils.EnumParseStringTemplate<BushType>( Target, true );
                        break;
                    case TypeList.Projectile:
                        ProjectileType = EnumUtils.EnumParseStringTemplate<ProjectileType>( Target, true );
                        break;
                    case TypeList.Food:
                        FoodType = EnumUtils.EnumParseStringTemplate<FoodType>( Target, true );
                        break;
                    case TypeList.Coin:
                        CoinType = EnumUtils.EnumParseStringTemplate<CoinType>( Target, true );
                        break;
                    case TypeList.Rock:
                        RockType = EnumUtils.EnumParseStringTemplate<RockType>( Target, true );
                        break;
                }
            }
        }

        public enum ComparisonOperator
        {
            GreaterThan,
            LessThan,
            EqualTo,
            GreaterThanOrEqualTo,
            LessThanOrEqualTo
        }

        public TypeList TargetType
        {
            get;
            private set;
        }

        public string Target
        {
            get;
            private set;
        }

        public MiniGameType MiniGameType
        {
            get;
            private set;
        }

        public ComparisonOperator Comparison
        {
            get;
            private set;
        }

        public int Goal
        {
            get;
            private set;
        }

        public ObjectiveType Type
        {
            get;
            private set;
        }

        public MonsterType MonsterType
        {
            get;
            private set;
        }

        public BushType BushType
        {
            get;
            private set;
        }

        public ProjectileType ProjectileType
        {
            get;
            private set;
        }

        public FoodType FoodType
        {
            get;
            private set;
        }

        public CoinType CoinType
        {
            get;
            private set;
        }

        public RockType RockType
        {
            get;
            private set;
        }

        /// <summary>
        /// Compares inValue against Goal with the configured operator. For Goal 10, a value of 10
        /// completes GreaterThanOrEqualTo and EqualTo but not GreaterThan. An operator outside the
        /// enum's members returns false.
        /// </summary>
        public bool IsComplete( int inValue )
        {
            switch( Comparison )
            {
                case ComparisonOperator.GreaterThan:
                    return inValue > Goal;

                case ComparisonOperator.LessThan:
                    return inValue < Goal;

                case ComparisonOperator.EqualTo:
                    return inValue == Goal;

                case ComparisonOperator.GreaterThanOrEqualTo:
                    return inValue >= Goal;

                case ComparisonOperator.LessThanOrEqualTo:
                    return inValue <= Goal;

                default:
                    return false;
            }
        }
    }
}
