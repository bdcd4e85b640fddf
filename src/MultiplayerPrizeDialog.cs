/*
 * Shows the prizes of one transaction one at a time, advancing on each claim press and adding each
 * reward to a private PlayerBank. After the last prize is claimed, SaveAndClose merges that bank
 * into the persistent one, records the transaction, saves, acknowledges it to MultiplayerManager
 * and destroys the dialog. Init must run first, since it sets the list and shows the first prize.
 */
using System.Collections.Generic;
using UnityEngine;

class MultiplayerPrizeDialog : MonoBehaviour
{
    /// <summary>
    /// Collects every prize of this transaction; nothing reaches the player's saved bank until
    /// SaveAndClose.
    /// </summary>
    private PlayerBank _RewardBank = new PlayerBank();

    [SerializeField]
    private UISprite _RewardSprite;
    [SerializeField]
    private UILabel _Description;
    [SerializeField]
    private GameObject _ItemGlow;
    [SerializeField]
    private Transform _TurnTable;

    /// <summary>
    /// Index of the next prize to show; Init resets it to 0, so an empty list throws
    /// ArgumentOutOfRangeException there.
    /// </summary>
    private int _NextGoodIndexToGrab = 0;
    private string _TransactionId;
    private List<string> _VirtualGoods;

    private GameObject _RewardObject;

    public void Init(string inTransactionId, List<string> inVirtualGoods)
    {
        _TransactionId = inTransactionId;
        _VirtualGoods = inVirtualGoods;
        _NextGoodIndexToGrab = 0;
        DoNextVirtualGood();
    }

    /// <summary>
    /// Show the next virtual good in the list
    /// </summary>
    public void DoNextVirtualGood()
    {
        // Entries read "Type.Name" or "Type.Name:Count", so "Currency.Gold:500" gives type
        // Currency, name Gold and count 500. Without a count it is 0; without a '.' split[1]
        // throws, and a non-numeric count makes int.Parse throw FormatException.
        string virtualGoodName = _VirtualGoods[_NextGoodIndexToGrab];
        _NextGoodIndexToGrab++;

        string[] split = virtualGoodName.Split('.');
        string virtualGoodType = split[0];
        string[] good = split[1].Split(':');
        string goodName = good[0];
        int goodCount = 0;

        if (good.Length > 1)
        {
            goodCount = int.Parse(good[1]);
        }

        switch (virtualGoodType)
        {
            case "Currency":
                InitForCurrencyReward(goodName, goodCount);
                break;
            case "Item":
                InitForItemReward(goodName);
                break;
            // An unhandled type only logs; the index has already advanced, so the entry is used
            // up.
            default:
                Debug.Log(virtualGoodType + " not yet handled as reward type");
                break;
        }
    }

    public void HandleClaimButton()
    {
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.SuccessfulIAP);
        // More prizes remaining means show the next one; after the last, save and close.
        if (_NextGoodIndexToGrab < _VirtualGoods.Count)
        {
            DoNextVirtualGood();
        }
        else
        {
            SaveAndClose();
        }
    }

    /// <summary>
    /// Init this dialog to display a weapon/item
    /// </summary>
    protected void InitForItemReward(string inItemName)
    {
        // Adds only the item's positive purchase bonuses, appending each to the text with no
        // separator between them, such as "500 Gold!!".
        ItemData item = ItemManager.Instance.GetItemByID(inItemName);
        CurrencyCollection bonusCurrency = item.CurrencyBonusOnPurchase;

        _RewardSprite.gameObject.SetActive(false);
        _ItemGlow.SetActive(true);

        _Description.text = string.Format("{0}\n", LM.Localize("YouWon"));
        foreach (KeyValuePair<CurrencyType, int> bonus in bonusCurrency)
        {
            if (bonus.Value > 0)
            {
                _RewardBank.AddCurrency(bonus.Key, bonus.Value);
                _Description.text += string.Format("{0:n0} {1}!!", bonus.Value, LM.Localize(bonus.Key.ToString()));
            }
        }
    }

    /// <summary>
    /// Init this dialog to display a currency
    /// </summary>
    protected void InitForCurrencyReward(string inCurrencyName, int inCount)
    {
        // Names that are not CurrencyType members, compared case-sensitively, fall back to Gold,
        // so Enum.Parse below only runs on a defined name.
        CurrencyType rewardType = CurrencyType.Gold;
        if (System.Enum.IsDefined(typeof(CurrencyType), inCurrencyName))
        {
            rewardType = (CurrencyType)System.Enum.Parse(typeof(CurrencyType), inCurrencyName);
        }
        _RewardBank.AddCurrency(rewardType, inCount);

        CurrencyInfo rewardInfo = CurrencyPrefabMap.Instance.GetCurrencyInfo(rewardType);
        SpawnRewardObject(rewardInfo.InGamePickup, rewardInfo.DisplayOffset, rewardInfo.DisplayScale);

        _RewardSprite.gameObject.SetActive(false);
        _ItemGlow.SetActive(true);

        // The n0 format adds group separators, such as 1,500 for 1500.
        _Description.text = string.Format("{0}\n{1:n0} {2}!!", LM.Localize("YouWon"), inCount, LM.Localize(rewardInfo.Name));
    }

    /// <summary>
    /// Save and close
    /// </summary>
    protected void SaveAndClose()
    {
        // The bank is merged and the transaction recorded before Save, so both persist together;
        // the acknowledgement is sent only after saving.
        PersistentPlayerData.Instance.PlayerBank.AddInBank(_RewardBank);
        PersistentPlayerData.Instance.AccountData.RecordTransaction(new AccountData.Transaction(_TransactionId, _TransactionId, "Grantoo"));
        PersistentPlayerData.Instance.Save();
        MultiplayerManager.Instance.AcknowledgeVirtualGoods(_TransactionId, true);
        Destroy(gameObject);
    }

    /// <summary>
    /// Replaces any earlier reward model, moves it to the NGUI layer so the UI camera draws it,
    /// strips its particles and sets its local pose under the turntable.
    /// </summary>
    private void SpawnRewardObject(GameObject inPrefab, Vector3 inOffset, Vector3 inScale)
    {
        if (_RewardObject != null)
        {
            Object.Destroy(_RewardObject);
        }

        _RewardObject = (GameObject)Instantiate(inPrefab);
        Utils.SetLayerRecursive(_RewardObject, LayerMask.NameToLayer("NGUI"));
        Utils.RemoveParticles(_RewardObject);
        _RewardObject.transform.parent = _TurnTable;
        _RewardObject.transform.localPosition = inOffset;
        _RewardObject.transform.localRotation = Quaternion.identity;
        _RewardObject.transform.localScale = inScale;
    }
}
