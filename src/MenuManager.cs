/*
 * Keeps one active menu plus a stack of saved states for the menus beneath it, and only the top
 * menu exists as a live object. Pushing saves the current menu's state and spawns the new menu.
 * Popping transitions the top menu out, respawns the previous menu from its saved name and hands
 * it the same SavedMenuState, so anything a menu keeps in Vars survives being covered. Transitions
 * rely on enum order: on a push the outgoing menu gets the value one below the requested type, and
 * on a pop the incoming menu gets the value one above it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SavedMenuState
{
    public SavedMenuState(string inName)
    {
        Name = inName;
    }
    
    public string Name;
    /// <summary>
    /// Per-menu values that travel with the state into the stack and back when the menu is
    /// respawned.
    /// </summary>
    public Dictionary<string, object> Vars = new Dictionary<string, object>();
}

public class MenuManager
{
    public SavedMenuState PreviouslyPoppedMenuState { get; private set; }
    public SavedMenuState PreviousMenuState { get { return _PreviousMenuStates.Count > 0 ? _PreviousMenuStates.Peek() : null; } }
    public int StackSize { get { return _PreviousMenuStates.Count; } }
    public BaseMenu TopMenu {  get { return _TopMenu; } }

    private BaseMenu _TopMenu;
    private Stack<SavedMenuState> _PreviousMenuStates = new Stack<SavedMenuState>();
    
    private MenuManager()
    {
    }
    
    static MenuManager _Instance = null;
    public static MenuManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new MenuManager();
            }
            return _Instance;
        }
    }

    public void SetOnlyMenuIfOnlyMenu(BaseMenu inMenu)
    {
        // Takes effect only while no menu is shown and nothing is stacked.
        if (_TopMenu == null && _PreviousMenuStates.Count == 0)
        {
            SetOnlyMenu(inMenu);
        }
    }

    /// <summary>
    /// Never do this unless there is not background menu or you don't care
    /// Just clears every
    /// </summary>
    public void SetOnlyMenu(BaseMenu inMenu)
    {
        _TopMenu = inMenu;
        string menuName;
        // Strips everything from the first "(" on, so "ShopMenu(Clone)" is saved as "ShopMenu"; a
        // name that starts with "(" or has none is kept whole.
        int charNumber = inMenu.name.IndexOf("(");
        if (charNumber > 0)
        {
            menuName = inMenu.name.Substring(0, charNumber);
        }
        else
        {
            menuName = inMenu.name;
        }
        _TopMenu.MenuState = new SavedMenuState(menuName);
        // Earlier states are dropped without destroying any live object, and the previous top menu
        // is simply no longer tracked.
        _PreviousMenuStates.Clear();
    }

    public BaseMenu SetTopMenu(string inMenuName, MenuTransitionType inTransitionType)
    {
        return SetTopMenu(inMenuName, inTransitionType, 0f);
    }
    
    public BaseMenu SetTopMenu(string inMenuName, MenuTransitionType inTransitionType, float inDuration)
    {
        BaseMenu newMenu = SpawnMenu(inMenuName);
        // A duration of zero or less falls back to the new menu's default transition time.
        float  workingDuration = inDuration > 0f ? inDuration : newMenu.DefaultMenuTransitionTime;

        PreviouslyPoppedMenuState = null;
        
        //Finish transition
        if (_TopMenu != null)
        {
            // With a transition, the old menu animates out using the type one below the requested
            // one; with None it is destroyed at once.
            if (inTransitionType != MenuTransitionType.None)
                _TopMenu.StartTransition((MenuTransitionType)((int)inTransitionType-1), workingDuration);
            else
                GameObject.Destroy(_TopMenu.gameObject);
        }
        
        if (inTransitionType != MenuTransitionType.None)
            newMenu.StartTransition(inTransitionType, workingDuration);
        
        _TopMenu = newMenu;
        // SetTopMenu on its own replaces the top menu without saving it, so the replaced menu
        // cannot be popped back.
        _TopMenu.MenuState = new SavedMenuState(inMenuName);
        if (newMenu.ShouldPlaySlideOnPush)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.MenuSlideClip);
        }
        return newMenu;
    }
    
    public BaseMenu PushMenuExclusive(string inMenuName, MenuTransitionType inTransitionType, float inDuration)
    {
        if (_TopMenu != null)
        {
            // If the entry just beneath is the menu being pushed, it is dropped first. With stack
            // [A, B] and C on top, pushing B leaves [A, C] rather than [A, B, C].
            if (_PreviousMenuStates.Count > 0 && _PreviousMenuStates.Peek().Name == inMenuName)
            {
                _PreviousMenuStates.Pop(); //we don't care about this
            }
            _PreviousMenuStates.Push(_TopMenu.MenuState);
        }
        
        return SetTopMenu(inMenuName, inTransitionType, inDuration);
    }
    
    public BaseMenu PushMenu(string inMenuName, MenuTransitionType inTransitionType)
    {
        return PushMenu(inMenuName, inTransitionType, 0f);
    }
    public BaseMenu PushMenu(string inMenuName, MenuTransitionType inTransitionType, float inDuration)
    {
        if (_TopMenu != null)
        {
            _PreviousMenuStates.Push(_TopMenu.MenuState);
        }
        return SetTopMenu(inMenuName, inTransitionType, inDuration);
    }

    public BaseMenu PopMenu(MenuTransitionType inTransitionType, bool inShouldPlaySlideAudio = true)
    {
        return PopMenu(inTransitionType, 0f, inShouldPlaySlideAudio);
    }

    public BaseMenu PopMenu(MenuTransitionType inTransitionType, float inDuration, bool inShouldPlaySlideAudio = true)
    {
        if (inShouldPlaySlideAudio && UIAudioManager.Instance != null)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.MenuSlideClip);
        }

        BaseMenu newMenu = null;
        float workingDuration = inDuration; 

        // Remembers the outgoing menu's state so callers can see what was just popped; this is
        // null when nothing was on top.
        PreviouslyPoppedMenuState = _TopMenu != null ? _TopMenu.MenuState : null;

        if (_TopMenu != null)
        {
            // The duration falls back to the outgoing menu's default, and to the incoming menu's
            // default only if the result is still zero.
            workingDuration = workingDuration > 0f ? workingDuration : _TopMenu.DefaultMenuTransitionTime;

            //Finish transition
            if (inTransitionType != MenuTransitionType.None)
                _TopMenu.StartTransition(inTransitionType, workingDuration);
            else
                GameObject.Destroy(_TopMenu.gameObject);
            // With an empty stack the top stays null and the method returns null.
            _TopMenu = null;

            //Get previous
            if (_PreviousMenuStates.Count > 0)
            {
                SavedMenuState state = _PreviousMenuStates.Pop();
                newMenu = SpawnMenu(state.Name);
                workingDuration = workingDuration > 0f ? workingDuration : newMenu.DefaultMenuTransitionTime;

                if (inTransitionType != MenuTransitionType.None)
                    newMenu.StartTransition((MenuTransitionType)((int)inTransitionType+1), workingDuration);
                    
                _TopMenu = newMenu;
                _TopMenu.MenuState = state;
            }
        }
        return newMenu;
    }

    public void ClearStack()
    {
        ClearStack(MenuTransitionType.None, 0f);
    }

    /// <summary>
    /// Clears only the saved states; the live top menu stays as it is.
    /// </summary>
    public void ClearStack(MenuTransitionType inTransitionType, float inDuration)
    {
        _PreviousMenuStates.Clear();
    }

    public void ClearTopAndStack()
    {
        if (_TopMenu)
        {
            GameObject.Destroy(_TopMenu.gameObject);
        }
        _TopMenu = null;
        ClearStack();
    }

    public void DisableCamera()
    {
        if (Camera.main)
        {
            // A culling mask of zero makes the main camera render no layers.
            Camera.main.cullingMask = 0;
        }
    }

    public void ReenableCamera()
    {
        if (Camera.main)
        {
            // Sets every bit except the NGUI layer's, so the main camera draws every layer but the
            // UI.
            Camera.main.cullingMask = -1 & ~( 1 << LayerMask.NameToLayer("NGUI"));
        }
    }

    public void DumpStack()
    {
        string str = "Menu Stack: ";
        foreach(SavedMenuState menu in _PreviousMenuStates)
        {
            str += menu.Name + "\n";  
        }
        Debug.Log(str);
    }

    // menu control
    BaseMenu SpawnMenu(string inMenuName)
    {
        // Spawns a copy of the menu prefab that SharedUI holds under that name; NGUI menus are
        // then placed under the NGUI root at unit scale and centred.
        BaseMenu newMenu = ((GameObject)GameObject.Instantiate(SharedUI.Instance.GetMenu(inMenuName).gameObject)).GetComponent<BaseMenu>();
        if (newMenu.IsNGUI)
        {
            newMenu.transform.parent = NGUIRoot.Instance.RootTransform;
            newMenu.transform.localScale = Vector3.one;
            newMenu.transform.localPosition = Vector3.zero;
        }    

        return newMenu;
    }
}
