/*
 * Drives the multiplayer button on the main menu: its visibility, its icon, a challenge-count
 * sticker, a tutorial finger and the prize dialog. Init resets the state and, when multiplayer is
 * enabled, subscribes to MultiplayerManager events and asks it to sync, so the owner calls
 * UnregisterDelegates before dropping this object. A prize notice is held as a transaction id plus
 * a list of goods until the button is pressed; the press opens the prize dialog and clears them.
 * The icon shows a held prize first, then a current tournament.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
class MainMenuMultiplayer
{
    NGUIMainMenu                    _MainMenu;

    [SerializeField] GameObject     _MultiplayerButton = null;
    [SerializeField] UISprite       _MultiplayerSprite;

    [SerializeField] GameObject     _MultiplayerChallengeSticker;
    [SerializeField] UILabel        _MultiplayerChallengeLabel;    
    
    [SerializeField] GameObject _MultiplayerTutorialFinger;
    [SerializeField] MultiplayerPrizeDialog _MultiplayerPrizeDialog;

    /// <summary>
    /// Both fields are set together by HandleMultiplayerVirtualGoodsAvailable and cleared together
    /// when the prize dialog opens; a non-null list means a prize is waiting.
    /// </summary>
    string _VirtualGoodsTransactionId = null;
    List<string> _VirtualGoodsAvailable = null;

    MultiplayerManager.Tournament _CurrentTournament = null;

    public void Init(NGUIMainMenu inMainMenu)
    {
        _MainMenu = inMainMenu;

        bool isMultiplayerEnabled = PersistentPlayerData.Instance.IsMultiplayerEnabled;

        _MultiplayerTutorialFinger.gameObject.SetActive(false);

        _MultiplayerButton.SetActive(isMultiplayerEnabled);

        _VirtualGoodsTransactionId = null;
        _VirtualGoodsAvailable = null;

        _CurrentTournament = null;
        UpdateIcon();

        if (isMultiplayerEnabled)
        {
            MultiplayerManager.Instance.OnChallengeCountUpdated += HandleMultiplayerChallengeCountUpdated;
            MultiplayerManager.Instance.OnTournamentInfoUpdated += HandleMultiplayerTournamentInfoUpdated;
            MultiplayerManager.Instance.OnVirtualGoodsAvailable += HandleMultiplayerVirtualGoodsAvailable;

            _MultiplayerChallengeSticker.SetActive(false);
            MultiplayerManager.Instance.SyncChallengeCounts();
            MultiplayerManager.Instance.SyncTournamentInfo();
            MultiplayerManager.Instance.SyncVirtualGoods();

            // Cheat prizes go through the same handler as real prize notices, so they get the same
            // recorded-transaction check and icon update.
            AddCheatPrizes();
        }

    }

    public void UnregisterDelegates()
    {
        MultiplayerManager.Instance.OnChallengeCountUpdated -= HandleMultiplayerChallengeCountUpdated;
        MultiplayerManager.Instance.OnTournamentInfoUpdated -= HandleMultiplayerTournamentInfoUpdated;
        MultiplayerManager.Instance.OnVirtualGoodsAvailable -= HandleMultiplayerVirtualGoodsAvailable;
    }

    void AddCheatPrizes()
    {
        string cheatPrizeId = CheatManager.Instance.TournamentPrizeTransactionId;
        List<string> cheatPrizes = CheatManager.Instance.TournamentPrizes;
        if (cheatPrizes != null && cheatPrizes.Count > 0)
        {
            if (string.IsNullOrEmpty(cheatPrizeId))
            {
                // Without a set id, a random number from 0 to 99999999 becomes the transaction id.
                cheatPrizeId = UnityEngine.Random.Range(0, 100000000).ToString();
            }
            HandleMultiplayerVirtualGoodsAvailable(cheatPrizeId, cheatPrizes);
        }
    }

    void HandleMultiplayerChallengeCountUpdated(string inCount)
    {
        Debug.Log("HandleMultiplayerChallengeCountUpdated: " + inCount);
        // The count arrives as text. Only the exact string "0" hides the sticker; any other value,
        // including an empty string, is shown as is.
        if (inCount != "0")
        {
            _MultiplayerChallengeSticker.gameObject.SetActive(true);
            _MultiplayerChallengeLabel.text = inCount;
        }
        else
        {
            _MultiplayerChallengeSticker.gameObject.SetActive(false);
        }
    }

    void HandleMultiplayerTournamentInfoUpdated(MultiplayerManager.Tournament inTournament)
    {
        if (inTournament != null)
        {
            Debug.Log("HandleMultiplayerTournamentInfoUpdated: " + inTournament);
        }

        // A null tournament is stored too, which returns the icon from trophy to default unless a
        // prize is waiting.
        _CurrentTournament = inTournament;
        UpdateIcon();
    }

    private void UpdateIcon()
    {
        // A waiting prize takes priority over a tournament, and a tournament takes priority over
        // the plain icon.
        if (_VirtualGoodsAvailable != null)
        {
            _MultiplayerSprite.spriteName = "MultiplayerWinIcon";
        }
        else if (_CurrentTournament != null)
        {
            _MultiplayerSprite.spriteName = "MultiplayerTrophyIcon";
        }
        else
        {
            _MultiplayerSprite.spriteName = "MultiplayerIcon";
        }
    }

    public void HandleMultiplayerVirtualGoodsAvailable(string inTransactionId, List<string> inVirtualGoods)
    {
        // A transaction already recorded in the account data is acknowledged right away with true
        // and is never shown again.
        if (PersistentPlayerData.Instance.AccountData.HasRecordedTransaction(inTransactionId))
        {
            MultiplayerManager.Instance.AcknowledgeVirtualGoods(inTransactionId, true);
            return;
        }

        // An empty list is ignored, and a non-empty one replaces any prize already waiting.
        if (inVirtualGoods.Count > 0)
        {
            _VirtualGoodsAvailable = inVirtualGoods;
            _VirtualGoodsTransactionId = inTransactionId;
            UpdateIcon();
        }
    }

    public void ShowMultiplayerTutorial()
    {
        EnableTutorialUI();
    }

    public void EnableTutorialUI()
    {
        _MultiplayerTutorialFinger.gameObject.SetActive(true);
        _MainMenu.SetTutorialText(LM.Localize("MultiplayerTut"));
    }

    public bool HandleMultiplayerButtonPressed()
    {
        DisableTutorialUI();

        // Saves only the first time the flag flips, not on every press.
        if (!PersistentPlayerData.Instance.HasSeenMultiplayerTutorial)
        {
            PersistentPlayerData.Instance.HasSeenMultiplayerTutorial = true;
            PersistentPlayerData.Instance.Save();
        }

        // Returns true when no prize is waiting; false means a prize dialog was opened instead.
        if (_VirtualGoodsAvailable == null)
        {
            return true;
        }

        MultiplayerPrizeDialog prizeDialog = ((GameObject)UnityEngine.Object.Instantiate(_MultiplayerPrizeDialog.gameObject)).GetComponent<MultiplayerPrizeDialog>();
        prizeDialog.Init(_VirtualGoodsTransactionId, _VirtualGoodsAvailable);
        Transform prizeDialogTransform = prizeDialog.transform;
        // The dialog is parented to the NGUI root at unit scale and centred, rather than placed
        // under the main menu.
        prizeDialogTransform.parent = NGUIRoot.Instance.RootTransform;
        prizeDialogTransform.localScale = Vector3.one;
        prizeDialogTransform.localPosition = Vector3.zero;
        // Clearing here means each prize notice is offered once.
        _VirtualGoodsAvailable = null;
        _VirtualGoodsTransactionId = null;
        UpdateIcon();

        return false;
    }

    public void DisableTutorialUI()
    {
        _MultiplayerTutorialFinger.gameObject.SetActive(false);
        _MainMenu.SetTutorialText(null);
    }
}
