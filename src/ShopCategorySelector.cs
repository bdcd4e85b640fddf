/*
 * Builds a vertical column of shop category buttons from ShopCategoryManager's category list,
 * sizes them to fill this widget's height, and tracks which button is selected. InitMenu must run
 * first: it stores the owning shop menu, instantiates one prefab per category, lays the buttons
 * out, then places the tutorial arrow for the menu's tutorial type. Presses come back through
 * CatgoryIconPressed, which applies the tutorial restriction, moves the Selected flag between
 * buttons and forwards the chosen category to the shop menu. ShopCategoryData is a plain holder
 * for an index, name, icon and selected flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopCategoryData
{
    public int Index;
    public string Name;
    public string Icon;
    public bool Selected;

    public ShopCategoryData(int inIndex, string inName, string inIcon, bool inSelected)
    {
        Index = inIndex;
        Name = inName;
        Icon = inIcon;
        Selected = inSelected;
    }
}

public class ShopCategorySelector : MonoBehaviour 
{
    private ShopMenuNGUI _ShopMenu;
    
    [SerializeField] private GameObject _TutorialArrow;
    [SerializeField] private AudioClip _ClickClip;

	private float _Spacer = 5;
	private System.Collections.Generic.List<ShopMenuCategory> _ShopMenuCategories = new System.Collections.Generic.List<ShopMenuCategory>();	

	// Prefabs
    [SerializeField] private GameObject _MenuCategoryPrefab;

	// Button style
	[SerializeField] private int _NumItems = 6;
	
	public ShopMenuCategory SelectedCategoryButton { get; private set; }

	public void InitMenu(ShopMenuNGUI inShopMenu)
	{
		_ShopMenu = inShopMenu;

		Transform trans = transform;
        // The serialized value is replaced by the live category count, which keeps the layout loop
        // in InitStaticThumbnailPositions in step with the length of _ShopMenuCategories.
        _NumItems = ShopCategoryManager.Instance.Categories.Count;
		for(int i = 0; i < _NumItems; ++i)
		{
			ShopCategory category		= ShopCategoryManager.Instance.Categories[i];
			
			GameObject go				= Instantiate(_MenuCategoryPrefab) as GameObject;
			go.name						= category.Name;
			go.transform.parent			= trans;
			go.transform.localScale 	= Vector3.one;
			go.SetActive(true);
		
			ShopMenuCategory mc			= go.GetComponent<ShopMenuCategory>();
			
			string iconImage			= ShopCategoryManager.Instance.Categories[i].SpriteName;
			
			mc.Init(i, category, iconImage, this, _ShopMenu);
			_ShopMenuCategories.Add(mc);
		}

		InitStaticThumbnailPositions();

		// The arrow is hidden first because SelectInitialShopCategory can only show it, so
		// tutorial types it has no case for leave the arrow hidden.
		HideTutorialArrow();
		SelectInitialShopCategory();
	}

	private void SelectInitialShopCategory()
	{
		// Only positions the tutorial arrow; no button is selected here. Inventory, PowerUp and
		// any type without a case leave the arrow hidden.
		switch(_ShopMenu.ShopTutorialType)
		{
			case ShopTutorialType.Helmet:
				ShowTutorialArrow("Helm");
				break;
			case ShopTutorialType.Axe:
				ShowTutorialArrow("Axe");
				break;
			case ShopTutorialType.Inventory:
				break;
			case ShopTutorialType.WelcomeBack:
                ShowTutorialArrow("PowerUp");
			    break;
		}
	}
	
	/// <summary>
	/// Picks one category in order of preference: a random one with an affordable item, else a
	/// random one with a new item, else any random one. Random.Range with ints excludes the
	/// maximum, so three affordable categories give an index from 0 to 2.
	/// </summary>
	private void SelectBestShopCategory()
	{
		List<ShopCategory> atLeastOneAffordableList = new List<ShopCategory>();
		List<ShopCategory> atLeastOneNewSortList	= new List<ShopCategory>();

		List<ShopCategory> categories				= ShopCategoryManager.Instance.Categories;
		
		// Gather the categories that have at least one new and/or affordable item
		foreach(ShopCategory category in categories)
		{
			// Each category lands in at most one list, chosen by its newest sticker type; other
			// sticker types add it to neither.
			ShopStickerType type = ItemUtils.GetNewestStickerTypeForItems(category.ItemsForCategory);
			switch(type)
			{
			case ShopStickerType.Affordable:
				atLeastOneAffordableList.Add(category);
				break;

			case ShopStickerType.New:
				atLeastOneNewSortList.Add(category);
				break;
			}
		}

		ShopCategory bestShopCategory = null;

		// First take affordable
		if(atLeastOneAffordableList.Count>0)
		{
			bestShopCategory = atLeastOneAffordableList[UnityEngine.Random.Range(0, atLeastOneAffordableList.Count)];
		}
		// Then take new
		if(bestShopCategory==null && atLeastOneNewSortList.Count>0 )
		{
			bestShopCategory = atLeastOneNewSortList[UnityEngine.Random.Range(0, atLeastOneNewSortList.Count)];
		}
		// Finally, take random one (if there are no new or no affordable)
		if(bestShopCategory==null)
		{
			bestShopCategory = categories[ UnityEngine.Random.Range(0, categories.Count) ];
		}

		// Forced, so the tutorial restriction cannot block this automatic choice.
		CatgoryIconPressed( GetShopMenuCategoryByName(bestShopCategory.Name), true );
	}

	private void InitStaticThumbnailPositions()
	{
		UIWidget widget			= GetComponent<UIWidget>();
		// Example: a 600-pixel-high widget with 6 categories and a spacer of 5 gives round(600 / 6
		// - 5) = 95 pixels per button.
		int itemHeight			= (int)Mathf.Round( (float)widget.height / (float)_NumItems - _Spacer);
		
		for(int idx = 0; idx < _NumItems; ++idx)
		{
			ShopMenuCategory item	= _ShopMenuCategories[idx];
			item.Size				= new Vector2(widget.width - _Spacer, itemHeight);
			// Buttons stack downward from the top; with the 95-pixel example, index 2 spans y =
			// -200 to -295.
			int yPos				= -(int)Mathf.Round((itemHeight + _Spacer) * idx);
			
			item.gameObject.transform.localPosition		= Vector3.zero;
			item.SetTopAnchor(gameObject, yPos, yPos - itemHeight);
		}
	}

	public void CatgoryIconPressed(ShopMenuCategory inCategory, bool inIsForced)
	{	
        // Forced presses skip the tutorial check. Pressing the already selected button still plays
        // the click but does not notify the shop menu again.
        if(inIsForced || IsCategoryAllowedByTutorial(inCategory))
        {
            UIAudioManager.Instance.PlayUIAudio(_ClickClip);
            if(inCategory != SelectedCategoryButton)
            {
                if(SelectedCategoryButton != null)
                {
                    SelectedCategoryButton.Selected	= false;
                }

                SelectedCategoryButton = inCategory;
                SelectedCategoryButton.Selected = true;
                _ShopMenu.HandleMenuCategoryPressed(SelectedCategoryButton.ShopCategory);
            }
        }
        else
        {
            UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.TutorialWrongButtonClip);
        }
	}
	
	public void ShowTutorialArrow(string inCategoryName)
	{		
		ShopMenuCategory shopMenuCategory = GetShopMenuCategoryByName(inCategoryName);
        _TutorialArrow.transform.localPosition = shopMenuCategory.BestTutorialArrowPosition;
        _TutorialArrow.SetActive(true);
	}

	public void HideTutorialArrow()
	{		
        _TutorialArrow.SetActive(false);
	}

    /// <summary>
    /// The Inventory tutorial blocks every category, while tutorial types with no case here allow
    /// all of them.
    /// </summary>
    protected bool IsCategoryAllowedByTutorial(ShopMenuCategory inCategory)
    {
        switch(_ShopMenu.ShopTutorialType)
        {
            case ShopTutorialType.Helmet:
                return inCategory.Name == "Helm";
            case ShopTutorialType.Axe:
                return inCategory.Name == "Axe";
            case ShopTutorialType.Inventory:
                return false;
            case ShopTutorialType.PowerUp:
                return inCategory.Name == "PowerUp";
            case ShopTutorialType.WelcomeBack:
                return inCategory.Name == "PowerUp";
        }

        return true;
    }

    /// <summary>
    /// Linear search returning the first button whose Name matches exactly, or null when none does.
    /// </summary>
    public ShopMenuCategory GetShopMenuCategoryByName(string inName)
    {
        for(int i = 0; i < _ShopMenuCategories.Count; ++i)
        {
            ShopMenuCategory shopMenuCategory = _ShopMenuCategories[i];
            if(shopMenuCategory.Name == inName)
            {
                return shopMenuCategory;
            }
        }

        return null;
    }

    /// <summary>
    /// Asks every created category button to refresh its own sticker.
    /// </summary>
    public void UpdateStickers()
    {
        foreach(ShopMenuCategory shopMenuCategory in _ShopMenuCategories)
        {
            shopMenuCategory.UpdateSticker();
        }
    }
}
