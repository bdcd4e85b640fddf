/*
 * Resizes the attached widget to fill the screen in the UI root's units. The height equals the
 * root's active height and the width scales by the screen's aspect ratio. It also runs in edit
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
[RequireComponent(typeof(UIWidget))]
public class UIFullScreenStretcher : MonoBehaviour
{
    private UIWidget _Widget;

    private UIRoot _UIRoot;

    private void Start()
    {
        FillScreen();
    }

    public void FillScreen()
    {
        if (_UIRoot == null)
        {
            _Widget = GetComponent<UIWidget>();
            _UIRoot = _Widget.root;
        }

        Vector2 res = NGUITools.screenSize;
        float aspectRatio = res.x / res.y;
        // Example: a 1920×1080 screen with an active height of 720 gives 1280×720. The int cast
        // drops any fractional width.
        int fillWidth = (int)(_UIRoot.activeHeight * aspectRatio);
        int fillHeight = _UIRoot.activeHeight;

        _Widget.width = fillWidth;
        _Widget.height = fillHeight;
    }
}
