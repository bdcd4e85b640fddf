/*
 * Leaves the login bonus error screen in one of two ways: it loads the MainMenu scene with the
 * shop as its purpose, or it pops back to the previous menu.
 */
using UnityEngine;

public class LoginBonusErrorMenu : BaseMenu
{
    public bool ShouldGoToShopWhenDone { get; set; }

    public void GoToNextMenu(bool inDidWatchVideo)
    {
        if (ShouldGoToShopWhenDone)
        {
            PersistentPlayerData.Instance.MainMenuPurpose = MainMenuPurpose.Shop;
            Application.LoadLevel("MainMenu"); 
        }
        else
        {
            MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight);
        }   
    }
}
