/*
 * Builds and drives a horizontal, camera-scrolled strip of shop items for one category. InitMenu
 * destroys the old tiles, creates a ShopMenuItem for each ItemData, lays them out _Spacer apart
 * around x = 0 and jumps the item view camera to a chosen tile. Presses and releases from tiles
 * and the background arrive through TouchedScroller and ReleasedScroller. Update turns camera drag
 * into momentum, coasts, then snaps to the nearest tile, and each jump, tween or snap ends in
 * ScrollingComplete, which selects the centred tile and reports a changed selection to ShopMenu. A
 * tutorial mode pins one pimped item, points an arrow at it and blocks dragging and other presses
 * until DisableTutorial.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemSelector : MonoBehaviour
{
    // prefab gameobject and parent transform
    [SerializeField]
    private GameObject _MenuItemPrefab;
    [SerializeField]
    private Transform _ItemRoot;
    [SerializeField]
    private UIDraggableCamera _ItemViewCamera;
    [SerializeField]
    private GameObject _TutorialArrow;
    [SerializeField]
    private Transform _Background;
    [SerializeField]
    private AudioClip _ClickClip;
    [SerializeField]
    private UISprite _ItemBlackoutSprite;
    [SerializeField]
    private int _NumItems = 6;
    [SerializeField]
    private float _ScrollTweenSpeed = 0.3f;

    // private vars
    private Vector2 _Momentum;
    private bool _IsTouching;
    /// <summary>
    /// A tap in ReleasedScroller sets this, so the mannequin updates as soon as the scroll starts
    /// and ShopMenu is asked to apply the item immediately. ScrollingComplete clears it after
    /// reporting a changed selection.
    /// </summary>
    private bool _ShouldUpdateItemOnCharacterModelImmediately;

    private float _Spacer = 132;  // Spacing between each item in the Item Selection UI

    // Should be according to display position.
    private List<ShopMenuItem> _ShopMenuItems = new List<ShopMenuItem>();

    // Primary scroll index from which we calculate ShopMenuItem offset
    // and from which we jump to/scroll from a particular index
    private int _ScrollIndex;
    /// <summary>
    /// _LastScrollIndex lets Update notice the centred index changing. _LastScrollerXPos is last
    /// frame's camera x, used for the momentum delta. _FirstTouchedXPos tells a tap from a drag on
    /// release.
    /// </summary>
    private int _LastScrollIndex;
    private float _LastScrollerXPos;
    private float _FirstTouchedXPos;

    public ShopMenuNGUI ShopMenu;

    private Vector3 _SelectedItemRotation = new Vector3(0, 180, 0);

    /// <summary>
    /// _ItemBeforePress is the selection at the start of a press, compared in ScrollingComplete to
    /// decide whether ShopMenu is told. A non-null _ScrollingToItem means a jump or tween is in
    /// progress and holds off the momentum snap in Update.
    /// </summary>
    ShopMenuItem _ItemBeforePress = null;
    ShopMenuItem _ScrollingToItem = null;

    TweenPosition _ToIndexTweener = null;
    TweenPosition _SnapToCenterTweener = null;

    /// <summary>
    /// Tutorial target. While set, presses on other tiles and the background are ignored and the
    /// arrow is repositioned over it every frame.
    /// </summary>
    ShopMenuItem _PimpedShopMenuItem = null;

    #region Properties
    public ItemData SelectedItem
    {
        get
        {
            if (SelectedMenuItem != null)
                return SelectedMenuItem.ItemData;
            else
                return null;
        }
    }

    public ShopMenuItem SelectedMenuItem { get; private set; }

    #endregion Properties

    public void Start()
    {
        _ItemBlackoutSprite.gameObject.SetActive(false);
    }

    // changes full list of shop items displayed on screen based on category selected
    public void InitMenu(ShopCategory inCategory)
    {
        // Destroys the previous category's tiles and recentres the camera before new tiles are
        // built.
        ResetMenu();

        List<ItemData> items = inCategory.ItemsForCategory;
        _NumItems = items.Count;

        // create the items from the prefab
        int nguiLayer = LayerMask.NameToLayer("NGUI");
        Camera nguiCamera = NGUITools.FindCameraForLayer(nguiLayer);
        UIViewport uiViewport = _ItemViewCamera.GetComponent("UIViewport") as UIViewport;
        // UIViewport is given the camera that renders the NGUI layer so it can place the item
        // camera's view within the UI.
        uiViewport.sourceCamera = nguiCamera;
        
        for (int i = 0; i < items.Count; i++)
        {
            GameObject menuItem = Instantiate(_MenuItemPrefab) as GameObject;
            menuItem.name = items[i].Name + " Button";
            menuItem.transform.parent = _ItemRoot;
            menuItem.transform.localScale = Vector3.one * 0.8f;
            menuItem.SetActive(true);

            UIDragCamera draggable = menuItem.GetComponent("UIDragCamera") as UIDragCamera;
            // Dragging any tile moves the shared item view camera, which is what scrolls the
            // strip.
            draggable.draggableCamera = _ItemViewCamera;

            ShopMenuItem shopMenuItem = menuItem.GetComponent("ShopMenuItem") as ShopMenuItem;
            // The index passed here equals the list position, so Index comparisons in
            // TouchedScroller line up with _ShopMenuItems.
            shopMenuItem.Init(i, items[i], "AttentionIcon", this);

            _ShopMenuItems.Add(shopMenuItem);
        }

        // Runs after the loop because the layout depends on _NumItems and the full list.
        InitThumbnailPositions();

        HideTutorialArrow();

        // Anything in ShopMenu.ShowOnStartup should take priority
        ShopMenuItem itemToShow = PickBestItemToShow(items);
        // Jumping calls ScrollingComplete at once, so SelectedMenuItem is set before InitMenu
        // returns. If the chosen tile is null, ScrollToShopMenuItem only logs and the selection is
        // left unchanged.
        ScrollToShopMenuItem(itemToShow, true);

        _ItemBlackoutSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks the starting tile in falling priority: the tutorial's default item, then a random
    /// actionable item, then a random unlocked-but-unowned item, then the first unowned item, then
    /// the first equipped item, then the first item. Random.Range with ints excludes its upper
    /// bound, so every index can be drawn. The last fallback needs at least one item in the list.
    /// </summary>
    private ShopMenuItem PickBestItemToShow(List<ItemData> inItems)
    {
        ItemData itemToSnapTo = null;

        // see if any items marked with correct tutorial type
        switch (ShopMenu.ShopTutorialType)
        {
            case ShopTutorialType.Helmet:
                itemToSnapTo = ItemManager.Instance.GetItemByID("DefaultHead");
                break;

            case ShopTutorialType.Axe:
                itemToSnapTo = ItemManager.Instance.GetItemByID("DefaultAxe");
                break;

            case ShopTutorialType.WelcomeBack:
            // WelcomeBack and any other tutorial type leave the choice to the fallbacks below.
            default:
                {
                }
                break;
        }

        if (itemToSnapTo == null)
        {
            // otherwise if there are any items with the equip crown, snap to one of those 
            List<ItemData> actionableItems = ItemUtils.GetListOfActionableItems(inItems);

            if (actionableItems.Count > 0)
                itemToSnapTo = actionableItems[Random.Range(0, actionableItems.Count)];
        }

        if (itemToSnapTo == null)
        {
            List<ItemData> unlockedButUnownedItems = ItemUtils.GetListOfUnlockedUnownedItems(inItems);

            if (unlockedButUnownedItems.Count > 0)
                itemToSnapTo = unlockedButUnownedItems[Random.Range(0, unlockedButUnownedItems.Count)];
        }

        // otherwise if there are any items not unlocked and unowned
        if (itemToSnapTo == null)
        {
            itemToSnapTo = ItemUtils.GetFirstUnownedItem(inItems);
        }

        // otherwise show the first equipped item we find
        if (itemToSnapTo == null)
        {
            itemToSnapTo = ItemUtils.GetFirstEquippedItem(inItems);
        }

        // last ditch because there has to be something to snap to
        if (itemToSnapTo == null)
        {
            itemToSnapTo = inItems[0];
        }

        // The tutorial items come from ItemManager rather than inItems. This lookup therefore
        // returns null when the current category lacks them.
        return GetShopMenuItemById(itemToSnapTo.IDString);
    }

    /// <summary>
    /// Places tile i at _Spacer * (i - _NumItems / 2) using integer halving. With 6 items and
    /// spacing 132, the tiles sit at -396, -264, -132, 0, 132 and 264, so tile 3 is at x = 0. With
    /// 5 items they run from -264 to 264 and tile 2 is centred.
    /// </summary>
    private void InitThumbnailPositions()
    {
        for (int i = 0; i < _NumItems; i++)
        {
            float pos = _Spacer * (-(_NumItems / 2) + i);
            _ShopMenuItems[i].transform.localPosition = new Vector3(pos, 0, 0);
        }
    }

    private void ResetMenu()
    {
        foreach (ShopMenuItem item in _ShopMenuItems)
            Destroy(item.gameObject);

        _ShopMenuItems.Clear();
        _NumItems = 0;

        // reset the scrollcamera
        _ItemViewCamera.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Convenience method to get the scroll index of a scroll x position
    /// </summary>
    private int GetScrollIndexFromScrollXPos(float inScrollXPos)
    {
        // Inverts the layout. Camera x 200 with 6 items gives 200 / 132 + 3 ≈ 4.52, which rounds
        // to index 5. The result is not clamped, so in the overscroll zone it can fall outside the
        // list.
        return (int)Mathf.Round(inScrollXPos / _Spacer + _NumItems / 2);
    }

    private float GetFloatScrollIndexFromScrollXPos(float inScrollXPos)
    {
    	// Unrounded form, so callers can choose floor, ceil or round.
    	return inScrollXPos / _Spacer + _NumItems / 2;
    }

    private void ClampScrollX(ref float ioScrollXPos)
    {
        // Lets the camera run past the outer tiles. With 6 items the limit is (3 + 2) * 132 = 660
        // either side, while the tiles span -396 to 264.
        float xmax = Mathf.Floor(_NumItems / 2 + 2) * _Spacer;

        // clamp
        if(ioScrollXPos > xmax)
        {
            ioScrollXPos = xmax;
            // The camera is written back only when the value is actually clamped, keeping the
            // caller's copy and the camera in agreement.
            _ItemViewCamera.transform.localPosition = new Vector3(ioScrollXPos, 0, 0);
        }
        else if(ioScrollXPos < -xmax)
        {
            ioScrollXPos = -xmax;
            _ItemViewCamera.transform.localPosition = new Vector3(ioScrollXPos, 0, 0);
        }
    }

    private void UpdateMomentumWhileTouched()
    {
        // Camera movement since last frame, which NGUI dragging produces while a finger is down.
        Vector2 newMomentum = new Vector2(_ItemViewCamera.transform.localPosition.x - _LastScrollerXPos, 0.0f);
        // Lerping by 0.67 towards momentum + delta * 0.35 adds about 0.23 of this frame's movement
        // to the running momentum before damping.
        _Momentum = Vector2.Lerp(_Momentum, _Momentum + newMomentum * 0.35f, 0.67f);
        NGUIMath.SpringDampen(ref _Momentum, 9f, RealTime.deltaTime);
    }

    private void UpdateRotationOfSelectedItem()
    {
        if (SelectedMenuItem != null && SelectedMenuItem.ItemData.ShouldRotateInStore && SelectedMenuItem.Selected)
        {
            // The rotation vector is in degrees per second. Scaling it by the frame time spins the
            // model 180 degrees a second about y.
            SelectedMenuItem.RotateItem(Quaternion.Euler(_SelectedItemRotation * Time.deltaTime));
        }
    }

    void Update()
    {
        UpdateRotationOfSelectedItem();

        if (_PimpedShopMenuItem != null)
        {
            UpdateTutorialArrow();
        }

        // This is a copy. The camera is only changed below when coasting or when ClampScrollX
        // clamps.
        Vector3 localPosition = _ItemViewCamera.transform.localPosition;

        if (_IsTouching)
        {
            UpdateMomentumWhileTouched();
        }
        else
        {
            // A release leaves momentum non-zero. Momentum is zeroed as soon as the snap tween
            // starts, so the snap begins only once.
            if (Mathf.Abs(_Momentum.x) > 0.0f)
            {
                // Snap to thumbnail when wheel isn't moving that fast
                if (Mathf.Abs(_Momentum.x) < 5.0f)
                {
                    // During a tap-started scroll the tween is already moving the camera, so no
                    // snap is started.
                    if (_ScrollingToItem == null)
                    {
                        // The sign of the momentum tells SnapToCenter which way to round.
                        SnapToCenter(_Momentum.x);
                        _Momentum = Vector2.zero;
                    }
                }
                else
                {
                    // SpringDampen returns this frame's step and shrinks _Momentum. Coasting
                    // therefore slows until the magnitude drops below 5, at which point the strip
                    // snaps.
                    localPosition.x += NGUIMath.SpringDampen(ref _Momentum, 9f, RealTime.deltaTime).x;
                    _ItemViewCamera.transform.localPosition = localPosition;
                }
            }
        }

        ClampScrollX(ref localPosition.x);

        _ScrollIndex = GetScrollIndexFromScrollXPos(localPosition.x);
        // The highlight drops as soon as another tile passes the centre. ScrollingComplete sets it
        // again once motion ends.
        if (_ScrollIndex != _LastScrollIndex)
        {
            if (SelectedMenuItem != null)
            {
                SelectedMenuItem.Selected = false;
            }

            _LastScrollIndex = _ScrollIndex;
        }

        // Stored for the next frame's momentum delta.
        _LastScrollerXPos = localPosition.x;
    }

    /// <summary>
    /// Rounding and clamping make overscroll past either end still pick the first or last tile.
    /// </summary>
    private ShopMenuItem GetShopMenuItemClosestToCenter()
    {
        float myFloat = GetFloatScrollIndexFromScrollXPos(_ItemViewCamera.transform.localPosition.x);
        myFloat = Mathf.Round(myFloat);

        int myInt = Mathf.Clamp((int)myFloat, 0, _ShopMenuItems.Count - 1);

        return _ShopMenuItems[myInt];
    }

    /// <summary>
    /// This is used when you Release the scroller and it goes to the nearest index.
    /// You cant snap to a single thumbnail ( like through selecting a new pair schematic ) because it just jumps really fast
    /// </summary>
    public void SnapToCenter(float inMomentum)
    {
        // A SpringPosition on the camera would also move it, so it is stopped before the tween
        // begins.
        SpringPosition mySpringPosition = _ItemViewCamera.GetComponent<SpringPosition>();
        if (mySpringPosition != null)
        {
            mySpringPosition.enabled = false;
        }

        float myFloat = GetFloatScrollIndexFromScrollXPos(_ItemViewCamera.transform.localPosition.x);

        // Momentum beyond ±0.1 rounds in the direction of travel. At x = 150 with 6 items the
        // float index is about 4.14: moving positive gives 5, moving negative gives 4, and
        // near-zero momentum rounds to 4.
        if (inMomentum > 0.1)
            myFloat = Mathf.Ceil(myFloat);
        else if (inMomentum < -0.1)
            myFloat = Mathf.Floor(myFloat);
        else
            myFloat = Mathf.Round(myFloat);

        int myInt = Mathf.Clamp((int)myFloat, 0, _ShopMenuItems.Count - 1);

        _ScrollingToItem = _ShopMenuItems[myInt];

        // Same formula as InitThumbnailPositions, so the camera ends exactly on the tile's x.
        float pos = _Spacer * (-(float)(_NumItems / 2) + myInt);
        _SnapToCenterTweener = TweenPosition.Begin(_ItemViewCamera.gameObject, 0.1f, new Vector3(pos, 0, 0));
        _SnapToCenterTweener.steeperCurves = false;
        _SnapToCenterTweener.method = UITweener.Method.EaseOut;

        // ScrollingComplete selects whichever tile is centred when the 0.1 second tween finishes.
        EventDelegate.Add(_SnapToCenterTweener.onFinished, ScrollingComplete);
    }

    /// <summary>
    /// Linear search by item ID; returns null when no tile matches.
    /// </summary>
    public ShopMenuItem GetShopMenuItemById(string inIDString)
    {
        for (int i = 0; i < _ShopMenuItems.Count; i++)
        {
            ShopMenuItem thisShopMenuItem = _ShopMenuItems[i];
            if (thisShopMenuItem.ItemID == inIDString)
                return thisShopMenuItem;
        }

        return null;
    }

    /// <summary>
    /// Compares against the tile's localized label text.
    /// </summary>
    public ShopMenuItem GetShopMenuItemByName(string inName)
    {
        for (int i = 0; i < _ShopMenuItems.Count; i++)
        {
            ShopMenuItem thisShopMenuItem = _ShopMenuItems[i];
            if (thisShopMenuItem.Name == inName)
                return thisShopMenuItem;
        }

        return null;
    }

    public ShopMenuItem GetShopMenuItemByIndex(int inIndex)
    {
        // No range check is done; the index must be within the current list.
        return _ShopMenuItems[inIndex];
    }

    /// <summary>
    /// Moves the camera to the tile's x, either at once (calling ScrollingComplete immediately) or
    /// by an ease-out tween that calls it on finish. _ScrollingToItem is set first so Update starts
    /// no momentum snap in the meantime.
    /// </summary>
    public void ScrollToShopMenuItem(ShopMenuItem inShopMenuItem, bool inShouldJumpToItem)
    {
        if (inShopMenuItem == null)
        {
            NORVEVOCrashlytics.Log("Scroll To Shop Menu Item is being passed in a null ShopMenuItem");
            return;
        }

        if (_ItemViewCamera == null)
        {
            NORVEVOCrashlytics.Log("Item View Camera is null!");
            return;
        }

        // The previously selected model returns to its display rotation and loses its highlight
        // before the camera moves.
        ResetSelectedItemRotation();

        _ScrollingToItem = inShopMenuItem;

        if (_ShouldUpdateItemOnCharacterModelImmediately)
            ShopMenu.UpdateMannequin(_ScrollingToItem.ItemData);

        Vector3 targetPos = new Vector3(inShopMenuItem.transform.localPosition.x, 0, 0);

        if (inShouldJumpToItem)
        {
            _ItemViewCamera.transform.localPosition = targetPos;
            ScrollingComplete();
        }
        else
        {
            _ToIndexTweener = TweenPosition.Begin(_ItemViewCamera.gameObject, _ScrollTweenSpeed, targetPos);
            _ToIndexTweener.steeperCurves = false;
            _ToIndexTweener.method = UITweener.Method.EaseOut;

            // The third argument registers the callback as one-shot, so it is removed after it
            // fires.
            EventDelegate.Add(_ToIndexTweener.onFinished, ScrollingComplete, true); // one shot for speedup WebPlayer efficienc
        }
    }

    private void ResetSelectedItemRotation()
    {
        if (SelectedMenuItem != null)
        {
            SelectedMenuItem.Selected = false;
            SelectedMenuItem.SetRotation(Quaternion.Euler(SelectedMenuItem.ItemData.ShopDisplayRotation));
        }
    }

    public void TouchedScrollerFromBehind()
    {
        TouchedScroller(null);
    }

    /// <summary>
    /// Touched scroller is called by the item scroll Background... and items
    /// </summary>
    public void TouchedScroller(ShopMenuItem inMenuItem)
    {
        // In the tutorial, a press made while the pimped item is already selected is rejected with
        // the wrong-button sound.
        if (_PimpedShopMenuItem != null && SelectedMenuItem == _PimpedShopMenuItem)
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
            return;
        }

        // Only the first press of a gesture resets state; further press messages while touching
        // are ignored.
        if (_IsTouching == false)
        {
            _IsTouching = true;
            _Momentum = Vector2.zero;
            // Stopping both tweens and clearing the target hands the camera back to the finger.
            if (_ToIndexTweener != null)
                _ToIndexTweener.enabled = false;
            _ToIndexTweener = null;
            if (_SnapToCenterTweener != null)
                _SnapToCenterTweener.enabled = false;
            _SnapToCenterTweener = null;
            _ScrollingToItem = null;
            _ItemBeforePress = SelectedMenuItem;
            _FirstTouchedXPos = _ItemViewCamera.transform.localPosition.x;
            if (SelectedMenuItem != null)
            {
                // A press on the already selected tile keeps its highlight.
                if (inMenuItem == null || inMenuItem.Index != SelectedMenuItem.Index)
                {
                    SelectedMenuItem.Selected = false;
                }
            }

            if (_PimpedShopMenuItem != null)
            {
                // With a tutorial target, the first press is turned straight into a tap on that
                // item. The camera has not moved, so ReleasedScroller scrolls to it and ends the
                // touch.
                ReleasedScroller(_PimpedShopMenuItem);
                HideTutorialArrow();
            }

            ResetSelectedItemRotation();
        }
    }

    public void ReleasedScrollerFromBehind()
    {
        ReleasedScroller(null);
    }

    /// <summary>
    /// Ends a press. A drag, where camera x differs from the press start, is left to Update's
    /// momentum snap. A tap scrolls to the tapped tile, or to the current selection when the
    /// background was tapped. In the tutorial, only releases carrying the pimped item are handled.
    /// </summary>
    public void ReleasedScroller(ShopMenuItem inMenuItem)
    {
        // Selected an item via pressing a item directly, as opposed to tweening it with drag
        // If you are pimped, only allow the pimped item to be pressed
        //
        // Sorry about how many null checks there are. Really need to look into why some of these calls are coming in null
        if (_PimpedShopMenuItem == null || inMenuItem == _PimpedShopMenuItem)
        {
            _IsTouching = false;
            if (_ItemViewCamera.transform.localPosition.x != _FirstTouchedXPos)
            {
                // Just moved, wheel it forward
                if (_Momentum.x == 0.0f)
                {
                    // A tiny value passes Update's non-zero check so SnapToCenter runs next frame.
                    // Because 0.001 is inside the ±0.1 band, it rounds to the nearest tile.
                    _Momentum.x = 0.001f;
                }
            }
            else
            {
                if (inMenuItem == null)
                {
                    if (SelectedMenuItem == null)
                    {
                        NORVEVOCrashlytics.Log("Calling Released Scroller with null inMenuItem and null SelectedMenuItem. why?");
                        return;
                    }

                    inMenuItem = SelectedMenuItem;
                }

                UIAudioManager.Instance.PlayUIAudio(_ClickClip);

                // Makes this scroll update the mannequin at its start and again through ShopMenu
                // when it completes.
                _ShouldUpdateItemOnCharacterModelImmediately = true;

                ScrollToShopMenuItem(inMenuItem, false);
            }
        }
    }

    /// <summary>
    /// Runs when a jump, tween or snap ends. The selection is recomputed from the camera position
    /// instead of taken from _ScrollingToItem, so it is the tile actually centred.
    /// </summary>
    public void ScrollingComplete()
    {
        SelectedMenuItem = GetShopMenuItemClosestToCenter();
        
        _ScrollingToItem = null;
        SelectedMenuItem.Selected = true;
        // Syncing the last index stops the next Update from seeing a change and clearing the
        // highlight just set.
        _ScrollIndex = GetScrollIndexFromScrollXPos(_ItemViewCamera.transform.localPosition.x);
        _LastScrollIndex = _ScrollIndex;

        // This is weirdly decoupled...
        if (SelectedMenuItem != _ItemBeforePress)
        {
            ShopMenu.MenuItemPressed(SelectedMenuItem, _ShouldUpdateItemOnCharacterModelImmediately);
            _ShouldUpdateItemOnCharacterModelImmediately = false;
        }
    }

    /// <summary>
    /// Uses the current selection as the tutorial target and disables dragging on every tile and
    /// the background, so only presses remain.
    /// </summary>
    public void ShowTutorialArrowSimple()
    {
        _PimpedShopMenuItem = SelectedMenuItem;
        _TutorialArrow.SetActive(true);
        SetEnabledAllDragObjects(false);

        _TutorialArrow.transform.parent = _Background;

        UpdateTutorialArrow();
    }

    /// <summary>
    /// Sets the tutorial target without showing the arrow or disabling dragging.
    /// </summary>
    public void SetPimpedShopMenuItem(string inItemIDString)
    {
        _PimpedShopMenuItem = GetShopMenuItemById(inItemIDString);
    }

    public void ShowTutorialArrow(string inItemIDString)
    {
        _PimpedShopMenuItem = GetShopMenuItemById(inItemIDString);
        _TutorialArrow.SetActive(true);
        SetEnabledAllDragObjects(false);

        _TutorialArrow.transform.parent = _Background;

        UpdateTutorialArrow();
    }

    /// <summary>
    /// Projects the target's world point through the item camera to screen coordinates, then back
    /// through the NGUI camera. This places the UI arrow over the item as it appears in the item
    /// view.
    /// </summary>
    private void UpdateTutorialArrow()
    {
        Vector3 worldTutorialArrowPos = _PimpedShopMenuItem.BestTutorialArrowPosition;
        Camera currentCamera = _ItemViewCamera.camera;
        Vector3 screenTutorialArrowPos = currentCamera.WorldToScreenPoint(worldTutorialArrowPos);
        Camera nguiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
        Vector3 newWorldTutorialArrowPos = nguiCamera.ScreenToWorldPoint(screenTutorialArrowPos);
        _TutorialArrow.transform.position = newWorldTutorialArrowPos;
    }

    /// <summary>
    /// Re-enables dragging and lifts the press restrictions. The arrow itself is hidden only by
    /// HideTutorialArrow.
    /// </summary>
    public void DisableTutorial()
    {
        SetEnabledAllDragObjects(true);
        _PimpedShopMenuItem = null;
    }

    public void SetEnabledAllDragObjects(bool inIsEnabled)
    {
        UIDragCamera draggableCamera;
        foreach (ShopMenuItem shopMenuItem in _ShopMenuItems)
        {
            draggableCamera = shopMenuItem.GetComponent("UIDragCamera") as UIDragCamera;
            if (draggableCamera != null)
            {
                draggableCamera.enabled = inIsEnabled;
            }
        }

        // The background also drags the item camera, so it is toggled with the tiles.
        draggableCamera = _Background.GetComponent("UIDragCamera") as UIDragCamera;
        if (draggableCamera != null)
        {
            draggableCamera.enabled = inIsEnabled;
        }
    }

    public void HideTutorialArrow()
    {
        _TutorialArrow.SetActive(false);
    }

    /// <summary>
    /// Restores the highlight and removes the blackout that HandleFirstPopupOpened applied. Nothing
    /// changes when no tile is selected.
    /// </summary>
    public void HandleLastPopupClosed()
    {
        if (SelectedMenuItem != null)
        {
            SelectedMenuItem.Selected = true;
            _ItemBlackoutSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// While a popup is open, the selected tile loses its highlight and the blackout sprite covers
    /// the item view.
    /// </summary>
    public void HandleFirstPopupOpened()
    {
        if (SelectedMenuItem != null)
        {
            SelectedMenuItem.Selected = false;
            _ItemBlackoutSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes every tile's equipped tint and sticker after an equip change.
    /// </summary>
    public void HandleItemEquipped()
    {
        foreach (ShopMenuItem item in _ShopMenuItems)
        {
            item.UpdateEquipped();
            item.UpdateSticker();
        }
    }
}
