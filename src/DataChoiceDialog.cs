/*
 * Dialog that shows local and cloud save data side by side and asks the player to pick one. Init
 * fills one element per side, each with a click handler that tags its data with index 0 for local
 * or 1 for online. A click opens a confirmation popup, and the stored choice callback gets that
 * data and index only after the player confirms.
 */
using System;
using UnityEngine;

internal class DataChoiceDialog : BaseMenu
{
    [SerializeField]
    private UIWidgetReplacer _LocalElementReplacer;
    [SerializeField]
    private UIWidgetReplacer _OnlineElementReplacer;
    [SerializeField]
    private DataChoiceConfirmationPopUp _ConfirmationPopupPrefab;

    private Action<PersistentPlayerData, int> _OnChoice;

    private DataChoiceElement _LocalElement;
    private DataChoiceElement _OnlineElement;

    public void Start()
    {
        // In the dialog's own test scene, it fills itself with the current save on both sides and
        // no callback.
        if (Application.loadedLevelName == "DataChoiceDialogTester")
        {
            this.Init(PersistentPlayerData.Instance, PersistentPlayerData.Instance, null);
        }
    }

    public void Init(
        PersistentPlayerData inLocalData,
        PersistentPlayerData inCloudData,
        Action<PersistentPlayerData, int> inOnChoice)
    {
        this._LocalElement = this._LocalElementReplacer.ReplaceAndNuke().GetComponent<DataChoiceElement>();
        this._LocalElement.Init(inLocalData, inPPD => { this.HandleButtonClicked(inPPD, 0); });

        this._OnlineElement = this._OnlineElementReplacer.ReplaceAndNuke().GetComponent<DataChoiceElement>();
        this._OnlineElement.Init(inCloudData, inPPD => { this.HandleButtonClicked(inPPD, 1); });

        this._OnChoice = inOnChoice;
    }

    private void HandleButtonClicked(PersistentPlayerData inData, int inIndex)
    {
        DataChoiceConfirmationPopUp instance = Instantiate(this._ConfirmationPopupPrefab) as DataChoiceConfirmationPopUp;
        instance.Init(inData, () =>
            {
                this._OnChoice.Invoke(inData, inIndex);
            });
        // The popup sits beside the dialog under the same parent, at unit scale and at the
        // parent's origin.
        instance.transform.parent = this.transform.parent;
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
    }

    private void ShowConfirmationPopUp(PersistentPlayerData inData)
    {
    }

    private void ChooseLocal(PersistentPlayerData inData)
    {
        this.ShowConfirmationPopUp(inData);
    }

    private void ChooseOnline(PersistentPlayerData inData)
    {
        this.ShowConfirmationPopUp(inData);
    }

    /// <summary>
    /// Destroys the dialog object directly, without any transition.
    /// </summary>
    private void DoClose()
    {
        Destroy(this.gameObject);
    }
}
