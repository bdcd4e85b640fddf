/*
 * Routes gameplay events into progress on the player's active missions and reports missions that
 * become complete. HandleNewGameStarting caches the active mission array from the persistent
 * tracker. Every per-event handler then walks that array, skips empty slots and missions already
 * cached as complete, and checks each objective's Type and Target to decide whether the event
 * counts. A matching objective is updated by its index in the mission data's Values array, either
 * by adding to it or by overwriting it. Each write is followed at once by a completion check; on
 * success, the completion is recorded, a HUD toast is shown and an analytics event is sent.
 */
using System;
using UnityEngine;

public class MissionEventHandler
{
    /// <summary>
    /// Reference to the tracker's array, taken at game start. It stays null until
    /// HandleNewGameStarting runs, so any handler that loops over it throws if called before then.
    /// </summary>
    private ActiveMissionData[] _ActiveMissionData;

    #region Singleton
    private static MissionEventHandler _Instance = null;
    /// <summary>
    /// Created lazily on first access. The public constructor still allows separate instances that
    /// do not share this cached array.
    /// </summary>
    public static MissionEventHandler Instance
    {
        get {
			if( _Instance == null )
			{
				_Instance = new MissionEventHandler();
			}
			return _Instance;
		}
    }
    #endregion

    public MissionEventHandler(){}

    /// <summary>
    /// Consecutive-day progress is recomputed here, once per game start, rather than on any in-game
    /// event.
    /// </summary>
    public void HandleNewGameStarting()
    {
        _ActiveMissionData = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData;
        PersistentPlayerData.Instance.MissionDataTracker.HandleNewGameStarting();

        CheckForConsecutiveGameMissions();
    }

    public void HandleGameEnded()
    {
        PersistentPlayerData.Instance.MissionDataTracker.HandleGameEnded();

        // The games-played count is read after the tracker's end-of-game step. When it equals 1,
        // the mission in slot 0 is forced complete if its Id is "SlimeKill01". This path reads the
        // tracker's array directly and does not go through HandleMissionCompleted, so it produces
        // no toast and no analytics event.
        if( PersistentPlayerData.Instance.GamesPlayedCount == 1 )
        {
            // First game, done a special mission.
            ActiveMissionData amd = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData[ 0 ];
            if( amd != null && amd.Id == "SlimeKill01" )
            {
                amd.ForceComplete();
            }
        }
    }

    public void HandleAxeThrow()
    {
        // Like every handler below, this loops from the last slot to the first, and objective
        // index j is also the index into the mission data's Values array. Each AxeThrow skill
        // objective gains one per throw.
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill && missionOb.Target == "AxeThrow" )
                    {
                        IncValueAndCheckForCompletion( amd, j );
                    }
                }
            }
        }
    }

    public void HandleMonsterKill( Monster inKilled, MiniGameType inMiniGameType )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Kill )
                    {
                        // Kill objectives count only in the minigame they name.
                        // MonsterType.Monster acts as a wildcard that matches any killed monster.
                        if( missionOb.MiniGameType == inMiniGameType )
                        {
                            if( missionOb.MonsterType == MonsterType.Monster || missionOb.MonsterType == inKilled.MonsterType )
                            {
                                IncValueAndCheckForCompletion( amd, j );
                            }
                        }
                    }
                }
            }
        }
    }

    public void HandleBushHit( Bush inBush )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    // Kill objectives whose Target is not a bush keep BushType at MAX from the
                    // Objective constructor, so they match only a bush whose type is also MAX.
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Kill && missionOb.BushType == inBush.BushType )
                    {
                        IncValueAndCheckForCompletion( amd, j );
                    }
                }
            }
        }
    }

    public void HandleSprintFinished( int inSprintStartDistance, int inSpringEndDistance )
    {
        // The difference is negative if the end distance is below the start. SingleSprint
        // overwrites its value with this one sprint, while AdditiveSprint accumulates. Sprints of
        // 150 and then 80 leave SingleSprint at 80 and AdditiveSprint at 230, with completion
        // checked after each write.
        int sprintDistance = inSpringEndDistance - inSprintStartDistance;

        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill )
                    {
                        if( missionOb.Target == "SingleSprint" )
                        {
                            SetValueAndCheckForCompletion( amd, j, sprintDistance );
                        }
                        else if( missionOb.Target == "AdditiveSprint" )
                        {
                            IncValueAndCheckForCompletion( amd, j, sprintDistance );
                        }
                    }
                }
            }
        }
    }

    public void HandleFoodHit( Food inFood )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Collection )
                    {
                        // FoodType.Food matches any food; otherwise the hit food's type must equal
                        // the objective's type.
                        if( missionOb.FoodType == FoodType.Food || inFood.FoodType == missionOb.FoodType )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleExplodingCrateKilled( ExplodingCrate inCrate )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Kill )
                    {
                        // The crate's DoesHurtPlayer flag splits one class into two targets: true
                        // counts toward DeathCrate objectives and false counts toward
                        // ExplodingCrate objectives.
                        if( ( missionOb.Target == "DeathCrate" && inCrate.DoesHurtPlayer ) ||
                            ( missionOb.Target == "ExplodingCrate" && !inCrate.DoesHurtPlayer ) )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleGenericCrateKilled( CrateGeneric inCrate )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Kill )
                    {
                        // Matched by the literal Target, because the Objective constructor
                        // resolves no enum value for the crate category.
                        if( missionOb.Target == "CrateGeneric" )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleSurvivedDeathCrate()
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    // Each call adds one to Avoid objectives aimed at DeathCrate.
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Avoid )
                    {
                        if( missionOb.Target == "DeathCrate" )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleRockDestroyed( Rock inRock )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Kill )
                    {
                        // Needs an exact RockType match; Kill objectives for other categories hold
                        // RockType MAX.
                        if( missionOb.RockType == inRock.RockType )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleCoinHit( Coin inHit )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    // Counts one per hit when the objective's CoinType equals the coin's type.
                    // HandleRecieveCoins also feeds CoinType.Coin collection objectives, adding by
                    // amount.
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Collection && missionOb.CoinType == inHit.CoinType )
                    {
                        IncValueAndCheckForCompletion( amd, j );
                    }
                }
            }
        }
    }

    public void HandleProjectileKilled( Projectile inKilled )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Kill )
                    {
                        // Needs an exact ProjectileType match for Kill objectives.
                        if( missionOb.ProjectileType == inKilled.ProjectileType )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleDamselSaved( Theme inTheme )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill )
                    {
                        // Plain "Damsel" counts in any theme. The themed targets count only when
                        // the rescue's theme matches, and each adds 1.
                        if( missionOb.Target == "Damsel" )
                        {
                            IncValueAndCheckForCompletion( amd, j, 1 );
                        }
                        else if( missionOb.Target == "Damsel_Forest" && inTheme == Theme.Forest )
                        {
                            IncValueAndCheckForCompletion( amd, j, 1 );
                        }
                        else if( missionOb.Target == "Damsel_Winter" && inTheme == Theme.Winter )
                        {
                            IncValueAndCheckForCompletion( amd, j, 1 );
                        }
                        else if( missionOb.Target == "Damsel_Egypt" && inTheme == Theme.Egypt )
                        {
                            IncValueAndCheckForCompletion( amd, j, 1 );
                        }
                    }
                }
            }
        }
    }

    public void HandleMaxWalkDistanceUpdate( int inDistanceTraveled, int inDistanceTraveledDelta, int inHealth )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    // Only objectives tied to the MaxWalk minigame are updated, each by the
                    // distance delta rather than by the total.
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Distance && missionOb.MiniGameType == MiniGameType.MaxWalk )
                    {
                        // OneHeart objectives only gain distance while inHealth is exactly 2.
                        // Other MaxWalk distance objectives gain on every update.
                        if( missionOb.Target == "OneHeart" )
                        {
                            if( inHealth == 2 )
                            {
                                IncValueAndCheckForCompletion( amd, j, inDistanceTraveledDelta );
                            }
                        }
                        else
                        {
                            IncValueAndCheckForCompletion( amd, j, inDistanceTraveledDelta );
                        }
                    }
                }
            }
        }
    }

    public void HandleDistanceUpdate( int inDistanceTraveledDelta,
                                      MiniGameType inMiniGameType )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Distance && missionOb.MiniGameType == inMiniGameType )
                    {
                        // Adds the per-update delta, so the value is a running total over the
                        // game. A NoDamage Distance objective whose minigame matches also
                        // accumulates here, and HandleTakeDamage resets it to 0, so it holds the
                        // distance covered since the last hit.
                        IncValueAndCheckForCompletion( amd, j, inDistanceTraveledDelta );
                    }
                }
            }
        }
    }

    public void HandleScoreUpdate( int inTotalScore )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill )
                    {
                        if( missionOb.Target == "Score" )
                        {
                            // The value is overwritten rather than added because the caller passes
                            // the running total score.
                            SetValueAndCheckForCompletion( amd, j, inTotalScore );
                        }
                    }
                }
            }
        }
    }

    public void HandleSpawnerCleared( PlayerOrAxeTarget inLastKilled )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill )
                    {
                        // Each cleared spawner adds one to Pattern skill objectives; the
                        // last-killed target is not consulted.
                        if( missionOb.Target == "Pattern" )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleGopherForceUp( Gopher inForced )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill )
                    {
                        // Each forced gopher adds one to WormBush skill objectives.
                        if( missionOb.Target == "WormBush" )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleCombo( Combo inCombo, ComboTable.ComboEntry inEntry )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Combo )
                    {
                        // Combo objectives take a value from the current combo and overwrite the
                        // stored one, so progress reflects the latest combo passed in, not a sum
                        // across combos.
                        if( missionOb.Target == "Count" )
                        {
                            SetValueAndCheckForCompletion( amd, j, inCombo.Count );
                        }
                       else if ( missionOb.Target == "Coin" )
                        {
                            SetValueAndCheckForCompletion( amd, j, inCombo.CoinValue );
                        }
                       else if ( missionOb.Target == "CoinThrow" )
                       {
                           SetValueAndCheckForCompletion( amd, j, inCombo.CoinCount );
                       }
                        else if ( missionOb.Target == "Monster" )
                        {
                            SetValueAndCheckForCompletion( amd, j, inCombo.MonsterCount );
                        }
                        else
                        {
                            // Any other Target is parsed as a MonsterType name with case-sensitive
                            // Enum.Parse, which throws for a name that MonsterType does not
                            // define.
                            int amountForTarget = inCombo.GetMonsterCountByType( (MonsterType)System.Enum.Parse( typeof( MonsterType ), missionOb.Target ) );
                            SetValueAndCheckForCompletion( amd, j, amountForTarget );
                        }
                    }
                    else if( missionOb.Type == Mission.Objective.ObjectiveType.Skill )
                    {
                        // Skill objectives must match the combo table entry's Description string
                        // exactly, and gain one for each such combo.
                        string description = inEntry.Description;
                        if( missionOb.Target == description )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleRecieveCoins( int inCoinsRecieved, MiniGameType inMiniGameType )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    // Adds the received amount to Collection objectives whose CoinType is Coin and
                    // whose minigame matches.
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Collection && missionOb.CoinType == CoinType.Coin &&
                        missionOb.MiniGameType == inMiniGameType )
                    {
                        IncValueAndCheckForCompletion( amd, j, inCoinsRecieved );
                    }
                }
            }
        }
    }

    public void HandleHitByProjectile( Projectile inProjectile )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Avoid && missionOb.TargetType == TypeList.Projectile )
                    {
                        // A TargetType of Projectile means the constructor found Target in
                        // ProjectileType, so this parse succeeds. The literal "Projectile" matches
                        // any projectile.
                        if( missionOb.Target == "Projectile" || inProjectile.ProjectileType == EnumUtils.EnumParseStringTemplate<ProjectileType>( missionOb.Target, true ) )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleHitByMonster( Monster inMonster )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Avoid )
                    {
                        // MonsterType.Monster counts hits from any monster. Avoid objectives aimed
                        // at other categories hold MonsterType MAX.
                        if( missionOb.MonsterType == MonsterType.Monster || missionOb.MonsterType == inMonster.MonsterType )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleTakeDamage( int inDamageAmount, bool didDie )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    // The three checks are independent. Damage Avoid objectives add the damage
                    // amount. Survive Skill objectives add it only when the hit was not fatal.
                    // NoDamage Distance objectives are reset to 0 on any damage.
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Avoid && missionOb.Target == "Damage" )
                    {
                        IncValueAndCheckForCompletion( amd, j, inDamageAmount );
                    }
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill && missionOb.Target == "Survive" && !didDie )
                    {
                        IncValueAndCheckForCompletion( amd, j, inDamageAmount );
                    }
                    if ( missionOb.Type == Mission.Objective.ObjectiveType.Distance && missionOb.Target == "NoDamage")
                    {
                        SetValueAndCheckForCompletion( amd, j, 0 );
                    }
                }
            }
        }
    }

    public void HandleKilledByTarget( PlayerOrAxeTarget inTarget )
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Death )
                    {
                        // Each as cast gives null for the other kind, and the truth test then
                        // fails, so only the matching check can count. Both checks need an exact
                        // type match with the objective.
                        Monster monster = inTarget as Monster;
                        if( monster && monster.MonsterType == missionOb.MonsterType )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }

                        Projectile projectile = inTarget as Projectile;
                        if( projectile && projectile.ProjectileType == missionOb.ProjectileType )
                        {
                            IncValueAndCheckForCompletion( amd, j );
                        }
                    }
                }
            }
        }
    }

    public void HandleResurrectionPurchased()
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill && missionOb.Target == "BuyRez" )
                    {
                        IncValueAndCheckForCompletion( amd, j );
                    }
                }
            }
        }
    }

    public void HandleDeath()
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill && missionOb.Target == "Death" )
                    {
                        IncValueAndCheckForCompletion( amd, j );
                    }
                }
            }
        }

        // This also ends the game's mission tracking, so a caller that also calls HandleGameEnded
        // runs that step twice.
        HandleGameEnded();
    }

    public void CheatCompleteMission( int inMissionIndex )
    {
        Debug.Log( "Cheating mission index: " + inMissionIndex );

        // The index refers to the cached array, so HandleNewGameStarting must have run and the
        // slot at that index must be non-null.
        SkipMission( _ActiveMissionData[ inMissionIndex ].Mission );
    }

    public void SkipMission( Mission inMission )
    {
        // Looks the mission up by ID through the tracker rather than through the cached array. A
        // mission that is already complete is left alone; otherwise completion is forced and the
        // usual completion reporting runs.
        ActiveMissionData activeMissionData =
            PersistentPlayerData.Instance.MissionDataTracker.GetActiveMissionDataForMission( inMission.ID );

        if( activeMissionData != null && !activeMissionData.IsComplete() )
        {
            activeMissionData.ForceComplete();
            HandleMissionCompleted( activeMissionData );
        }
    }

    #region Handlers
    /// <summary>
    /// Sets ConsecutiveDays skill objectives from the current UTC date and the player's
    /// consecutive-days count.
    /// </summary>
    private void CheckForConsecutiveGameMissions()
    {
        for( int i = _ActiveMissionData.Length - 1; i >= 0; --i )
        {
            ActiveMissionData amd = _ActiveMissionData[ i ];
            if( amd != null && !amd.IsCachedComplete )
            {
                var objectiveList = amd.Mission.ObjectiveList;
                for( int j = 0; j < objectiveList.Count; ++j )
                {
                    Mission.Objective missionOb = objectiveList[ j ];
                    if( missionOb.Type == Mission.Objective.ObjectiveType.Skill && missionOb.Target == "ConsecutiveDays" )
                    {
                        // Only the day of the month is compared, and a negative gap wraps by
                        // adding 31. Activation on day 28 with today on day 3 gives 3 - 28 + 31 =
                        // 6.
                        int difference = DateTime.UtcNow.Day - amd.DayOfActivation;
                        if( difference < 0 )
                            difference += 31;

                        // When the gap fits within the consecutive streak, the value is gap + 1,
                        // which counts the activation day; otherwise it is the streak length. A
                        // gap of 2 with a streak of 5 stores 3; a gap of 6 with a streak of 4
                        // stores 4.
                        if( difference <= PersistentPlayerData.Instance.ConsecutiveDaysPlayed )
                        {
                            SetValueAndCheckForCompletion( amd, j, difference + 1 );
                        }
                        else
                        {
                            SetValueAndCheckForCompletion( amd, j, PersistentPlayerData.Instance.ConsecutiveDaysPlayed );
                        }
                    }
                }
            }
        }
    }
    #endregion
    // Handlers
    #region Helper
    private void IncValueAndCheckForCompletion( ActiveMissionData inAMD, int inObjectiveIndex )
    {
        // Values is indexed in the same order as the mission's ObjectiveList.
        inAMD.Values[ inObjectiveIndex ]++;

        if( inAMD.IsComplete() )
        {
            HandleMissionCompleted( inAMD );
        }
    }

    private void IncValueAndCheckForCompletion( ActiveMissionData inAMD, int inObjectiveIndex, int inAmount )
    {
        // inAmount is added as given, so a zero or negative amount is applied as well.
        inAMD.Values[ inObjectiveIndex ] += inAmount;

        if( inAMD.IsComplete() )
        {
            HandleMissionCompleted( inAMD );
        }
    }

    private void SetValueAndCheckForCompletion( ActiveMissionData inAMD, int inObjectiveIndex, int inAmount )
    {
        // Overwrites any earlier progress, so a smaller value replaces a larger one.
        inAMD.Values[ inObjectiveIndex ] = inAmount;

        if( inAMD.IsComplete() )
        {
            HandleMissionCompleted( inAMD );
        }
    }

    private void HandleMissionCompleted( ActiveMissionData inAMD )
    {
        // The persistent player data is updated first. The toast is shown only when a HUD instance
        // exists, using a texture chosen by the difficulty's integer value. The analytics event
        // carries the player level and the mission ID.
        PersistentPlayerData.Instance.HandleMissionCompleted( inAMD );

        if( NGUIGameHUD.Instance != null )
            NGUIGameHUD.Instance.ShowMissionToast( MaxAxeGame.Instance.HUD.GetCompletedMissionTexture( (int)inAMD.Mission.Difficulty ) );

        Analytics.Instance.SendEvent( "Completed Mission",
            "Level", PersistentPlayerData.Instance.PlayerLevelNum,
            "MissionID", inAMD.Id );
    }
    #endregion
}
