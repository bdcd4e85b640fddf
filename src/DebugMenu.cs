/*
 * Menu subclass holding only a serialized GUIStyle, with no behavior of its own.
 */
using UnityEngine;

public class DebugMenu : BaseMenu
{
    [SerializeField]
    private GUIStyle _Style = new GUIStyle();
}
