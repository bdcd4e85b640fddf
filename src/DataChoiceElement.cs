/*
 * Card summarizing one save: player level and each currency balance, all with thousands
 * separators. Init shows its button and stores a callback that receives this save on press.
 * InitWithoutButton hides the button and sets no callback, for read-only display.
 */
using System;
using UnityEngine;

internal class DataChoiceElement : MonoBehaviour
{
    private PersistentPlayerData _Data;
    [SerializeField]
    private UILabel _LevelLabel;
    [SerializeField]
    private UILabel _GoldLabel;
    [SerializeField]
    private UILabel _BlingoniteLabel;
    [SerializeField]
    private UILabel _RezLabel;
    [SerializeField]
    private UILabel _ForestLabel;
    [SerializeField]
    private UILabel _WinterLabel;
    [SerializeField]
    private UILabel _EgyptLabel;
    [SerializeField]
    private UIEventTrigger _Button;
    /// <summary>
    /// Receives _Data when the button is pressed; after InitWithoutButton on a fresh element it
    /// stays null, so presses are ignored.
    /// </summary>
    private Action<PersistentPlayerData> _OnChoice;

    private void InitData(PersistentPlayerData inData)
    {
        this._Data = inData;
        this._LevelLabel.text = inData.PlayerLevelNum.ToString("n0");

        PlayerBank bank = inData.PlayerBank;
        this._GoldLabel.text = bank[CurrencyType.Gold].ToString("n0");
        // The label named Blingonite shows the Hard currency entry.
        this._BlingoniteLabel.text = bank[CurrencyType.Hard].ToString("n0");
        this._RezLabel.text = bank[CurrencyType.Rez].ToString("n0");
        this._ForestLabel.text = bank[CurrencyType.ForestToken].ToString("n0");
        this._WinterLabel.text = bank[CurrencyType.WinterToken].ToString("n0");
        this._EgyptLabel.text = bank[CurrencyType.EgyptToken].ToString("n0");
    }

    public void Init(PersistentPlayerData inData, Action<PersistentPlayerData> inOnChoice)
    {
        this._Button.gameObject.SetActive(true);
        this._OnChoice = inOnChoice;

        this.InitData(inData);
    }

    public void InitWithoutButton(PersistentPlayerData inData)
    {
        this._Button.gameObject.SetActive(false);

        this.InitData(inData);
    }

    public void HandleButtonPressed()
    {
        // The null check lets a press do nothing when no callback was given.
        if (this._OnChoice != null)
        {
            this._OnChoice.Invoke(this._Data);
        }
    }
}
