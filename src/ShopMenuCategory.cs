/*
 * Drives one category tab. Init stores the ShopCategory, the tab's own UISprite and the owning
 * selector and menu, shows the icon, shows the newest sticker among the category's items and
 * starts the tab deselected. Init has to run before Name, Size or UpdateSticker are used, because
 * it supplies the category and sprite they read. Presses are passed back to ShopCategorySelector,
 * and the Selected setter switches the highlight, the icon and the shadow's opacity.
 */
using UnityEngine;

public class ShopMenuCategory : MonoBehaviour
{

    public ShopCategory ShopCategory { get; private set; }
    public int Index = 0;

    #region Private Vars
    bool _IsSelected = false;

    [SerializeField]
    UISprite _Icon;
    [SerializeField]
    UISprite _IconShadow;
    [SerializeField]
    UISprite _SelectedHighlight;

    UISprite _Sprite;
    ShopCategorySelector _ShopCategorySelector = null;
    ShopMenuNGUI _ShopMenu = null;
    #endregion Private Vars

    #region Public Accessors
    public string Name                  { get { return ShopCategory.Name; } }

    /// <summary>
    /// The icon and its shadow always share one sprite name.
    /// </summary>
    public string Icon 
    {
        get { return _Icon.spriteName; }
        set 
        { 
            _Icon.spriteName = value;
            _IconShadow.spriteName = value;
        }
    }

    public Vector2 Size
    {
        // Values set here are truncated to whole pixels.
        get { return new Vector2(_Sprite.width, _Sprite.height); }
        set
        {
            _Sprite.width = (int)value.x;
            _Sprite.height = (int)value.y;
        }
    }

    public bool Selected
    {
        get { return _IsSelected; }
        set
        {
            _IsSelected = value;
            if (_IsSelected)
            {
                _SelectedHighlight.gameObject.SetActive(true);
                _Icon.gameObject.SetActive(true);
                // Shadow alpha is 200 of 255 when selected and 170 when not, so a selected tab's
                // shadow is darker.
                _IconShadow.color = new Color32(0, 0, 0, 200);
            }
            else
            {
                _SelectedHighlight.gameObject.SetActive(false);
                _Icon.gameObject.SetActive(false);
                _IconShadow.color = new Color32(0, 0, 0, 170);
            }
        }
    }

    #endregion Public Accessors

    public void Init(int inIndex, ShopCategory inCategory, string inIcon, ShopCategorySelector inShopCategorySelector, ShopMenuNGUI shopMenu)
    {
        _ShopMenu = shopMenu;
        _Sprite = GetComponent<UISprite>();

        Index = inIndex;
        ShopCategory = inCategory;
        Icon = inIcon;
        _ShopCategorySelector = inShopCategorySelector;

        UpdateSticker();

        Selected = false;
    }

    /// <summary>
    /// Anchors the tab's sprite to the target with absolute top and bottom offsets. UpdateAnchors
    /// applies them immediately instead of waiting for the next anchor update.
    /// </summary>
    public void SetTopAnchor(GameObject inAnchorTarget, int inTopValue, int inBottomValue)
    {
        _Sprite.SetAnchor(inAnchorTarget);
        _Sprite.topAnchor.absolute = inTopValue;
        _Sprite.bottomAnchor.absolute = inBottomValue;
        _Sprite.UpdateAnchors();
    }

    public void HandleButtonPress()
    {
        _ShopCategorySelector.CatgoryIconPressed(this, false);
    }

    #region Visual Updates

    public void UpdateSticker()
    {
        ShopStickerType newestStickerType = ItemUtils.GetNewestStickerTypeForItems(ShopCategory.ItemsForCategory);
        // Category stickers are suppressed during the Axe tutorial.
        if (_ShopMenu.ShopTutorialType == ShopTutorialType.Axe)
            newestStickerType = ShopStickerType.None;

        _ShopSticker.UpdateFromStatus(newestStickerType);
    }
    #endregion Visual Upates

    [SerializeField]
    private ShopSticker _ShopSticker;

    public Vector3 BestTutorialArrowPosition
    {
        get
        {
            // Measured in the sprite's local space: its local position moved right by its width.
            Vector3 tutorialArrowPos = _Sprite.transform.localPosition;
            tutorialArrowPos.x += _Sprite.width;
            return tutorialArrowPos;
        }
    }
}
