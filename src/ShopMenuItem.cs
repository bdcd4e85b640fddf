/*
 * One tile in the item strip. Init stores the ItemData, sets the localized label, loads the item's
 * model from Resources by slot type and ID and places it under the tile. It then refreshes the
 * equipped tint and sticker and starts the tile deselected. NGUI press messages on the tile go to
 * ShopItemSelector, which drives selection, rotation and the tutorial arrow through the public
 * members here.
 */
using UnityEngine;

public class ShopMenuItem : MonoBehaviour
{
    public ItemData ItemData { get; private set; }

    public int Index = 0;

    #region Private Variables
    [SerializeField]
    UILabel _Label;
    [SerializeField]
    UISprite _Background;
    [SerializeField]
    UISprite _SelectedHighlight;
    [SerializeField]
    ShopItemSelector _ShopItemSelector;

    bool _IsSelected = false;
    [SerializeField]
    private ShopSticker _ShopSticker;
    /// <summary>
    /// The instantiated model. It stays null when no prefab exists at the path, which is why the
    /// rotation methods check it.
    /// </summary>
    GameObject _Item;
    #endregion Private Variables

    [SerializeField]
    private Vector3 _ShopTutorialArrowOffset;

    public void SetRotation(Quaternion inRotation)
    {
        if (_Item != null)
            _Item.transform.localRotation = inRotation;
    }

    public void RotateItem(Quaternion inRotationDelta)
    {
        if (_Item != null)
            _Item.transform.localRotation = inRotationDelta * _Item.transform.localRotation;
    }

    public void Init(int inIndex, ItemData inItemData, string inIcon, ShopItemSelector inShopItemSelector)
    {
        Index = inIndex;
        ItemData = inItemData;

        _ShopTutorialArrowOffset = ItemData.ShopTutorialArrowOffset;

        Name = LM.Localize(inItemData.Name);

        string folder = inItemData.ItemSlotType.ToString();
        // The Resources path is the slot type's name, a slash, then the item's ID string.
        string path = folder + "/" + inItemData.IDString;
        GameObject itemFab = Resources.Load<GameObject>(path);
        if (itemFab != null)
        {
            _Item = (GameObject)Instantiate(itemFab, Vector3.zero, Quaternion.identity);

			Transform itemTransform = _Item.transform;
			itemTransform.localScale = Vector3.one;
            // Assigning parent keeps the world transform, so local position, rotation and scale
            // are set after parenting.
            itemTransform.parent = transform;
            itemTransform.localPosition = inItemData.ShopDisplayPosition;
            itemTransform.localRotation = Quaternion.Euler(inItemData.ShopDisplayRotation);
			// A zero ShopDisplayScale counts as unset and falls back to a fifth of the item's
			// general DisplayScale.
			if(inItemData.ShopDisplayScale == Vector3.zero)
			{
				itemTransform.localScale = inItemData.DisplayScale * 0.2f;
			}
			else
			{
				itemTransform.localScale = inItemData.ShopDisplayScale;
			}

            // Moves the tile and all of its children, including the model, onto the OffscreenItem0
            // layer. This happens only when a model was found.
            NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("OffscreenItem0"));
        }

        UpdateEquipped();
        UpdateSticker();

        // Replaces any serialized reference with the selector that created this tile.
        _ShopItemSelector = inShopItemSelector;
        Selected = false;
    }

    #region Public Accessors
    public string ItemID
    {
        get { return ItemData.IDString; }
    }

    public string Name
    {
        get { return _Label.text; }
        set { _Label.text = value; }
    }

    public Vector2 Size
    {
        get { return new Vector2(_Background.width, _Background.height); }
        set
        {
            _Background.width = (int)value.x;
            _Background.height = (int)value.y;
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
            }
            else
            {
                _SelectedHighlight.gameObject.SetActive(false);
            }
        }
    }
    #endregion Public Accessors

    #region Visual Updates

    public void UpdateSticker()
    {
        _ShopSticker.UpdateFromStatus(ItemUtils.GetShopStickerTypeForItem(ItemData));
    }

    public void UpdateEquipped()
    {
        // Tints the background green when the item is equipped, except in slots whose behaviour is
        // MultiEquippedAlways; otherwise the tint is white.
        if (PersistentPlayerData.Instance.GetItemStatus(ItemData.IDString) == ItemStatus.Equipped && ItemManager.Instance.GetItemSlotInfo(ItemData.ItemSlotType).ItemSlotBehavior != ItemSlotBehavior.MultiEquippedAlways)
        {
            _Background.color = new Color(0.0f, 1.0f, 0.0f);
        }
        else
        {
            _Background.color = new Color(1.0f, 1.0f, 1.0f);
        }
    }

    #endregion Visual Updates

    public Vector3 BestTutorialArrowPosition
    {
        get
        {
            // Converts the per-item offset from tile space to world space, which the selector then
            // projects through the item camera.
            return transform.TransformPoint(_ShopTutorialArrowOffset);
        }
    }

    /// <summary>
    /// NGUI sends OnPress to the collider under the finger. Press and release are forwarded so a
    /// tap on this tile selects it.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            _ShopItemSelector.TouchedScroller(this);
        }
        else
        {
            _ShopItemSelector.ReleasedScroller(this);
        }
    }
}
