/*
 * Asset-backed singleton that gathers shared UI resources: styles, textures, fonts, sounds, and
 * menu and popup prefabs. The first access to Instance loads it from Resources, copies it for
 * Asian languages, and runs Init. It also provides immediate-mode GUI drawing helpers and builds
 * popups two ways: through the shared PopupDialog, or as NGUI prefabs instantiated under the NGUI
 * root. It routes purchase, friend-invite and Facebook-connect callbacks into those popups. Shared
 * state includes a reused popup parameter object and a flag that blocks a second Facebook prompt
 * until the login callback fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedUI : ScriptableObject
{
    /// <summary>
    /// The private constructor makes callers go through Instance.
    /// </summary>
    private SharedUI() { }
    private static SharedUI _Instance = null;

    public GUIStyle TintedBackgroundStyle;
    
    public Texture2D CoinTexture;
    
    public Texture2D CoinBagTexture;
    public Texture2D HardCurrencyTexture;
    public Texture2D ResurrectionTokenTexture;
    public Texture2D NewLabelTexture;
    public Texture2D AvailableItemTexture;

    public Texture2D WhiteTexture;


    public PopupDialog PopupDialog;
    public PlayerGoldAndLevelDisplay PlayerGoldAndLevelDisplay;
    public MissionDisplay MissionDisplay;
    public PlayerLevelDisplay PlayerLevelDisplay;
    public InstantPurchase InstantPurchase;
    public NGUIPostUpdateMessage PostUpdateMessage;
    public AudioClip ButtonPressClip;
    public AudioClip MenuSlideClip;
    public AudioClip PopUpSlideInClip;
    public AudioClip PopUpSlideOutClip;
    public AudioClip PurchaseItemClip;
    public AudioClip NotEnoughGoldClip;
    public AudioClip SuccessfulIAP;   
    public AudioClip TutorialWrongButtonClip;
    public AudioClip StatSlideInClip;
    public AudioClip StatSlideOutClip;
    public DancingUIParams Figure8Dance;
    public AnimationCurve SlideBounceCurve;
    public PrettyButton BackButton;
    public PrettyButton StoneBackButton;
    public PrettyButton FacebookConnectButton;
    public PrettyButton FacebookInviteButton;
    public NGUIRoot NGUIRoot;
   
    [SerializeField] GUIStyle _CancelButtonStyle;
    [SerializeField] Texture2D _VellumTopTexture;
    [SerializeField] Texture2D _VellumBottomTexture;
    [SerializeField] Material _DesaturatedMaterial;

    [SerializeField] List<BaseMenu> _Menus;
    [SerializeField] UIAudioManager _UIAudioManagerPrefab;
    [SerializeField] OffscreenItemRendering _OffscreenItemRenderingPrefab;
    [SerializeField] NGUIPopupMenu _NGUIPopupMenuPrefab;
    [SerializeField] NGUIInstantPurchase _NGUIInstantPurchasePrefab;
    
    public Font Barthowheel32;
    public Font BarthowheelDynamic;
    public Font OffTheDrugs;

    

    // full screen tinting, used when popping up menus
    public Color _FullScreenTintColor = new Color32(0, 0, 0, 196);

    /// <summary>
    /// The rectangle spans from -50 to 640 horizontally and from -50 to 960 vertically.
    /// </summary>
    Rect _FullScreenRect = new Rect(-50.0f, -50.0f, 640.0f + 50.0f, 960.0f + 50.0f);
    [SerializeField] Vector2 _CancelButtonSize = new Vector2(55.0f, 62.0f);
    [SerializeField] ClickBlocker _ClickBlocker;


    [SerializeField] UIBuyCurrencyPopup _BuyCurrencyPopupPrefab;
    /// <summary>
    /// Set when a connect prompt is shown. Only HandleFacebookConnectSuccess and
    /// HandleFacebookConnectFail clear it.
    /// </summary>
    private bool _IsWaitingForFacebookResponse;
    public Material DesaturatedMaterial { get { return _DesaturatedMaterial; } }
    
    public static SharedUI Instance
    {
        get
        {
            if (_Instance == null)
            {
                // Loads the asset named SharedUI from a Resources folder.
                _Instance = (SharedUI) Resources.Load("SharedUI", typeof(SharedUI));
                if (LocalizationManager.Instance.IsAsian)
                {
                	// For Asian languages, Instantiate makes a copy of the loaded asset, and that
                	// copy becomes the singleton.
                	_Instance = (SharedUI)GameObject.Instantiate(_Instance);
                }
                // Init runs once, on the first access, whichever branch was taken.
                _Instance.Init();
            }
            return _Instance;
        }
    }

    public void EnsureLoaded()
    {

    }
    
    void Init()
    {
        // Creates the audio manager from its prefab and keeps it alive across scene loads.
        UIAudioManager.Instance = ((GameObject)GameObject.Instantiate(_UIAudioManagerPrefab.gameObject)).GetComponent<UIAudioManager>();
        DontDestroyOnLoad(UIAudioManager.Instance.gameObject);
        // The legacy popup starts hidden.
        PopupDialog.IsVisible = false;

        if (LocalizationManager.Instance.IsAsian)
        {
            PopupDialog.AdjustForAsian();
            PlayerGoldAndLevelDisplay.AdjustForAsian();
            PlayerLevelDisplay.AdjustForAsian();
            MissionDisplay.AdjustForAsian();
        }
    }

    [SerializeField] string _ChineseFontName;
    [SerializeField] string _KoreanFontName;
    Font _AsianFont;
    public Font AsianFont
    {
        get
        {
            // The font is cached once found. For languages other than Chinese and Korean it stays
            // null, so the switch runs again on every access.
            if (_AsianFont == null)
            {
                switch (LocalizationManager.Instance.CurrentLanguage)
                {
                    case SystemLanguage.Chinese:
                        _AsianFont = Resources.Load<Font>(_ChineseFontName);
                        break;
                    case SystemLanguage.Korean:
                        _AsianFont = Resources.Load<Font>(_KoreanFontName);
                        break;
                }
            }
            return _AsianFont;
        }
    }

    public void AdjustGUIStyleForAsian(GUIStyle ioStyle)
    {
        // Barthowheel32 styles switch to the dynamic variant at size 32. OffTheDrugs sizes scale
        // by 13/20 with integer division, so 40 becomes 26 and 25 becomes 16.
        if (ioStyle.font == Barthowheel32)
        {
            ioStyle.font = BarthowheelDynamic;
            ioStyle.fontSize = 32;
        }
        else if (ioStyle.font == OffTheDrugs)
        {
            ioStyle.fontSize = (ioStyle.fontSize * 13) / 20;
        }
        
        // The font is replaced for every style, while styles using other fonts keep their size.
        ioStyle.font = AsianFont;
    }

    public void AdjustGUIStyleForAsianFullSize(GUIStyle ioStyle)
    {
        ioStyle.font = AsianFont;
    }

    public void AdjustUILabelForAsian(UILabel inLabel, float inFactor = 0.7f)
    {
        if (inLabel != null)
        {
            inLabel.trueTypeFont = AsianFont;
            // The cast truncates. With the default factor of 0.7, size 30 becomes 21 and size 25
            // becomes 17.
            inLabel.fontSize = ((int)(inFactor * inLabel.fontSize));
            inLabel.spacingY = 0;
        }
    }

    public void DrawTintedBackground(Rect inRect)
    {
        GUI.Label(inRect, "", TintedBackgroundStyle);
    }

    public void DrawVellum(Rect inRect)
    {
        UIUtils.DrawLeatherPanel(inRect, _VellumTopTexture, _VellumBottomTexture, null);
    }

    public void DrawGrayVellum(Rect inRect)
    {
        UIUtils.DrawLeatherPanel(inRect, _VellumTopTexture, _VellumBottomTexture, _DesaturatedMaterial);
    }

    public void DrawColorRect(Rect inRect, Color inColor)
    {
        // Saving and restoring GUI.color keeps the tint from affecting later GUI draws.
        Color oldColor = GUI.color;
        GUI.color = inColor;
        // A white texture multiplied by GUI.color gives a solid fill in the requested color.
        GUI.DrawTexture(inRect, WhiteTexture);
        GUI.color = oldColor;
    }

    public void ShowNotEnoughBling(PopupDialog.HandleOptionDelegate inOnChoice)
    { 
        Instance.PopupDialog.Show(LM.Localize("Not enough Blingonite!"), "OK!", inOnChoice);
    }

    public void ShowNotEnoughRessurectionTokens(InstantPurchase.HandlePurchaseDelegate inOnChoice, string inItem) 
    {
        ItemData resTokenItem = ItemManager.Instance.GetItemByID(inItem);
        // The Rez bonus of the item named by inItem fills the placeholder in the localized prompt.
        int resTokenIncrease = resTokenItem.CurrencyBonusOnPurchase[CurrencyType.Rez];
        Instance.InstantPurchase.Show(LM.Localize("You are out of tokens"), "\n\n" + string.Format(LM.Localize("Rez now?"), resTokenIncrease), 
                                      (string.IsNullOrEmpty(resTokenItem.FormattedRealMoneyPrice) ? "$9.99" : resTokenItem.FormattedRealMoneyPrice), 
            inOnChoice, Instance.ResurrectionTokenTexture);
    }

    public void ShowInstantComboPurchase(InstantPurchase.HandlePurchaseDelegate inOnChoice)
    {
        // The IntroOffer item's Rez and Gold bonuses fill placeholders 0 and 1 of its hint text.
        ItemData resTokenItem = ItemManager.Instance.GetItemByID("IntroOffer");
        Instance.InstantPurchase.Show(LM.Localize(resTokenItem.Name), string.Format(LM.Localize(resTokenItem.HintTextOverride), resTokenItem.CurrencyBonusOnPurchase[CurrencyType.Rez], resTokenItem.CurrencyBonusOnPurchase[CurrencyType.Gold]), 
            (string.IsNullOrEmpty(resTokenItem.FormattedRealMoneyPrice) ? "$9.99" : resTokenItem.FormattedRealMoneyPrice), 
            inOnChoice, Instance.CoinBagTexture, Instance.ResurrectionTokenTexture);
    }
    
    public NGUIInstantPurchase ShowNGUIInstantComboPurchase(System.Action inOnClose = null)
    {
        NGUIInstantPurchase c = ((GameObject)GameObject.Instantiate(_NGUIInstantPurchasePrefab.gameObject)).GetComponent<NGUIInstantPurchase>();
        // The popup is parented under the NGUI root and its scale and position are reset, so it
        // sits at the root's origin and scale.
        c.transform.parent = global::NGUIRoot.Instance.RootTransform;
        c.transform.localScale = Vector3.one;
        c.transform.localPosition = Vector3.zero;
        ItemData dealItem = ItemManager.Instance.GetItemByID("IntroOffer");
        ItemData regularBlingItem = ItemManager.Instance.GetItemByID("BlingPile");
        c.Show(LM.Localize(dealItem.Name), dealItem, regularBlingItem, inOnClose);
        return c;
    }
    
    public NGUIPostUpdateMessage ShowNGUIPostUpdateMessage()
    {
        NGUIPostUpdateMessage c = ((GameObject)GameObject.Instantiate(PostUpdateMessage.gameObject)).GetComponent<NGUIPostUpdateMessage>();
        c.transform.parent = global::NGUIRoot.Instance.RootTransform;
        c.transform.localScale = Vector3.one;
        c.transform.localPosition = Vector3.zero;
        c.Show();
        return c;
    }

    public BaseMenu GetMenu(string inName)
    {
        // Menus in the serialized list are matched by GameObject name first. Only if none matches
        // is a Resources path with that name tried.
        foreach(BaseMenu menu in _Menus)
        {
            if (menu.gameObject.name == inName)
                return menu;
        }

        GameObject go = (GameObject)Resources.Load(inName);
        if(go != null)
        {
            BaseMenu comp = go.GetComponent<BaseMenu>();
            if(comp != null)
            {
                // This returns the component on the loaded asset itself, not an instantiated copy.
                return comp;
            }
        }

        // Returns null when neither the list nor Resources supplies a BaseMenu.
        Debug.Log("couldn't find menu named " + inName);
        return null;
    }
    

    public void DrawFullScreenTint()
    {
        Color oldColor = GUI.color;
        // The default tint is black at an alpha of 196 out of 255.
        GUI.color = _FullScreenTintColor;
        GUI.Label(_FullScreenRect, "", TintedBackgroundStyle);
        GUI.color = oldColor;
    }

    public void DrawItemNewnessLabel(Rect inRect, ItemStatus inNewnessStatus)
    {
        // Newly unlocked items get the animated label. For-sale items get the available marker
        // only when items are not all unlocked. Any other status draws nothing.
        if (inNewnessStatus == ItemStatus.NewlyUnlocked)
        {
            Figure8Dance.DrawTextureNoScale(inRect, NewLabelTexture);
        }
        else if (inNewnessStatus == ItemStatus.ForSale && !TuningVariables.Instance.AreAllItemsAlwaysUnlocked)
        {
            GUI.DrawTexture(inRect, AvailableItemTexture);
        }
    }
    
    public OffscreenItemRendering CreateOffscreenItemRenderer(string inLayerName)
    {
        OffscreenItemRendering ret = ((GameObject)GameObject.Instantiate(_OffscreenItemRenderingPrefab.gameObject)).GetComponent<OffscreenItemRendering>();
        ret.SetLayer(inLayerName);
        return ret;
    }

    public bool DoCancelButton(Vector2 inOffset)
    {
        // Immediate-mode button that returns true only in the GUI pass where it was clicked.
        return GUI.Button(new Rect(inOffset.x, inOffset.y, _CancelButtonSize.x, _CancelButtonSize.y), "", _CancelButtonStyle);
    }

    public void HandleRestorePurchasesComplete(IAPManager.Error inError)
    {
        // Error values other than these two show nothing.
        switch (inError)
        {
            case IAPManager.Error.NoConnectionToServer:
                Instance.PopupDialog.ShowWithHeader(LM.Localize("No Internet Connection!"), LM.Localize("You must be connected to the internet to restore purchases"), "Okay");
                break;
            case IAPManager.Error.None:
                UIAudioManager.Instance.PlayUIAudio(SuccessfulIAP);
                Instance.PopupDialog.ShowWithHeader(LM.Localize("Purchases Restored"), LM.Localize("Success"), "Okay");
                break;
        }
    }

    public void NGUIHandleIAPComplete(IAPManager.Error inError)
    {
        // Only these four error values produce a popup. Any other value is silent.
        switch (inError)
        {
            case IAPManager.Error.None:
                UIAudioManager.Instance.PlayUIAudio(SuccessfulIAP);
                Instance.ShowNGUIPopupDialog(LM.Localize("Purchased"), LM.Localize("Successful But"), "Thanks");
                break;
            case IAPManager.Error.Cancelled:
                Instance.ShowNGUIPopupDialog(LM.Localize("Purchase Cancelled"), LM.Localize("You cancelled your purchase"), "Sorry");
                break;
            case IAPManager.Error.NoConnectionToServer:
                Instance.ShowNGUIPopupDialog(LM.Localize("Purchase Error"), LM.Localize("There was an error making your purchase."), "Thanks");
                break;
            case IAPManager.Error.ReceiptValidationFailed:
                Instance.ShowNGUIPopupDialog(LM.Localize("Purchase Error"), LM.Localize("Unable to verify purchase.  We'll try again later."), "Thanks");
                break;
        }
    }

    public void NGUIHandleFriendInviteComplete(int inInviteCount, int inTokenCount)
    {
        // Nothing is shown or played when no invites were sent.
        if(inInviteCount > 0)
        {
            UIAudioManager.Instance.PlayUIAudio(SuccessfulIAP);
            ShowNGUIPopupDialog(LM.Localize("Invited"), string.Format(LM.Localize("InvitesSent"), inInviteCount, inTokenCount), "Thanks");
        }
    }

    public void HandleFriendInviteComplete(int inInviteCount, int inTokenCount)
    {
        if(inInviteCount > 0)
        {
            UIAudioManager.Instance.PlayUIAudio(SuccessfulIAP);
            Instance.PopupDialog.ShowWithHeader(LM.Localize("Invited"), string.Format(LM.Localize("InvitesSent"), inInviteCount, inTokenCount), "Thanks");
        }
    }

    public void ShowThanksForReward()
    {
        UIAudioManager.Instance.PlayUIAudio(SuccessfulIAP);
        Instance.ShowNGUIPopupDialog(LM.Localize("Thanks"), LM.Localize("AdWatched"), "Thanks");
    }

    public void PromptToInviteFriends()
    {
        Instance.PopupDialog.ShowWithHeader(LM.Localize("Invite"), GetInviteRezPrompt(), "Okay", HandleFacebookInviteOption);
        Instance.PopupDialog.SlideIn();
        // The dialog stays up after a choice. HandleFacebookInviteOption slides it out itself.
        Instance.PopupDialog.ShouldHideOnChoice = false;
    }

    public void NGUIPromptToInviteFriends()
    {
        NGUIPopupMenu c = ShowNGUIPopupDialog(LM.Localize("Invite"), GetInviteRezPrompt(), "Okay", NGUIHandleFacebookInviteOption);
        // The popup stays open after a choice. NGUIHandleFacebookInviteOption hides it itself.
        c.ShouldHideOnChoice = false;
    }

    public string GetInviteRezPrompt()
    {
        string promptString = LM.Localize("EarnRez");
        ItemData item = ItemManager.Instance.GetItemByID("InviteToken");
        // The n0 format prints the bonus with group separators and no decimals, for example 1500
        // as 1,500 in English cultures.
        return string.Format(promptString, item.CurrencyBonusOnPurchase[CurrencyType.Rez].ToString("n0"));
    }

    void HandleFacebookInviteOption(int inOptionIndex)
    {
        Instance.PopupDialog.SlideOut();
        ItemData item = ItemManager.Instance.GetItemByID("InviteToken");
        // The item is captured in the callback so the response handler can compute the reward per
        // invite.
        RaldaZoManager.Instance.InviteFriends((inError, inInviteCount) => HandleFriendInviteResponse(inError, inInviteCount, item), SocialMessage.MessageType.RequestRez.ToString());
    }

    void NGUIHandleFacebookInviteOption(int inOptionIndex, NGUIPopupMenu inPopupMenu)
    {
        inPopupMenu.Hide();
        // In the editor the popup closes without sending an invite request.
        if (!Application.isEditor)
        {
            ItemData item = ItemManager.Instance.GetItemByID("InviteToken");
            RaldaZoManager.Instance.InviteFriends((inError, inInviteCount) => NGUIHandleFriendInviteResponse(inError, inInviteCount, item), SocialMessage.MessageType.RequestRez.ToString());
        }
    }

    public void NGUIHandleFriendInviteResponse(string inError, int inInviteCount, ItemData inItem)
    {
        Debug.Log("Friend invite response error: " + inError + " count: " + inInviteCount + " Item "+ inItem.IDString);
        if (!string.IsNullOrEmpty(inError))
        {
            ShowNGUIPopupDialog(LM.Localize("Error"), inError, "Okay");
        }
        else
        {
            // The tokens shown are the per-invite Rez bonus times the invite count. For example, 5
            // per invite with 3 invites shows 15.
            NGUIHandleFriendInviteComplete(inInviteCount, inItem.CurrencyBonusOnPurchase[CurrencyType.Rez] * inInviteCount);
            // The invite count is also recorded against the invite item in the item manager.
            ItemManager.Instance.HandleSpecialRequirementItemObtained(inItem.IDString, inInviteCount);
        }
    }
    
    public void HandleFriendInviteResponse(string inError, int inInviteCount, ItemData inItem)
    {
        Debug.Log("Friend invite response error: " + inError + " count: " + inInviteCount + " Item "+ inItem.IDString);
        if (!string.IsNullOrEmpty(inError))
        {
            Instance.PopupDialog.ShowWithHeader(LM.Localize("Error"), inError, "Okay");
            Instance.PopupDialog.SlideIn();
        }
        else
        {
            HandleFriendInviteComplete(inInviteCount, inItem.CurrencyBonusOnPurchase[CurrencyType.Rez] * inInviteCount);
            ItemManager.Instance.HandleSpecialRequirementItemObtained(inItem.IDString, inInviteCount);
        }
    }

    public NGUIPopupMenu ShowNGUIPopupDialog(PopupParams inParams, NGUIPopupMenu.HandleOptionDelegate inHandleOptionDelegate)
    {
        
		// Each call instantiates a new popup from the prefab, and the caller receives that
		// instance.
		NGUIPopupMenu c = ((GameObject) GameObject.Instantiate(_NGUIPopupMenuPrefab.gameObject)).GetComponent<NGUIPopupMenu>();
        c.transform.parent = global::NGUIRoot.Instance.RootTransform;
        c.transform.localScale = Vector3.one;
        c.transform.localPosition = Vector3.zero;
        c.Show(inParams, inHandleOptionDelegate);
		return c;
    }

    public NGUIPopupMenu ShowNGUIPopupDialog(string inTitle, string inPrompt, string inOption0, NGUIPopupMenu.HandleOptionDelegate inHandleOptionDelegate)
    {
        // The second option is passed as null, so only one option is supplied.
        return ShowNGUIPopupDialog(inTitle, inPrompt, inOption0, null, inHandleOptionDelegate);
    }

    public NGUIPopupMenu ShowNGUIPopupDialog(string inTitle, string inPrompt, string inOption0)
    {
        return ShowNGUIPopupDialog(inTitle, inPrompt, inOption0, null, null);
    }

    public NGUIPopupMenu ShowNGUIPopupDialog(string inTitle, string inPrompt)
    {
        // Both options and the handler are null, so only the title and prompt are set.
        return ShowNGUIPopupDialog(inTitle, inPrompt, null, null, null);
    }
    
	/// <summary>
	/// One parameter object is reused for every call. Reset clears earlier values before the fields
	/// are refilled, and Show receives this same object each time.
	/// </summary>
	PopupParams _NGUIPopupParams=new PopupParams();
	public NGUIPopupMenu ShowNGUIPopupDialog(string inTitle, string inPrompt, string inOption0, string inOption1, NGUIPopupMenu.HandleOptionDelegate inHandleOptionDelegate)
	{
		_NGUIPopupParams.Reset();
		_NGUIPopupParams.Header=inTitle;
		_NGUIPopupParams.Prompt=inPrompt;
		_NGUIPopupParams.Option0=inOption0;
		_NGUIPopupParams.Option1=inOption1;
		
		return ShowNGUIPopupDialog(_NGUIPopupParams, inHandleOptionDelegate);
	}

    public void PromptToConnectToFacebook()
    {
        if (!_IsWaitingForFacebookResponse)
        {
            // The flag is set before the prompt, so repeat calls do nothing until a login callback
            // clears it.
            _IsWaitingForFacebookResponse = true;
            Instance.PopupDialog.ShowWithHeader(LM.Localize("Facebook Connect"), LM.Localize("FacebookPermission"), "Okay", HandleFacebookConnectOption);
            Instance.PopupDialog.SlideIn();
            Instance.PopupDialog.ShouldHideOnChoice = false;
        }
    }

    public void NGUIPromptToConnectToFacebook()
    {
        if (!_IsWaitingForFacebookResponse)
        {
            _IsWaitingForFacebookResponse = true;
            NGUIPopupMenu c = ShowNGUIPopupDialog(LM.Localize("Facebook Connect"), LM.Localize("FacebookPermission"), "Okay", NGUIHandleFacebookConnectOption);
            // The popup stays open after a choice. NGUIHandleFacebookConnectOption hides it before
            // connecting.
            c.ShouldHideOnChoice= false;
        }
    }

    public void RebuildFonts()
    {
        OffTheDrugs.characterInfo = null;
    }

    void HandleFacebookConnectOption(int inOptionIndex)
    {
        Instance.PopupDialog.SlideOut();
        ConnectToFacebook();
    }

    void NGUIHandleFacebookConnectOption(int inOptionIndex, NGUIPopupMenu inPopupMenu)
    {
        inPopupMenu.Hide();
        ConnectToFacebook();
    }

    public void ConnectToFacebook()
    {
        // Both the success and failure callbacks clear the waiting flag, which lets a new prompt
        // appear.
        RaldaZoManager.Instance.LoginWithPermissions(RaldaZoManager.DesiredReadPermissions, RaldaZoManager.DesiredPostPermissions,
                                                         HandleFacebookConnectSuccess, HandleFacebookConnectFail);
    }

    public void NGUIHandleOldPurchaseCompleted()
    {
        ShowNGUIPopupDialog(LM.Localize("Purchased"), LM.Localize("OldPurchaseComplete"), "Thanks");
    }

    public ClickBlocker ShowClickBlocker(Transform inParent, ClickBlocker.Reason inReason)
    {
        ClickBlocker c = ((GameObject) GameObject.Instantiate(_ClickBlocker.gameObject)).GetComponent<ClickBlocker>();
        c.Init(inParent, inReason);
        return c;
    }
    
    public UIBuyCurrencyPopup ShowBuyCurrencyPopupIfAllowed(CurrencyType inCurrencyType, Transform inParent, System.Action inOnClosed=null)
   	{
   		// When purchases are not allowed, a message popup is shown instead and null is returned,
   		// so callers must handle null.
   		if(TuningVariables.Instance.IsIAPAllowed) {
			GameObject go=GameObject.Instantiate(_BuyCurrencyPopupPrefab.gameObject) as GameObject;
			// The prefab's own z is kept, while x and y are zeroed under the new parent.
			Vector3 startPos=go.transform.localPosition;
			go.transform.parent=inParent;
			go.transform.localScale=Vector3.one;
			go.transform.localPosition=new Vector3(0, 0, startPos.z);
	        UIBuyCurrencyPopup popup=go.GetComponent<UIBuyCurrencyPopup>();
			popup.Init(inCurrencyType, inOnClosed);
			return popup;
   		}
   		else {
   			Instance.ShowNGUIPopupDialog(LM.Localize("Not enough Blingonite!"), LM.Localize("Don'tHaveEnoughBlingBody"), LM.Localize("Okay"));
   			return null;
   		}
   	}
    
    void HandleFacebookConnectSuccess()
    {
        // Clearing the flag allows PromptToConnectToFacebook to show the prompt again.
        _IsWaitingForFacebookResponse = false;
        Debug.Log("Facebook Connect Success!");
    }


    void HandleFacebookConnectFail(string inError)
    {
        _IsWaitingForFacebookResponse = false;
        Debug.Log("Facebook Connect Error: " + inError);
    }
}
