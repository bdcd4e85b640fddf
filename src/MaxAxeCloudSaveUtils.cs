/*
 * Decides between an incoming cloud save and the local save. ReceiveIncomingCloudData parses the
 * cloud data and copies the mergeable skin between both copies, then applies the cloud copy at
 * once if IsSaveDataObviouslyBetterThanOtherData finds it no worse in any check. Otherwise a
 * dialog lets the player pick, and HandleDataChoice either uploads the chosen data or applies it
 * as cloud data, resolving the conflict version either way.
 */
using System;
using UnityEngine;

public static class MaxAxeCloudSaveUtils {

    public static bool ReceiveIncomingCloudData(Action inOnChooseLocal) {
        CloudSaveManager.CloudDataAndConflictVersion cloudData = PlatformServices.Instance.CloudSaveManager.ReceivedCloudSaveData;
        if (cloudData != null) {
            PersistentPlayerData serverData = new PersistentPlayerData(cloudData.Data);
            PersistentPlayerData localData = PersistentPlayerData.Instance;
            
            MergeMergeableData(serverData, localData);
            
            if (IsSaveDataObviouslyBetterThanOtherData(serverData, localData)) {
                UseCloudData(cloudData.ConflictVersion, serverData);
            } else {

                DataChoiceDialog dataChoice = (DataChoiceDialog) MenuManager.Instance.PushMenu(
                     "DataChoiceDialog" , MenuTransitionType.ScrollInFromLeft );

                dataChoice.Init( localData , serverData , 
                    (PersistentPlayerData inData , int inChoiceIndex) => HandleDataChoice(cloudData.ConflictVersion, inData, inChoiceIndex, inOnChooseLocal) );

            }
            // True means cloud data was present and handled, not that it was applied; the choice
            // may still be pending in the dialog.
            return true;
        }
        else {
            // No received cloud data, so nothing is done.
            return false;
        }
    }

    /// <summary>
    /// Applies the data locally, resolves the conflict version by sending its JSON back, then loads
    /// the MainMenu scene.
    /// </summary>
    public static void UseCloudData(string inConflictVersion, PersistentPlayerData inCloudData) {
        PersistentPlayerData.Instance.UseCloudData(inCloudData);
        PlatformServices.Instance.CloudSaveManager.ResolveData(inConflictVersion, inCloudData.GetAsJSON().ToString());
        UnityEngine.Application.LoadLevel("MainMenu");
    }
    
    
    /// <summary>
    /// Any index other than 0 is treated as the server choice. The local path resolves but loads no
    /// scene, leaving the follow-up to inOnChooseLocal.
    /// </summary>
    public static void HandleDataChoice(string inConflictVersion, PersistentPlayerData inData, int inChoiceIndex, Action inOnChooseLocal) {
        // index 0 is local, 1 is server
        if (inChoiceIndex == 0) {
            // resolving will send an upload to the cloud to take our info
           PlatformServices.Instance.CloudSaveManager.ResolveData(inConflictVersion, inData.GetAsJSON().ToString() );
        
           inOnChooseLocal();
        }
        else {
            UseCloudData(inConflictVersion, inData);
        }
        
    }
    
    /// <summary>
    /// Prefers inA; returns string.Empty rather than null when both are null or empty.
    /// </summary>
    public static string GetNonEmptyString(string inA, string inB) {
        if (!string.IsNullOrEmpty(inA)) {
            return inA;
        }
        else if (!string.IsNullOrEmpty(inB)) {
            return inB;
        }
        else {
            return string.Empty;
        }
    }
    
    /// <summary>
    /// The local skin wins, and the result only fills whichever side is empty. Example: local empty
    /// and cloud "red" gives both "red"; local "blue" and cloud "red" stay unchanged.
    /// </summary>
    public static void MergeMergeableData(PersistentPlayerData inCloudData, PersistentPlayerData inLocalData) {
        string skin = GetNonEmptyString(inLocalData.PlayerSkin, inCloudData.PlayerSkin);
        if (!string.IsNullOrEmpty(skin)) {
            if (string.IsNullOrEmpty(inLocalData.PlayerSkin)) {
                inLocalData.PlayerSkin = skin;
            }
            
            if (string.IsNullOrEmpty(inCloudData.PlayerSkin)) {
                inCloudData.PlayerSkin = skin;
            }
        }
    }
    
    /// <summary>
    /// Checks run in order and any check in which the cloud copy is behind returns false; true only
    /// when it passes every check.
    /// </summary>
    public static bool IsSaveDataObviouslyBetterThanOtherData(PersistentPlayerData inCloudData, PersistentPlayerData inLocalData) {
        if (inCloudData.PlayerLevelNum < inLocalData.PlayerLevelNum) {
            Debug.Log("Cloud data level is lower than local data, requires conflict resolution");
            return false;
        }

        Debug.Log("Cloud level is " + inCloudData.PlayerLevelNum + " and local level is " + inLocalData.PlayerLevelNum);
        // XP is compared only when both saves have the same PlayerLevelIndex.
        if (inCloudData.PlayerLevelIndex == inLocalData.PlayerLevelIndex && inCloudData.XPThisLevel < inLocalData.XPThisLevel) {
            Debug.Log("Cloud data xp is lower than local data, requires conflict resolution");
            return false;
        }
        Debug.Log("Cloud xp " + inCloudData.XPThisLevel + " and local xp is " + inLocalData.XPThisLevel);
        
        if (!inCloudData.AccountData.HasAllTransactions(inLocalData.AccountData)) {
            Debug.Log("Cloud data missing transactions in local data, requires conflict resolution");
            return false;
        }
        Debug.Log("Cloud data has " + inCloudData.AccountData.Transactions.Count + " transactions and local data has " +inLocalData.AccountData.Transactions.Count + " transactions ");
        

        // Item wealth is added to the Clone results, not to the saves' own PlayerBank objects.
        PlayerBank cloudBank = inCloudData.PlayerBank.Clone();
        PlayerBank localBank = inLocalData.PlayerBank.Clone();
        // add in all the items
        ItemUtils.AddInItemWealth(cloudBank, inCloudData);
        ItemUtils.AddInItemWealth(localBank, inLocalData);

        int cloudGoldEquivalent = ItemUtils.GetGoldEquivalent(cloudBank);
        int localGoldEquivalent = ItemUtils.GetGoldEquivalent(localBank);
        // Cloud may trail by up to the threshold converted to gold. Example: threshold 5,
        // GoldPerHard 100, local 10000: cloud 9600 passes, 9400 fails because 9400 < 9500.
        if (cloudGoldEquivalent < localGoldEquivalent - TuningVariables.Instance.CloudConflictHardCurrencyThreshold*TuningVariables.Instance.GoldPerHard) {
            Debug.Log("Cloud data soft currency equivalent lower than local data, requires conflict resolution");
            return false;
        }
        Debug.Log("Cloud gold equivalent is " + cloudGoldEquivalent + " and local is " + localGoldEquivalent);
        
        int cloudHardEquivalent = ItemUtils.GetHardEquivalent(cloudBank);
        int localHardEquivalent = ItemUtils.GetHardEquivalent(localBank);
        if (cloudHardEquivalent < localHardEquivalent - TuningVariables.Instance.CloudConflictHardCurrencyThreshold) {
            Debug.Log("Cloud data hard currency equivalent lower than local data, requires conflict resolution");
            return false;
        }
        Debug.Log("Cloud hard equivalent is " + cloudHardEquivalent + " and local is " + localHardEquivalent);
        
        Debug.Log("Cloud data is clearly better...auto resolving with cloud data");
        return true;
    }
    
    
    
}
