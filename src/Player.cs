/*
 * Runs the player character for one run of the game: Update dispatches on the movement state to
 * walk along a spline or straight ahead, then polls mouse and tilt input, pulls attracted pickups,
 * ticks invulnerability and the score doubler, launches a queued throw and turns distance walked
 * into score. An axe throw moves through stages: a press inside the cock range spawns a pooled axe
 * and starts an AxePath, each held frame adds the cursor's point on a fixed plane to that path,
 * and release installs the path and schedules the launch after a short delay. Equipment and buffs
 * fold into additive multipliers through ApplyEquipmentStats, and Start must run before score can
 * be received because it creates the ghost spawner, stats records and the AxePath. Damage, death,
 * mounting, dismounting and resurrection change the movement state, which decides what per-frame
 * work runs.
 */
#define ALLOW_LOGGING

#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// Update runs per-frame movement only for Walking (walking plus speed transitions) and Dismounting
/// (the Dismounter); in every other state the character stays put while input, attraction and
/// timers still run.
/// </summary>
public enum MovementState
{
    Walking,
    Idle,

    Dismounting,
    Resurrecting,
    Mounted,
    Dead,
    Hurt,
    Attacking,
}

public class Player : PlayerBase
{
    /// <summary>
    /// Per-run currency; seeded from the persistent bank in Awake and changed by ReceiveCurrency,
    /// ApplyGoldMultiplier and HandleGoldStolen.
    /// </summary>
    private PlayerBank _CurrencyBank = new PlayerBank();
    /// <summary>
    /// Both multipliers apply only in ReceiveScoreOutsideOfCombo when asked to, e.g. 10 points at
    /// 1.5 and 2.0 add 30.
    /// </summary>
    public float OverallScoreMultiplier = 1.0f; //Applied to Score
    public float DifficultyScoreMultiplier = 1.0f; //Applied to Score
    public Invulnerability Invulnerability;
    public ScoreDoubler ScoreDoubler;

    /// <summary>
    /// Extents of the cock range in camera-yaw space around the character: side bounds |x|, forward
    /// bounds positive z and back bounds negative z, so with these values a press counts if |x|
    /// &lt;= 1.5 and -10 &lt;= z &lt;= 2.
    /// </summary>
    [SerializeField] private float _CockThresholdForward = 2f;
    [SerializeField] private float _CockThresholdBack = 10f;
    [SerializeField] private float _CockThresholdSide = 1.5f;
    /// <summary>
    /// Same layout as the cock range, checked by IsWorldSpacePointWithinThrowThreshold; the side
    /// extent here is wider.
    /// </summary>
    [SerializeField] private float _ThrowThresholdForward = 2f;
    [SerializeField] private float _ThrowThresholdBack = 10f;
    [SerializeField] private float _ThrowThresholdSide = 2f;
    /// <summary>
    /// Seconds between finger up and the axe actually starting on its path.
    /// </summary>
    [SerializeField] private float _DelayBeforeReleasingAxe = 0.25f;


    [SerializeField] private float _AxeHeight = 1f;
    /// <summary>
    /// Height above the character's start position of the plane that screen presses are projected
    /// onto.
    /// </summary>
    [SerializeField] private float _AxePathRayCastHeight = 1f;
    /// <summary>
    /// A press only spawns an axe while fewer than this many are live, unless _CanCancelAxe recalls
    /// old ones first.
    /// </summary>
    [SerializeField] private int _MaxLiveAxeCount = 1;
    private bool _IsCockBlocked;
    public bool ShouldDrawCockRange;
    public CameraDolly CameraDolly;
    /// <summary>
    /// Axes spawned and not yet reported disabled; the axe being drawn counts too, since it is
    /// added on spawn. HandleAxeDisabled is the only place shown that removes entries.
    /// </summary>
    private List<Axe> _LiveAxes = new List<Axe>();

    /// <summary>
    /// Path length budget for one throw and the divisor of RemainingMuscleRatio;
    /// ApplyEquipmentStats scales it and truncates it to a whole number.
    /// </summary>
    [SerializeField] private float _MaxAxeDistance = 10f;
    [SerializeField] private float _AxeDistanceLostPerSecond = 1f;

    /// <summary>
    /// A press this soon after the last accepted press is swallowed as a double tap.
    /// </summary>
    [SerializeField] private float _MaxDoubleTapDuration = 0.1f;

    /// <summary>
    /// Level time at which Update launches the installed axe; 0 means no launch is pending, and
    /// HandleFingerDown ignores presses while it is non-zero.
    /// </summary>
    private float _TimeToReleaseAxe;

    /// <summary>
    /// Seconds of invulnerability added on each resurrection.
    /// </summary>
    [SerializeField] private float _TimeInvulnerablePostResurrection = 4f;
    [SerializeField] private Animation _Animation;
    private AnimationState _RunAnimationState;
    private AnimationState _RunFastAnimationState;
    private AnimationState _DeathAnimationState;
    [SerializeField] private GameObject _AxePathPreFab;
    /// <summary>
    /// When true, a press in range recalls live axes to make room, and RemainingMuscleRatio reports
    /// full even at the live-axe limit.
    /// </summary>
    private bool _CanCancelAxe;
    public CurrentGameStats CurrentGameStats { get; private set; }
    public PermaRecord PermaRecord { get; private set; }

    public bool IsCombat101Enabled { get; set; }
    public bool IsDead { get { return _MovementState == MovementState.Dead; } }
    public int Health { get; private set; }
    private int _MaxHealth;
    public int MaxHealth { get { return _MaxHealth; } }
    public int FoodHPAddition { get; private set; }

    public float Score { get; private set; }
    public int DiceTokenCount { get; private set; }
    public float CoinMagnetRadius { get; private set; }
    public int PaidForResurrectionCount { get; private set; }

    public Vector3 Velocity { get; private set; }
    public ComboEndedDelegate OnComboEnded { get; set; }

    /// <summary>
    /// Current speed ratio; UpdateWalkSpeed turns it into a walk speed and animation speeds.
    /// </summary>
    private float _WalkSpeedRatio = 1f;
    /// <summary>
    /// Ratio that ApplyWalkSpeedMultiplier scales from; ApplyItemStats sets it to the current
    /// ratio.
    /// </summary>
    private float _BaseWalkSpeedRatio = 1.0f;
    /// <summary>
    /// Start and end ratios of a curve transition run by UpdateWalkSpeedRatioTransition.
    /// </summary>
    private float _PreviousWalkSpeedRatio = 1f;
    private float _DesiredWalkSpeedRatio = 1f;
    /// <summary>
    /// Units per second that pickups in _CurrentlyAttracting move toward the player.
    /// </summary>
    private float _AttractionVelocity = 15f;
    private List<PlayerOrAxeTarget> _CurrentlyAttracting = new List<PlayerOrAxeTarget>();

    public float AxeHeight { get { return _AxeHeight; } }

    public int AxeThrowCount { get; private set; }

    /// <summary>
    /// Level time of the last accepted press; zeroed after a double tap and after a throw so the
    /// next press is not swallowed.
    /// </summary>
    private float _TimeOfLastFingerDown = 0f;
    [SerializeField] private AudioSource _ThrowAxeSoundSource = null;

    public RunningMount Mount { get { return _Mount; } }

    [SerializeField] private Monster _MaxGhost = null;
    private MaxGhostSpawner _MaxGhostSpawner;
    [SerializeField] private GameObject _ResurrectionEffectPrefab = null;
    [SerializeField] private Transform _ResurrectionBase = null;
    [SerializeField] private AnimationCurve _TransitionOutOfCustomSpeedCurve;
    [SerializeField] private AnimationCurve _TransitionInToCustomSpeedCurve;
    [SerializeField] private Transform _ShadowTransform;
    /// <summary>
    /// Chooses which curve drives the transition: true uses the curve into the custom speed, false
    /// the one out of it.
    /// </summary>
    private bool _IsUsingCustomSpeed;
    /// <summary>
    /// Time.time when the current speed transition began; 0 means no transition is running.
    /// </summary>
    private float _TimeOfTransitionStart;

    public Transform ShadowTransform { get { return _ShadowTransform; } }

    public float WalkSpeed { get { return _WalkSpeed; } }

    public float AxeSpeedMultiplier { get; private set; }
    public float AxeDistanceMultiplier { get; private set; }
    public float DamageMultiplierForJustEnvironment { get; private set; }
    public float ScoreDoublerTimeIncrease { get; private set; }
    public int BoomShroomDamageIncrease { get; private set; }
    public float InvulnerabilityTimeIncrease { get; private set; }
    public float GoldBushValueIncrease { get; private set; }
    public float MammothBootsIncrease { get; private set; }
    public float MammothMagenetIncrease { get; private set; }
    public float MammothFoodIncrease { get; private set; }
    public bool DidCheat { get; set; }
    public bool ShouldStop { get; set; }

    public int DamageAddition { get; private set; }
    public int DamageElementAddition { get; private set; }
    public ElementType DamageElementType { get; private set; }

    public float GoldMultiplier { get; private set; }

    public GameHUD HUD { get; set; }
    public Vector2 _LastMousePos;

    public PlayerBank CurrencyBank { get { return _CurrencyBank; } }
    public MiniGameType MiniGameType { get; private set; }

    /// <summary>
    /// Setting true cancels all throwing at once: drawing stops, the path is hidden, the cocked axe
    /// is dropped and every live axe goes back to the pool. Setting false only clears the flag.
    /// </summary>
    public bool IsCockBlocked
    {
        get { return _IsCockBlocked; }
        set
        {
            _IsCockBlocked = value;
            if (value)
            {
                _IsCocked = false;
                if (AxePath != null)
                {
                    AxePath.HidePath();
                }
                if (CockedAxe != null)
                {
                    DropAxe();
                }

                //Unparent and return axes that are in flight
                for (int i = _LiveAxes.Count - 1; i >= 0; i--)
                {
                    // Iterating from the end keeps the loop correct if returning an axe to the
                    // pool removes it from _LiveAxes.
                    var axeGameObject = _LiveAxes[i].gameObject;
                    axeGameObject.transform.parent = null;
                    PoolingManager.Instance.ReturnObjectToPool(axeGameObject);
                }
            }
        }
    }

    public AxePath AxePath { get; private set; }
    public GameObject AxePathPrefab { get { return _AxePathPreFab; } }
    public Axe CockedAxe { get; private set; }

    public float RealTimeOfDeath { get; private set; }

    private Plane _AxeMovementPlane;

    private MovementState _MovementState;

    private bool _IsCocked;

    private bool _IsMounted;

    /// <summary>
    /// Turning the combo on resets it and turning it off ends it; UpdatePickupAttraction turns it
    /// off once nothing is being attracted.
    /// </summary>
    public bool IsLocalCollisionComboActive { get { return _IsLocalCollisionComboActive; } set { _IsLocalCollisionComboActive = value; if (value) { LocalCollisionCombo.Reset(); } else { LocalCollisionCombo.End(); } } }

    /// <summary>
    /// Adds gold times (multiplier - 1), truncated to int: 200 gold at 1.25 adds 50, at 1.0 adds 0,
    /// and a multiplier between 0 and 1 adds a negative amount.
    /// </summary>
    public void ApplyGoldMultiplier()
    {
        if (GoldMultiplier > 0f)
        {
            _CurrencyBank.AddCurrency(CurrencyType.Gold, (int)(_CurrencyBank.GetCurrentValue(CurrencyType.Gold) * (GoldMultiplier - 1f)));
        }
    }

    /// <summary>
    /// Overwrites gold and score directly, with none of the mission, record or ghost updates that
    /// ReceiveCurrency and ReceiveScoreOutsideOfCombo send.
    /// </summary>
    public void ForceScoreAndCoinCount(float inScore, int inCoinCount)
    {
        _CurrencyBank.ForceCurrency(CurrencyType.Gold, inCoinCount);
        Score = inScore;
    }

    public string AxeDebugString
    {
        get
        {
            return string.Format("LiveAxeCount: {0} / {1}\nFinger Down:{2}\nIs Cocked:{3}\nCocked Axe: {4}\nTime of last finger down: {5:n2}/{6:n2}\nIsDead: {7}\nTimeToReleaseAxe: {8:n2}\nIs Mounted:{9}",
                _LiveAxes.Count, _MaxLiveAxeCount, _IsFingerDown, _IsCocked, CockedAxe, _TimeOfLastFingerDown, Time.timeSinceLevelLoad, IsDead, _TimeToReleaseAxe, _IsMounted);
        }
    }
    public string ScoreDebugString
    {
        get
        {
            return string.Format("DifficultyScoreMultiplier: {0:n2}\n OverallScoreMultiplier: {1:n2}\n", DifficultyScoreMultiplier, OverallScoreMultiplier);
        }
    }

    /// <summary>
    /// While drawing, the share of the path budget left, e.g. 4 of 10 gives 0.4; otherwise 1 if
    /// another throw could start now and 0 if not.
    /// </summary>
    public float RemainingMuscleRatio
    {
        get
        {
            if (_IsCocked)
            {
                return AxePath.RemainingLengthAllowed / _MaxAxeDistance;
            }
            else
            {
                if (_LiveAxes.Count < _MaxLiveAxeCount || _CanCancelAxe)
                {
                    return 1f;
                }
                else
                {
                    return 0f;
                }
            }
        }
    }

    private bool _IsFingerDown;
    /// <summary>
    /// Count of consecutive presses that hit nothing, and the level time of the last one;
    /// HandleWalkingFingerDownOnNothing uses them to decide when to warn.
    /// </summary>
    private int _TimesFingerDownOutsideMaxInARow = 0;
    private float _TimeOfLastFingerDownOutsideMax;

    public bool IsHealthFull { get { return _MaxHealth == Health; } }

    private RunningMount _Mount;
    private Dismounter _Dismounter;
    public Combo NonAxeCombo;
    public Combo LocalCollisionCombo;
    private bool _IsLocalCollisionComboActive;

    /// <summary>
    /// Touch count seen last frame; HandleTouchInput only reacts when it changes.
    /// </summary>
    private int _PreviousTouchCount = 0;
    public float DistanceTravelled { get { return _DistanceTravelled; } }
    private float _WalkSpeed;
    private CurvySpline _WalkSpline;
    /// <summary>
    /// Spline parameter from 0 at the start to 1 at the end, advanced by MoveByFast.
    /// </summary>
    private float _WalkSplineTF;
    /// <summary>
    /// False while the character still walks straight toward the spline's first control point.
    /// </summary>
    private bool _HasReachedSpline;


    /// <summary>
    /// Bookkeeping for UpdateScoreAndMissionsFromDistance: _LastDistanceTravelled gives each
    /// frame's score delta, while the other two mark the last mission update.
    /// </summary>
    private int _LastIntDistanceTravelled;

    private float _LastDistanceTravelled;
    private float _LastEventCheckDistanceTravelled;

    /// <summary>
    /// Bit mask for the single InGameClickable layer, used by the downward raycast for tappable
    /// objects.
    /// </summary>
    private int _InGameClickableLayerMask;
    private float _DistanceTravelled;

    public float MammothDistance { get; set; }

    /// <summary>
    /// ShouldStop freezes both movement and distance, and with it distance score.
    /// </summary>
    public void UpdateWalking()
    {
        if (!ShouldStop)
        {
            if (_WalkSpline != null)
            {
                WalkOnSpline();
            }
            else
            {
                WalkFree();
            }
        }
    }

    /// <summary>
    /// Tiles crossed while mounted are not counted.
    /// </summary>
    public void HandleCrossedIntoNewTile()
    {
        if (_Mount == null)
        {
            CurrencyBank.IncTilesVisitedByUserCount();
        }
    }

    /// <summary>
    /// Turns the character to face the first control point; with a zero direction there is no
    /// facing, so rotation is left alone.
    /// </summary>
    public void StartWalkingOnSpline(CurvySpline inSpline)
    {
        _WalkSpline = inSpline;
        _WalkSplineTF = 0f;
        _HasReachedSpline = false;
        var dirToSpline = (_WalkSpline[0].transform.position - transform.position);
        if (dirToSpline != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(dirToSpline);
        }
    }

    /// <summary>
    /// Walks straight to the first control point, then follows the spline, carrying a frame's
    /// leftover distance across each change. For example, a step of 1 with the point 0.3 away
    /// leaves 0.7 to spend on the spline in the same frame.
    /// </summary>
    private void WalkOnSpline()
    {
        float distanceToTravel = _WalkSpeed * Time.deltaTime;
        _DistanceTravelled += distanceToTravel;
        if (!_HasReachedSpline)
        {
            var distToSpot = (_WalkSpline[0].transform.position - transform.position).magnitude;
            if (distToSpot < distanceToTravel)
            {
                distanceToTravel -= distToSpot;
                _HasReachedSpline = true;
            }
            else
            {
                transform.position += transform.forward * distanceToTravel;
            }
        }
        if (_HasReachedSpline)
        {
            int iter = 1;
            Vector3 startPos = transform.position;
            // Advances _WalkSplineTF by the step and returns the new position; Clamp keeps the
            // parameter from running past the end.
            Vector3 newPos = _WalkSpline.MoveByFast(ref _WalkSplineTF, ref iter, distanceToTravel, CurvyClamping.Clamp);
            //If at the end of the path, transition out
            if (_WalkSplineTF >= .995f)
            {
                // Near the end (0.995 or more) the character snaps to the last control point,
                // takes its rotation and spends what is left of the step straight ahead: a step of
                // 1 that covered 0.4 to reach the point moves 0.6 further. Clearing _WalkSpline
                // makes the next frame use WalkFree.
                var lastSpline = _WalkSpline.ControlPoints[_WalkSpline.ControlPointCount - 1];
                transform.rotation = lastSpline.transform.rotation;
                newPos = lastSpline.transform.position;
                var distTravelled = (newPos - startPos).magnitude;
                distanceToTravel -= distTravelled;
                if (distanceToTravel > 0)
                {
                    newPos += transform.forward * distanceToTravel;
                }
                _WalkSpline = null;
            }
            else
            {
                // Mid-spline, facing follows the spline's orientation at the new parameter.
                transform.rotation = _WalkSpline.GetOrientationFast(_WalkSplineTF);
            }
            transform.position = newPos;
        }
    }

    /// <summary>
    /// Moves straight along the current facing; distance accrues exactly as on a spline.
    /// </summary>
    private void WalkFree()
    {
        float distanceToTravel = _WalkSpeed * Time.deltaTime;
        _DistanceTravelled += distanceToTravel;
        var moveVec = transform.forward * distanceToTravel;
        transform.position += moveVec;

    }

    /// <summary>
    /// Ignored while dead unless inShouldAllowIfDead. For gold, the mission event gets the current
    /// MiniGameType while the record key is always built from MaxWalk.
    /// </summary>
    public void ReceiveCurrency(CurrencyType inCurrencyType, int inCurrencyCount, bool inShouldAllowIfDead)
    {
        if (inShouldAllowIfDead || !IsDead)
        {
            CurrencyBank.AddCurrency(inCurrencyType, inCurrencyCount);
            if (inCurrencyType == CurrencyType.Gold)
            {
                MissionEventHandler.Instance.HandleRecieveCoins(inCurrencyCount, MiniGameType);
                PermaRecord.IncrementValue(TypeHasher.GetHash(CurrencyType.Gold, global::MiniGameType.MaxWalk));
            }
        }
    }

    /// <summary>
    /// The ghost spawner and mission handler receive the running total truncated to int.
    /// _MaxGhostSpawner is created in Start, so this must not run before Start.
    /// </summary>
    public void ReceiveScoreOutsideOfCombo(float inScore, bool inShouldApplyMultiplier)
    {
        if (inShouldApplyMultiplier)
        {
            Score += inScore * OverallScoreMultiplier * DifficultyScoreMultiplier;
        }
        else
        {
            Score += inScore;
        }
        _MaxGhostSpawner.HandleScoreUpdate((int)Score);
        MissionEventHandler.Instance.HandleScoreUpdate((int)Score);
    }

    public void ReceiveDiceTokens(int inDiceTokenCount, bool inShouldAllowIfDead)
    {
        if (inShouldAllowIfDead || !IsDead)
        {
            DiceTokenCount += inDiceTokenCount;
        }
    }

    /// <summary>
    /// Decrements with no check, so callers must make sure a token is available.
    /// </summary>
    public void ConsumeDiceToken()
    {
        DiceTokenCount--;
    }

    /// <summary>
    /// Idle stops per-frame walking; Start also skips the run animation if this was called first.
    /// </summary>
    public void GoIdle()
    {
        _MovementState = MovementState.Idle;
        _Animation.CrossFade("StoreIdle");
    }

    public void StopIdle()
    {
        _MovementState = MovementState.Walking;
        PlayRunAnimation();
    }

    /// <summary>
    /// Called by name half a second after damage; it only restores walking if the state is still
    /// Hurt, so a death or mount in between is left alone.
    /// </summary>
    private void WasNotJustDamaged()
    {
        if (_MovementState == MovementState.Hurt)
        {
            _MovementState = MovementState.Walking;
            PlayRunAnimation();
        }
    }

    /// <summary>
    /// Ignored while dead, mounted or invulnerable. Health can go below zero: at 3 health, 5 damage
    /// leaves -2, Die runs, and the mission handler is told the hit was fatal. Die sets Dead before
    /// the pending WasNotJustDamaged call, so that call changes nothing.
    /// </summary>
    public void TakeDamage(int inDamage, PlayerOrAxeTarget inDamager)
    {
        if (!IsDead && !_IsMounted && !Invulnerability.IsInvulnerable)
        {
            _MovementState = MovementState.Hurt;
            Invoke("WasNotJustDamaged", .5f);
            _Animation.CrossFade("Damaged1", .05f);
            Health -= inDamage;
            if (HUD != null)
            {
                HUD.PlayDamageFlash(DamageFlashType.Borders, 3f);
            }
            if (Health <= 0)
            {
                Die();
                PersistentPlayerData.Instance.HandlePlayerDied(inDamager != null ? inDamager.UniqueName : "None");
            }
            MissionEventHandler.Instance.HandleTakeDamage(inDamage, Health > 0 ? false : true);
            CurrentGameStats.RegisterDamaged(inDamage);
        }
    }

    /// <summary>
    /// FoodHPAddition is added to every heal before capping: 2 health healed by 3 with food 1 and
    /// max 5 gives min(6, 5) = 5.
    /// </summary>
    public void Heal(int inHealth)
    {
        if (!IsDead)
        {
            Health = Mathf.Min(Health + inHealth + FoodHPAddition, _MaxHealth);
        }
    }

    public void HandleAxeDisabled(Axe inAxe)
    {
        _LiveAxes.Remove(inAxe);
    }

    /// <summary>
    /// Resets only the fields set here. _MaxHealth, DamageAddition, FoodHPAddition,
    /// CoinMagnetRadius and the increase values keep adding, and _MaxAxeDistance is scaled again,
    /// so a second call stacks item stats on top of the first.
    /// </summary>
    public void ApplyEquipmentStats()
    {
        _WalkSpeedRatio = 1;
        if (CheatManager.Instance.WalkSpeedOverride > 1) _WalkSpeedRatio = CheatManager.Instance.WalkSpeedOverride;
        _BaseWalkSpeedRatio = 0.75f;
        AxeSpeedMultiplier = 1f;
        AxeDistanceMultiplier = 1f;
        GoldMultiplier = 1f;
        DamageMultiplierForJustEnvironment = 1f;
        DamageElementType = ElementType.None;
        foreach (var curItem in PersistentPlayerData.Instance.EquippedItems)
        {
            ApplyItemStats(curItem);
        }
        foreach (var curItem in PersistentPlayerData.Instance.PermanentBuffs)
        {
            ApplyItemStats(curItem);
        }
        // For example, 10 at 1.25 becomes 12.5 and is truncated to 12.
        _MaxAxeDistance = (int)(_MaxAxeDistance * AxeDistanceMultiplier);
    }

    /// <summary>
    /// Multipliers combine additively: each item adds (m - 1), and 0 means no effect, so items at
    /// 1.2 and 1.3 give 1.5, not 1.56. Magnet radius is rounded per item, and any item with stats
    /// sets the base walk ratio to the current ratio.
    /// </summary>
    private void ApplyItemStats(ItemData inItem)
    {
        if (inItem != null)
        {
            ItemStats stats = ItemUtils.GetStatsForCurrentLevel(inItem);

            if (stats != null)
            {
                _MaxHealth += stats.HPAddition;
                DamageAddition += stats.DamageAddition;
                FoodHPAddition += stats.FoodHPAddition;
                AxeSpeedMultiplier += stats.AxeSpeedMultiplier == 0f ? 0f : stats.AxeSpeedMultiplier - 1f;
                AxeDistanceMultiplier += stats.AxeDistanceMultiplier == 0f ? 0f : stats.AxeDistanceMultiplier - 1f;
                CoinMagnetRadius += Mathf.RoundToInt(stats.CoinMagnetRadius);
                ScoreDoublerTimeIncrease += stats.ScoreDoublerTimeIncrease;
                BoomShroomDamageIncrease += stats.BoomShroomDamageIncrease;
                InvulnerabilityTimeIncrease += stats.InvulnerabilityTimeIncrease;
                GoldBushValueIncrease += stats.GoldBushValueIncrease;
                MammothBootsIncrease += stats.MammothBootsIncrease;
                MammothMagenetIncrease += stats.MammothMagenetIncrease;
                MammothFoodIncrease += stats.MammothFoodIncrease;
                if (stats.GoldMultiplier > 0f)
                {
                    GoldMultiplier += stats.GoldMultiplier - 1f;
                }
                _BaseWalkSpeedRatio = _WalkSpeedRatio;
            }
            else
            {
                Debug.LogError("WTF DOES " + inItem.IDString + " NOT HAVE STATS>?!");
            }
        }
    }

    /// <summary>
    /// Runs before Start: it fills the run bank from persistent data and builds the clickable layer
    /// mask before any input is handled.
    /// </summary>
    private void Awake()
    {
        LoadAxePrefab();
        _InGameClickableLayerMask = 1 << LayerMask.NameToLayer("InGameClickable");
        _CurrencyBank.InitFromBank(PersistentPlayerData.Instance.PlayerBank);
        IsCombat101Enabled = true;

    }
    /// <summary>
    /// Health starts at whatever _MaxHealth holds here, so equipment stats must already be applied
    /// for them to count.
    /// </summary>
    public void Start()
    {
        CurrentGameStats = new CurrentGameStats();
        PermaRecord = new PermaRecord();

        // Built once from the start position and never rebuilt; all presses and path points are
        // projected onto this plane.
        _AxeMovementPlane = new Plane(transform.up, transform.position + new Vector3(0, _AxePathRayCastHeight, 0));
        AxePath = ((GameObject)Instantiate(_AxePathPreFab)).GetComponent<AxePath>();
        AxePath.InitForPlayer(this);

        Health = _MaxHealth;
        AxeThrowCount = 0;


        SpawnEquippedHelm();
        LoadGlove(false, null);

        _MaxGhostSpawner = new MaxGhostSpawner(_MaxGhost, this);

        // These states must be fetched before UpdateWalkSpeed, which writes their speeds.
        _RunAnimationState = _Animation["MaxRun"];
        _RunFastAnimationState = _Animation["MaxRunFast"];
        _DeathAnimationState = _Animation["DeathBackWard"];

        UpdateWalkSpeed();
        if (_MovementState != MovementState.Idle)
        {
            PlayRunAnimation();
        }
        NonAxeCombo.Init(this);
        LocalCollisionCombo.Init(this);
        Invulnerability.Init(this);
        ScoreDoubler.Init(this);
    }

    /// <summary>
    /// Linear mappings from the ratio: at 1 the walk speed is 1.33, the run animation speed 1.25
    /// and the fast run speed 0.4625; at 2 they are 2.48, 2.4 and 0.925.
    /// </summary>
    private void UpdateWalkSpeed()
    {
        _WalkSpeed = (_WalkSpeedRatio - 1) * 1.15f + 1.33f;
        _RunAnimationState.speed = .1f + 1.15f * _WalkSpeedRatio;
        _RunFastAnimationState.speed = .925f + (.4625f * (_WalkSpeedRatio - 2));
        if (_MovementState == MovementState.Walking)
        {
            PlayRunAnimation();
        }
    }

    private void PlayRunAnimation()
    {
        // Ratios up to 1.5 use the normal run, e.g. 0.75 times 2 = 1.5 still plays MaxRun.
        if (_WalkSpeedRatio <= 1.5)
        {
            _Animation.CrossFade("MaxRun");
        }
        else
        {
            _Animation.CrossFade("MaxRunFast");
        }
    }

    /// <summary>
    /// Applies immediately with no curve transition, scaling the base ratio and not the current
    /// one.
    /// </summary>
    public void ApplyWalkSpeedMultiplier(float inMultiplier)
    {
        _WalkSpeedRatio = _BaseWalkSpeedRatio * inMultiplier;
        UpdateWalkSpeed();
    }

    /// <summary>
    /// If a custom speed is active, it ends and a curve transition to the new ratio starts;
    /// otherwise the ratio changes at once. In the editor a cheat can block every change.
    /// </summary>
    public void ApplyWalkSpeedRatio(float inWalkSpeedRatio)
    {
        if (Application.isEditor && CheatManager.Instance.IgnoreWalkSpeedChanges) return;

        if (_IsUsingCustomSpeed)
        {
            _IsUsingCustomSpeed = false;
            _TimeOfTransitionStart = Time.time;
            _PreviousWalkSpeedRatio = _WalkSpeedRatio;
            _DesiredWalkSpeedRatio = inWalkSpeedRatio;
        }
        else
        {
            _WalkSpeedRatio = inWalkSpeedRatio;
            UpdateWalkSpeed();
        }
    }

    /// <summary>
    /// Does not change speed right away; UpdateWalkSpeedRatioTransition eases from the current
    /// ratio to the new one over the following frames.
    /// </summary>
    public void ApplyCustomWalkSpeedRatio(float inWalkSpeedRatio)
    {
        _IsUsingCustomSpeed = true;
        _TimeOfTransitionStart = Time.time;
        _PreviousWalkSpeedRatio = _WalkSpeedRatio;
        _DesiredWalkSpeedRatio = inWalkSpeedRatio;
    }

    /// <summary>
    /// Duplicates are not checked, so a pickup added twice moves twice per frame.
    /// </summary>
    public void AddPickupToAttract(PlayerOrAxeTarget inPickup)
    {
        if (inPickup != null)
        {
            _CurrentlyAttracting.Add(inPickup);
        }
    }

    /// <summary>
    /// Each live target moves a fixed step toward the player, e.g. 15 times 0.02 s = 0.3 units per
    /// frame. Destroyed targets are removed, walking backwards so RemoveAt does not skip entries,
    /// and once the list is empty the local collision combo ends.
    /// </summary>
    private void UpdatePickupAttraction()
    {
        if (_CurrentlyAttracting.Count > 0)
        {
            for (int i = _CurrentlyAttracting.Count - 1; i >= 0; i--)
            {
                PlayerOrAxeTarget target = _CurrentlyAttracting[i];
                if (target != null)
                {
                    Vector3 dir = transform.position - target.transform.position;
                    dir.Normalize();
                    target.transform.position += dir * (_AttractionVelocity * Time.deltaTime);
                }
                else
                {
                    _CurrentlyAttracting.RemoveAt(i);
                }
            }
        }
        else
        {
            if (_IsLocalCollisionComboActive)
            {
                IsLocalCollisionComboActive = false;
            }
        }
    }

    private void UpdateWalkSpeedRatioTransition()
    {
        if (_TimeOfTransitionStart > 0)
        {
            //get a t value between 0 and 1 from some curve that starts rising more quickly
            AnimationCurve curve = _IsUsingCustomSpeed ? _TransitionInToCustomSpeedCurve : _TransitionOutOfCustomSpeedCurve;
            // The curve maps elapsed seconds to t, and reaching 1 ends the transition. Blending 1
            // toward 2 at t = 0.5 gives 1.5. This only runs while Walking.
            float t = curve.Evaluate(Time.time - _TimeOfTransitionStart);
            if (t >= 1)
            {
                t = 1;
                _TimeOfTransitionStart = 0;
            }
            _WalkSpeedRatio = Mathf.Lerp(_PreviousWalkSpeedRatio, _DesiredWalkSpeedRatio, t);
            UpdateWalkSpeed();
        }
    }


    /// <summary>
    /// Movement runs before input, so the cock-range test uses this frame's position. A pending
    /// launch fires only when no throw is being drawn and the character is not mounted.
    /// </summary>
    private void Update()
    {
        switch (_MovementState)
        {
            case MovementState.Walking:
                UpdateWalking();
                UpdateWalkSpeedRatioTransition();
                break;
            case MovementState.Dismounting:
                _Dismounter.Update();
                break;

        }
        HandleInput();
        HandleKeyboardInput();
        UpdatePickupAttraction();
        Invulnerability.Update();
        ScoreDoubler.Update();

        if (_IsCocked)
        {
            //do nothing
        }
        else if (!_IsMounted)
        {
            float realTime = Time.timeSinceLevelLoad;
            if (realTime > _TimeToReleaseAxe && _TimeToReleaseAxe != 0)
            {
                SendAxeOnCurrentPath();
                _TimeToReleaseAxe = 0;
            }
        }
        UpdateScoreAndMissionsFromDistance();
        if (ShouldDrawCockRange)
        {
            DrawCockRange();
        }
    }

    /// <summary>
    /// Draws the cock range as a rectangle one unit up in camera-yaw space, visible in the scene
    /// view for one frame.
    /// </summary>
    private void DrawCockRange()
    {

        Vector3 pos = transform.position;
        Vector3 topFarSpot = pos + CameraDolly.ConvertCameraYawOffsetToWorldSpace(new Vector3(-_CockThresholdSide, 1f, _CockThresholdForward));
        Vector3 topMidSpot = pos + CameraDolly.ConvertCameraYawOffsetToWorldSpace(new Vector3(_CockThresholdSide, 1f, _CockThresholdForward));
        Vector3 bottomFarSpot = pos + CameraDolly.ConvertCameraYawOffsetToWorldSpace(new Vector3(-_CockThresholdSide, 1f, -_CockThresholdBack));
        Vector3 bottomMidSpot = pos + CameraDolly.ConvertCameraYawOffsetToWorldSpace(new Vector3(_CockThresholdSide, 1f, -_CockThresholdBack));

        Debug.DrawLine(topFarSpot, topMidSpot, Color.red);
        Debug.DrawLine(bottomFarSpot, bottomMidSpot, Color.blue);
        Debug.DrawLine(topFarSpot, bottomFarSpot, Color.green);
        Debug.DrawLine(topMidSpot, bottomMidSpot, Color.green);
    }

    /// <summary>
    /// Score grows every frame by ScorePerMeter times the new distance, then both multipliers.
    /// Mission updates fire once the distance passes the last check by more than 2 and carry whole
    /// numbers: a last check at 10.0 and 12.5 now sends 12 with a delta of 2.
    /// </summary>
    private void UpdateScoreAndMissionsFromDistance()
    {
        if (_DistanceTravelled > _LastDistanceTravelled)
        {
            if (_DistanceTravelled > _LastEventCheckDistanceTravelled + 2f)
            {
                var intDist = (int)DistanceTravelled;
                MissionEventHandler.Instance.HandleMaxWalkDistanceUpdate(intDist, intDist - _LastIntDistanceTravelled, Health);
                _LastEventCheckDistanceTravelled = _DistanceTravelled;
                _LastIntDistanceTravelled = intDist;
            }
            ReceiveScoreOutsideOfCombo(MaxAxeGame.Instance.ScorePerMeter * (DistanceTravelled - _LastDistanceTravelled), true);
            _LastDistanceTravelled = DistanceTravelled;
        }
    }

    /// <summary>
    /// The offset is taken relative to the camera's yaw, so the range turns with the camera: an
    /// offset of (1, 0, -3) is inside, and (1.8, 0, -3) is outside the cock range but inside the
    /// throw range.
    /// </summary>
    public bool IsWorldSpacePointWithinCockThreshold(Vector3 inWorldSpacePoint)
    {
        Vector3 distFromMaxVec = inWorldSpacePoint - transform.position;
        Vector3 offset = CameraDolly.ConvertWorldOffsetToCameraYawSpace(distFromMaxVec);

        var absX = Mathf.Abs(offset.x);
        return (absX <= _CockThresholdSide && offset.z <= _CockThresholdForward && offset.z >= -_CockThresholdBack);
    }

    public bool IsWorldSpacePointWithinThrowThreshold(Vector3 inWorldSpacePoint)
    {
        Vector3 distFromMaxVec = inWorldSpacePoint - transform.position;
        Vector3 offset = CameraDolly.ConvertWorldOffsetToCameraYawSpace(distFromMaxVec);

        var absX = Mathf.Abs(offset.x);
        return (absX <= _ThrowThresholdSide && offset.z <= _ThrowThresholdForward && offset.z >= -_ThrowThresholdBack);
    }

    /// <summary>
    /// W, the up arrow or a new finger press on the tilt controller makes the mount jump.
    /// </summary>
    private void HandleMountedKeyboardInput()
    {
        if (Input.GetKeyDown(KeyCode.W) ||
            Input.GetKeyDown(KeyCode.UpArrow) ||
            TiltController.Instance.DidFingerJustGoDown)
        {
            _Mount.HandleJump();
        }
    }

    /// <summary>
    /// _IsFingerDown is set even when the press is then ignored for death, pause or a pending
    /// launch. The HUD gets first chance at the click. With a 0.1 window, a press at 5.00 is
    /// accepted, one at 5.05 is swallowed and resets the timer, and one at 5.08 is accepted.
    /// </summary>
    private void HandleFingerDown(Vector3 inScreenPos)
    {
        _IsFingerDown = true;

        if (!IsDead && !GameClock.Instance.IsPaused && _TimeToReleaseAxe == 0)
        {
            bool hasHandledClickOnHud = HUD != null && HUD.HandleClick(inScreenPos);
            if (!hasHandledClickOnHud)
            {

                float time = Time.timeSinceLevelLoad;
                if (time < _TimeOfLastFingerDown + _MaxDoubleTapDuration)
                {
                    _TimeOfLastFingerDown = 0;
                }
                else
                {
                    _TimeOfLastFingerDown = time;
                    Vector3 screenPos = inScreenPos;
                    Vector3 clickInWorldSpace = MathfUtils.ScreenPointToWorldPointOnPlane(screenPos, Camera.main, _AxeMovementPlane);

                    if (!_IsMounted)
                    {
                        HandleWalkingFingerDown(clickInWorldSpace, screenPos);
                    }
                    else
                    {
                        HandleMountedFingerDown(clickInWorldSpace);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inside the cock range a press starts a throw; outside, a ray cast straight down from 5 units
    /// above over 10 units looks for a clickable object, and a miss counts toward the
    /// drawing-from-Max warning.
    /// </summary>
    private void HandleWalkingFingerDown(Vector3 inClickInWorldSpace, Vector3 inCursorScreenPosition)
    {
        if (IsWorldSpacePointWithinCockThreshold(inClickInWorldSpace))
        {
            _TimesFingerDownOutsideMaxInARow = 0;
            if (!_IsCockBlocked)
            {
                //If the player already has one out, bring it back
                if (_CanCancelAxe)
                {
                    // This loop only ends once _LiveAxes shrinks below the limit; nothing in its
                    // body removes the entry, so it depends on HandleAxeDisabled running as the
                    // axe is disabled or pooled.
                    while (_LiveAxes.Count >= _MaxLiveAxeCount)
                    {
                        var axe = _LiveAxes[0];
                        axe.enabled = false;
                        axe.transform.parent = null;
                        PoolingManager.Instance.ReturnObjectToPool(axe.gameObject);
                    }
                }
                if (_LiveAxes.Count < _MaxLiveAxeCount)
                {
                    SpawnAxeForThrowing();
                    _IsCocked = true;
                    _LastMousePos = inCursorScreenPosition;
                    // With this style the axe starts where the press landed instead of at the
                    // hand.
                    if (PersistentPlayerData.Instance.MovementCompensationStyle == MovementCompensationStyle.SpawnAxeAtStartOfPath)
                    {
                        CockedAxe.transform.position = inClickInWorldSpace;
                    }
                    AxePath.StartNewPath(inClickInWorldSpace, _MaxAxeDistance, _AxeDistanceLostPerSecond, _AxeHeight);
                }
            }
        }
        else
        {
            var hit = new RaycastHit();
            //FIRE A RAY STRAIGHT DOWN
            var rayValue = Physics.Raycast(inClickInWorldSpace + new Vector3(0, 5, 0), -Vector3.up, out hit, 10f, _InGameClickableLayerMask);

            if (rayValue)
            {
                ////LOOK FOR CLICKABLE 
                var itemThatWasHit = hit.collider.gameObject;
                if (itemThatWasHit != null)
                {
                    itemThatWasHit.SendMessage("ClickedInGame", SendMessageOptions.DontRequireReceiver);
                }
                Debug.Log("you tapped " + hit.collider.gameObject.name);
            }
            else
            {
                HandleWalkingFingerDownOnNothing();
            }
        }
    }

    /// <summary>
    /// HANDLES THE SITUATION WHERE THE PLAYER CLICKED ON NOTHING
    /// </summary>
    private void HandleWalkingFingerDownOnNothing()
    {
        // Misses chain only while Combat101 is on, during the first 60 seconds or before tutorial
        // stage 1, and within 5 seconds of the last miss; otherwise the chain restarts at 1.
        // Misses at 10, 12 and 14 seconds count 1, 2, 3, and the third warns players below the
        // level cutoff. After a warning the count goes to 0, so three more misses are needed.
        float gameTime = Time.timeSinceLevelLoad;
        //If this isn't the first foul attempt after a long time, inc times
        if (IsCombat101Enabled
            && (gameTime < 60f || (int)PersistentPlayerData.Instance.TutorialStage < 1)
            && gameTime < _TimeOfLastFingerDownOutsideMax + 5)
        {
            _TimesFingerDownOutsideMaxInARow++;
            if (_TimesFingerDownOutsideMaxInARow > 2 && PersistentPlayerData.Instance.PlayerLevelNum < TuningVariables.Instance.AxeCombat101LevelCutoff)
            {
                WarnAboutDrawingLineFromMax();
                _TimesFingerDownOutsideMaxInARow = 0;
            }
        }
        else
        {
            _TimesFingerDownOutsideMaxInARow = 1;
        }
        _TimeOfLastFingerDownOutsideMax = gameTime;
    }

    private void WarnAboutDrawingLineFromMax()
    {
        // Records the warning with analytics, then shows the tutorial popup with
        // HandleWarningConfirmation as its callback.
        Analytics.Instance.SendEvent("Combat 101", "Level", PersistentPlayerData.Instance.PlayerLevelNum);
        PopupParams curPopupParams = TutorialTextManager.Instance.GetPopupParams("ClickingOutsideMax");
        SharedUI.Instance.ShowNGUIPopupDialog(curPopupParams, HandleWarningConfirmation);
    }

    /// <summary>
    /// Unpauses and hides the popup whatever choice was made.
    /// </summary>
    private void HandleWarningConfirmation(int inChoiceIndex, NGUIPopupMenu inPopupMenu)
    {
        GameClock.Instance.IsPaused = false;
        inPopupMenu.Hide();
    }

    /// <summary>
    /// The press position is ignored; any press while mounted is a jump.
    /// </summary>
    private void HandleMountedFingerDown(Vector3 inClickInWorldSpace)
    {
        _Mount.HandleJump();
    }

    /// <summary>
    /// A path with points is installed into the axe and its launch scheduled, and
    /// _TimeOfLastFingerDown is zeroed so a quick next press is not swallowed. An empty path drops
    /// the axe. The path is hidden in both cases.
    /// </summary>
    private void HandleFingerUp()
    {
        _IsFingerDown = false;

        if (_IsCocked)
        {
            _IsCocked = false;
            if (AxePath.HasPoints)
            {
                _TimeOfLastFingerDown = 0;
                AxePath.InstallIntoAxe(CockedAxe);
                PlayThrowSound();
                _TimeToReleaseAxe = Time.timeSinceLevelLoad + _DelayBeforeReleasingAxe;
            }
            else
            {
                DropAxe();
            }
            AxePath.HidePath();
        }
    }

    private void PlayThrowSound()
    {
        _ThrowAxeSoundSource.Play();
    }

    private void HandleMouseInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            HandleFingerDown(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            HandleFingerUp();
        }
    }

    /// <summary>
    /// Only the change from no touches to some counts as a press and the change to none as a
    /// release; changes between non-zero counts are just recorded.
    /// </summary>
    private void HandleTouchInput()
    {
        if (Input.touchCount != _PreviousTouchCount)
        {
            if (Input.touchCount > 0 && _PreviousTouchCount == 0)
            {
                Touch touch = Input.GetTouch(0);
                HandleFingerDown(touch.position);
            }
            else if (Input.touchCount == 0)
            {
                HandleFingerUp();
            }
            _PreviousTouchCount = Input.touchCount;
        }
    }

    /// <summary>
    /// While drawing, the cursor is projected onto the axe plane every frame and added to the path.
    /// </summary>
    private void HandleInput()
    {
        HandleMouseInput();
        HandleTiltInput();

        if (_IsCocked)
        {
            Vector2 mousePos = Input.mousePosition;
            Vector3 screenMousePos = MathfUtils.ScreenPointToWorldPointOnPlane(mousePos, Camera.main, _AxeMovementPlane);

            AxePath.AddPoint(screenMousePos);
        }
    }

    /// <summary>
    /// Dead stops per-frame walking. A throw being drawn is cancelled and a cocked axe dropped, and
    /// the death time uses real time, which ignores the time scale.
    /// </summary>
    private void Die()
    {
        _MovementState = MovementState.Dead;
        _Animation.CrossFade("DeathBackWard", .05f);
        _DeathAnimationState.speed = 1;
        if (_IsCocked)
        {
            _IsCocked = false;
            AxePath.HidePath();
        }
        if (CockedAxe != null)
        {
            DropAxe();
        }
        MaxAxeGame.Instance.HandlePlayerDied();
        RealTimeOfDeath = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// The axe joins _LiveAxes at once, so an axe being drawn counts toward the live-axe limit.
    /// </summary>
    private void SpawnAxeForThrowing()
    {
        CockedAxe = SpawnAxe();
        CockedAxe.Init(this);
        _LiveAxes.Add(CockedAxe);
    }

    /// <summary>
    /// The magnet is created once per pooled axe and kept as its child; later throws with that axe
    /// reuse it with the radius refreshed and the component re-enabled.
    /// </summary>
    private void SpawnMagnet()
    {
        if (CockedAxe.Magnet == null)
        {
            var magnet = (GameObject)Instantiate((MaxAxeGame.Instance.MagnetPrefab).gameObject);
            Transform magnetTransform = magnet.transform;
            magnetTransform.parent = CockedAxe.transform;
            magnetTransform.localPosition = Vector3.zero;
            magnetTransform.localRotation = Quaternion.identity;
            Magnet thisMagnet = magnet.GetComponent<Magnet>();
            thisMagnet.Radius = CoinMagnetRadius;
            CockedAxe.Magnet = thisMagnet;
        }
        else
        {
            CockedAxe.Magnet.Radius = CoinMagnetRadius;
            CockedAxe.Magnet.enabled = true;
        }
    }

    /// <summary>
    /// Takes an axe from the pool at the hand and parents it there with the fixed relative pose.
    /// </summary>
    protected Axe SpawnAxe()
    {
        var axeGameObject = PoolingManager.Instance.GetObjectFromPool(_AxePreFab, _AxeHand.position, _AxeHand.rotation);
        var axe = axeGameObject.GetComponent<Axe>();
        axe.transform.parent = _AxeHand;
        axe.transform.localRotation = _AxeRelativeRotation;
        axe.transform.localPosition = _AxeRelativePosition;
        return axe;
    }

    /// <summary>
    /// Needs CockedAxe to be set. Clearing _TimeToReleaseAxe cancels any pending launch; the axe is
    /// not removed from _LiveAxes here.
    /// </summary>
    private void DropAxe()
    {
        CockedAxe.transform.parent = null;
        PoolingManager.Instance.ReturnObjectToPool(CockedAxe.gameObject);
        CockedAxe = null;
        _TimeToReleaseAxe = 0f;
    }

    /// <summary>
    /// Needs CockedAxe to be set. After launch the reference is cleared, but the axe stays in
    /// _LiveAxes until it reports itself disabled.
    /// </summary>
    private void SendAxeOnCurrentPath()
    {
        //HACK SOLUTION TO ADD MAGNET. NEVER DID FIGURE OUT A GOOD WAY TO ADD IT TO A POOLED OBJECT.
        if (CoinMagnetRadius > 0)
        {
            SpawnMagnet();
        }

        CockedAxe.StartOnPath();
        AxeThrowCount++;
        MissionEventHandler.Instance.HandleAxeThrow();
        CockedAxe = null;
    }

    /// <summary>
    /// Both this trigger handler and OnControllerColliderHit pass the target to HandleHitByPlayer,
    /// and both do nothing while dead.
    /// </summary>
    public void OnTriggerEnter(Collider inOtherCollider)
    {
        PlayerOrAxeTarget target = inOtherCollider.gameObject.GetComponent<PlayerOrAxeTarget>();
        if (target != null)
        {
            if (!IsDead)
            {
                target.HandleHitByPlayer(this);
            }
        }
    }

    public void OnControllerColliderHit(ControllerColliderHit inHit)
    {
        PlayerOrAxeTarget target = inHit.gameObject.GetComponent<PlayerOrAxeTarget>();
        if (target != null)
        {
            if (!IsDead)
            {
                target.HandleHitByPlayer(this);
            }
        }
    }

    /// <summary>
    /// Removes gold by adding a negative amount, with no lower limit applied here.
    /// </summary>
    public void HandleGoldStolen(int inGoldToSteal)
    {
        _CurrencyBank.AddCurrency(CurrencyType.Gold, -inGoldToSteal);
    }

    /// <summary>
    /// Cheat keys are read only in the editor.
    /// </summary>
    private void HandleKeyboardInput()
    {
        if (_Mount != null)
        {
            HandleMountedKeyboardInput();
        }
        if (Application.isEditor)
        {
            CheatManager.Instance.HandleKeyboardInput();
        }
    }

    /// <summary>
    /// Ignored while dead. Mounted stops walking and makes TakeDamage ignore hits. The character is
    /// parented to the mount point with a zero local pose, and the camera switches to tracking the
    /// mount over half a second.
    /// </summary>
    public void StartMounting(RunningMount inRunningMount)
    {
        if (!IsDead)
        {
            MiniGameType = global::MiniGameType.RunningMount;
            _IsMounted = true;
            _MovementState = MovementState.Mounted;
            // Mounting cancels a throw that is being drawn or waiting to be released.
            if (_IsCocked)
            {
                _IsCocked = false;
                DropAxe();
                AxePath.HidePath();
            }
            else if (CockedAxe != null)
            {
                DropAxe();
            }
            _Mount = inRunningMount;
            MaxAxeGame.Instance.CameraDolly.StartTransition(CameraTrackingMode.TrackMaxMountBase, .5f);
            _Animation.CrossFade("RideMammoth");
            transform.parent = inRunningMount.MountPoint;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            inRunningMount.HandleMounted();
        }
    }

    /// <summary>
    /// Tilt only matters while a mount is set.
    /// </summary>
    private void HandleTiltInput()
    {
        if (_Mount != null)
        {
            _Mount.HandleTiltInput();
        }
    }

    /// <summary>
    /// The Dismounter is updated by Update every frame until FinishDismounting returns the
    /// character to walking.
    /// </summary>
    public void Dismount()
    {
        _Dismounter = new Dismounter(this);
        _Animation.CrossFade("RollLoop", .2f);
        _Mount = null;
        _IsMounted = false;
        MiniGameType = global::MiniGameType.MaxWalk;
        _MovementState = MovementState.Dismounting;
    }

    public void FinishDismounting()
    {
        PlayRunAnimation();
        _Dismounter = null;
        _MovementState = MovementState.Walking;
    }

    /// <summary>
    /// Cost depends only on how many resurrections have been paid for.
    /// </summary>
    public int CostToResurrect { get { return MaxAxeGame.Instance.GetCostToResurrect(PaidForResurrectionCount); } }
    public bool CanResurrect
    {
        get
        {
            // Needs tutorial stage above 0 and a positive cost.
            return (int)PersistentPlayerData.Instance.TutorialStage > 0 && CostToResurrect > 0;
        }
    }
    public void ResurrectFromPayment()
    {
        // Paying raises the count passed to GetCostToResurrect for the next cost; resurrecting
        // from dice leaves the count unchanged.
        PaidForResurrectionCount++;
        Resurrect(_MaxHealth);
    }
    public void ResurrectFromDice()
    {
        Resurrect(_MaxHealth);
    }
    /// <summary>
    /// Kills nearby enemies, adds invulnerability and plays an effect that is destroyed after 3
    /// seconds. The death animation then plays backwards from its end, and StopIdle returns the
    /// character to Walking once it finishes. IsDead turns false at once because the state becomes
    /// Resurrecting.
    /// </summary>
    public void Resurrect(int inHealth)
    {
        SpellHelper.DoKillAll(this, 10000f);
        MaxAxeGame.Instance.SetMusicPitchDirection(1);
        Invulnerability.AddTime(_TimeInvulnerablePostResurrection);
        GameObject effect = (GameObject)Instantiate(_ResurrectionEffectPrefab, transform.position, _ResurrectionEffectPrefab.transform.rotation);
        effect.transform.parent = _ResurrectionBase;
        Destroy(effect, 3f);
        Health = inHealth;
        _MovementState = MovementState.Resurrecting;
        _DeathAnimationState.speed = -1;
        _DeathAnimationState.normalizedTime = 1f;
        Invoke("StopIdle", _DeathAnimationState.length);
    }

    /// <summary>
    /// Schedules StopBelching by name after inDuration seconds.
    /// </summary>
    public void StartBelching(float inDuration)
    {
        Invoke("StopBelching", inDuration);
    }
    private void StopBelching()
    {
    }
}
