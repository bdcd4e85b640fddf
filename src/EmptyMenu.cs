/*
 * Menu with only the base setup, transition updates and GUI, plus the shared popup dialog drawn
 * after it.
 */
using UnityEngine;

public class EmptyMenu : BaseMenu
{
    private void Start()
    {
        this.InitBaseMenu();
    }

    protected override void HandleTransitionComplete(bool inIsVisible)
    {
    }

    public override void Update()
    {
        this.UpdateTransition();
    }

    private void OnGUI()
    {
        this.DoBaseMenuGUI();
        SharedUI.Instance.PopupDialog.DoGUI();
    }
}
