/*
 * Menu where the player spends dice tokens to roll for a reward. Start subscribes to currency
 * changes, moves the HUD away, spawns the dice-and-camera prefab and fills the labels, and
 * OnDestroy undoes each of these. RollDice starts Roll only while Idle; Roll uses a token, picks a
 * DiceTable entry, rolls the dice, plays a label tween and applies the reward through ApplyReward,
 * and for a dead player ends the game once tokens run out. With no game Player, rewards are
 * skipped and the labels show placeholder values.
 */
using System.Collections;
using UnityEngine;

public class NGUIDiceMenu : BaseMenu
{
    // inspector
    [SerializeField]
    private UILabel _DescriptionLabel;
    [SerializeField]
    private UILabel _DetailLabel;

    [SerializeField]
    private UILabel _BlingoniteLabel;
    [SerializeField]
    private TweenColor _BlingoniteColor;
    [SerializeField]
    private TweenScale _BlingoniteScale;

    [SerializeField]
    private UILabel _GoldLabel;
    [SerializeField]
    private TweenColor _GoldColor;
    [SerializeField]
    private TweenScale _GoldScale;

    [SerializeField]
    private UILabel _RezLabel;
    [SerializeField]
    private TweenColor _RezColor;
    [SerializeField]
    private TweenScale _RezScale;

    [SerializeField]
    private UILabel _LastRunScoreLabel;
    [SerializeField]
    private TweenColor _LastRunScoreColor;
    [SerializeField]
    private TweenScale _LastRunScoreScale;

    [SerializeField]
    private UILabel _DiceCountLabel;
    [SerializeField]
    private TweenColor _DiceCountColor;
    [SerializeField]
    private TweenScale _DiceCountScale;

    [SerializeField]
    private UISprite _TappyHand;

    // prefab building stuff
    [SerializeField]
    private GameObject _DiceAndCameraPrefab;
    [SerializeField]
    private AudioClip _DiceRollCraps;
    [SerializeField]
    private AudioClip _DiceRollGoldReward;
    [SerializeField]
    private AudioClip _DiceRollScoreReward;
    [SerializeField]
    private AudioClip _DiceRollDiceToken;
    [SerializeField]
    private AudioClip _DiceRollResurrection;
    [SerializeField]
    private AudioClip _DiceRollAudioClip;
    [SerializeField]
    private DiceTable _DiceTable;
    

    /// <summary>
    /// Starts as Idle, the enum's first member; Roll sets IsRolling so RollDice ignores taps
    /// mid-roll.
    /// </summary>
    private NGUIDiceMenu.State _State;   

    private Dice _Dice;
    private Player _Player;

    private void Start()
    {
        // Must be matched by the unsubscribe in OnDestroy, or the persistent bank keeps calling
        // into a destroyed menu.
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += UpdatePlayerStatsDisplay;

        // ensure our loader is there
        SharedUI.Instance.EnsureLoaded();

        // push it down windy way, that mountain is not our level
        if (HUDBatcher.Instance != null)
        {
            // Moved 1000 units up while this menu is open; OnDestroy puts it back at zero.
            HUDBatcher.Instance.transform.localPosition = new Vector3(0, 1000);
        }

        DisableAllTweens();

        // _Player stays null when there is no game instance, and every later use of it is guarded
        // by a truth test.
        _Player = MaxAxeGame.Instance ? MaxAxeGame.Instance.Player : null;
        // init labels
        _DescriptionLabel.text = LM.Localize("Roll The Bones!");
        _DetailLabel.text = string.Empty;

        // create the dice table and that evil camera
        GameObject diceCamera = (GameObject)Instantiate(_DiceAndCameraPrefab);
        // OnDestroy and the resurrection reward remove this whole spawned object by destroying the
        // Dice's parent GameObject.
        _Dice = diceCamera.GetComponentInChildren<Dice>();
        _Dice.Init(_DiceTable);

        // update the player stats and display
        UpdatePlayerStatsDisplay();
        
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_DetailLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_DescriptionLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(_DiceCountLabel, 0.7f);
    }

    private void OnDestroy()
    {
        PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= UpdatePlayerStatsDisplay;

        if (HUDBatcher.Instance != null)
        {
            HUDBatcher.Instance.transform.localPosition = Vector3.zero;
        }

        // clean up dice camera
        if (_Dice != null)
        {
            Destroy(_Dice.transform.parent.gameObject);
            _Dice = null;
        }
    }

    /// <summary>
    /// StartCoroutine runs this body synchronously up to its first yield, so _State is IsRolling
    /// before RollDice returns and a second tap is ignored.
    /// </summary>
    private IEnumerator Roll()
    {
        _TappyHand.enabled = false;
        
        // start
        DisableAllTweens();
        UIAudioManager.Instance.PlayUIAudio(_DiceRollAudioClip);

        // use one dice token 
        if (_Player)
        {
            _Player.ConsumeDiceToken();
            _DiceCountLabel.text = LM.Localize("Rolls Left") + ": " + (_Player ? _Player.DiceTokenCount : 99);
        }


        _State = NGUIDiceMenu.State.IsRolling;
        _DescriptionLabel.text = LM.Localize("Rolling...");
        _DetailLabel.text = string.Empty;

        DiceTable.DiceTableEntry entry = null;

        // The cheat roll applies only in the editor; an unknown name returns null and falls
        // through to a random entry.
        if (Application.isEditor && !string.IsNullOrEmpty(CheatManager.Instance.DiceRollName))
            entry = _DiceTable.GetEntryByName(CheatManager.Instance.DiceRollName);

        if (entry == null)
            entry = _DiceTable.GetRandomEntry();
        _Dice.Roll(_DiceTable, entry);

        // show the dice for a moment
        yield return StartCoroutine(Utils.WaitWhenPaused(1.0f));

        // did we actually get a prize?
        if (entry == null)
        {
            _DescriptionLabel.text = LM.Localize("Craps");
            _DetailLabel.text = string.Empty;
            UIAudioManager.Instance.PlayUIAudio(_DiceRollCraps);
        }
        else
        {
            _DescriptionLabel.text = LM.Localize(entry.Name);
            _DetailLabel.text = entry.Description;

            // do the reward
            yield return StartCoroutine(ApplyReward(entry));
        }

        // wait another moment and handle "end of game" factors
        if (_Player && _Player.IsDead)
        {
            if (_Player.DiceTokenCount == 0)
            {
                yield return StartCoroutine(Utils.WaitWhenPaused(2.0f));
            }
            HandleUsedACoin();
        }

        _TappyHand.enabled = true;
        _State = NGUIDiceMenu.State.Idle;
        UpdatePlayerStatsDisplay();
    }

    /// <summary>
    /// Start the roll coroutine
    /// </summary>
    public void RollDice()
    {
        // Starting by name lets the coroutine be stopped with StopCoroutine("Roll").
        if (_State == State.Idle)
        {
            StartCoroutine("Roll");
        }
    }

    /// <summary>
    /// Each FX helper plays its clip, enables the label's color tween and restarts its scale tween;
    /// DisableAllTweens turns them off again.
    /// </summary>
    private void DoGetGoldFX()
    {
        UIAudioManager.Instance.PlayUIAudio(_DiceRollGoldReward);
        _GoldColor.enabled = true;
        _GoldScale.ResetToBeginning();
        _GoldScale.enabled = true;
    }

    private void DoGetDiceFX()
    {
        UIAudioManager.Instance.PlayUIAudio(_DiceRollDiceToken);
        _DiceCountColor.enabled = true;
        _DiceCountScale.ResetToBeginning();
        _DiceCountScale.enabled = true;
    }

    private void DoGetRezFX()
    {
        UIAudioManager.Instance.PlayUIAudio(_DiceRollResurrection);
        _RezColor.enabled = true;
        _RezScale.ResetToBeginning();
        _RezScale.enabled = true;
    }

    private void DoGetBlingFX()
    {
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.SuccessfulIAP);
        _BlingoniteColor.enabled = true;
        _BlingoniteScale.ResetToBeginning();
        _BlingoniteScale.enabled = true;
    }

    private void DoGetScoreFX()
    {
        UIAudioManager.Instance.PlayUIAudio(_DiceRollScoreReward);
        _LastRunScoreColor.enabled = true;
        _LastRunScoreScale.ResetToBeginning();
        _LastRunScoreScale.enabled = true;
    }

    /// <summary>
    /// The FX always plays, but the reward needs a Player. Resurrection waits a second, switches to
    /// the game HUD, schedules ResurrectFromDice to fire after the fade, unpauses the clock and
    /// removes the dice.
    /// </summary>
    private IEnumerator ApplyReward(DiceTable.DiceTableEntry inEntry)
    {
        switch (inEntry.RewardType)
        {
            case DiceTable.RewardType.Gold:
                DoGetGoldFX();
                if(_Player)
                    _Player.ReceiveCurrency(CurrencyType.Gold, inEntry.Value, true);
                break;

            case DiceTable.RewardType.DiceTokens:
                DoGetDiceFX();
                if(_Player)
                    _Player.ReceiveDiceTokens(inEntry.Value, true);
                break;

            case DiceTable.RewardType.Resurrection:
                DoGetRezFX();
                if(_Player)
                {
                    yield return StartCoroutine(Utils.WaitWhenPaused(1.0f));
                    MenuManager.Instance.SetTopMenu("NGUIGameHUD", MenuTransitionType.FadeIn, DefaultMenuTransitionTime);
                    _Player.Invoke("ResurrectFromDice", DefaultMenuTransitionTime);
                    GameClock.Instance.IsPaused = false;
                    // The whole prefab root, camera included, is destroyed here, as a destroyed
                    // Dice would compare equal to null in OnDestroy.
                    Destroy(_Dice.transform.parent.gameObject);
                    // Clearing the field makes OnDestroy skip its own cleanup of the
                    // already-destroyed dice.
                    _Dice = null;
                    yield return StartCoroutine(Utils.WaitWhenPaused(DefaultMenuTransitionTime));
                }
                break;

            case DiceTable.RewardType.Score:
                DoGetScoreFX();
                if(_Player)
                    _Player.ReceiveScoreOutsideOfCombo(inEntry.Value, false);
                break;

            case DiceTable.RewardType.Blingonite:
                DoGetBlingFX();
                if(_Player)
                    _Player.ReceiveCurrency(CurrencyType.Hard, inEntry.Value, true);
                break;
        }
    }

    /// <summary>
    /// Zero tokens fades this menu out and hands off to the game-over menu; otherwise the menu
    /// returns to Idle.
    /// </summary>
    private void HandleUsedACoin()
    {
        if (_Player && _Player.DiceTokenCount == 0)
        {
            StartTransition(MenuTransitionType.FadeOut, DefaultMenuTransitionTime);
            MaxAxeGame.Instance.HandleGameOverAndShowMenu();
        }
        else
        {
            _State = NGUIDiceMenu.State.Idle;
        }
    }

    /// <summary>
    /// Resets each tween and writes its from color back to the widget, so a stopped color tween
    /// does not leave its label mid-fade.
    /// </summary>
    private void DisableAllTweens()
    {
        _BlingoniteColor.ResetToBeginning();
        _BlingoniteColor.enabled = false;
        _BlingoniteColor.GetComponent<UIWidget>().color = _BlingoniteColor.from;
        _BlingoniteScale.ResetToBeginning();
        _BlingoniteScale.enabled = false;

        _GoldColor.ResetToBeginning();
        _GoldColor.enabled = false;
        _GoldColor.GetComponent<UIWidget>().color = _GoldColor.from; 
        _GoldScale.ResetToBeginning();
        _GoldScale.enabled = false;

        _RezColor.ResetToBeginning();
        _RezColor.enabled = false;
        _RezColor.GetComponent<UIWidget>().color = _RezColor.from;
        _RezScale.ResetToBeginning();
        _RezScale.enabled = false;

        _LastRunScoreColor.ResetToBeginning();
        _LastRunScoreColor.enabled = false;
        _LastRunScoreColor.GetComponent<UIWidget>().color = _LastRunScoreColor.from;
        _LastRunScoreScale.ResetToBeginning();
        _LastRunScoreScale.enabled = false;
        
        _DiceCountColor.ResetToBeginning();
        _DiceCountColor.enabled = false;
        _DiceCountColor.GetComponent<UIWidget>().color = _DiceCountColor.from;
        _DiceCountScale.ResetToBeginning();
        _DiceCountScale.enabled = false;
    }

    /// <summary>
    /// Shown totals are the saved bank plus this run's bank: 1,000 saved gold and 250 picked up
    /// display as 1,250. Without a Player an empty bank is added and the dice and score labels show
    /// placeholder values.
    /// </summary>
    private void UpdatePlayerStatsDisplay()
    {
        PlayerBank inGameBank = _Player ? _Player.CurrencyBank : new PlayerBank();

        // update dice count labels
        _DiceCountLabel.text = LM.Localize("Rolls Left") + ": " + (_Player ? _Player.DiceTokenCount : 99);
        _LastRunScoreLabel.text = _Player ? _Player.Score.ToString("n0") : "9,876,543,210";

        // update currency labels
        _GoldLabel.text = (PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Gold) + inGameBank.GetCurrentValue(CurrencyType.Gold)).ToString("N0");
        _BlingoniteLabel.text = (PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Hard) + inGameBank.GetCurrentValue(CurrencyType.Hard)).ToString("N0");
        _RezLabel.text = (PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Rez) + inGameBank.GetCurrentValue(CurrencyType.Rez)).ToString("N0");
    }

    /// <summary>
    /// Idle allows a new roll; IsRolling blocks RollDice until Roll finishes.
    /// </summary>
    private enum State
    {
        Idle,
        IsRolling
    }
}
