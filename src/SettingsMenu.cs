using System;
using UnityEngine;

#if UNITY_IOS || UNITY_ANDROID || UNITY_WIIU || UNITY_BLACKBERRY || PLATFORM_IFACEBOOK || UNITY_METRO

public class SettingsMenu : BaseMenu
{
    [SerializeField] private Rect _HeaderRect						= new Rect(0,0,640,200);
    [SerializeField] private Texture2D _HeaderTexture				= null;
    
    [SerializeField] private Rect _HeaderTextRect					= new Rect(0,0,640,200);
    [SerializeField] private Vector2 _HeaderTextShadowOffset		= new Vector2(2,2);
    [SerializeField] private GUIStyle _HeaderTextStyle				= null;
    
    [SerializeField] private Vector2 _PrimaryTextShadowOffset		= new Vector2(2,2);
    [SerializeField] private GUIStyle _PrimaryTextStyle				= null;
    
    [SerializeField] private Rect _SoundFXStringRect				= new Rect(0,0,380,100);
    [SerializeField] private PrettyButton _SoundFXOnButton			= null;
    [SerializeField] private PrettyButton _SoundFXOffButton			= null;
    
    [SerializeField] private Rect _MusicStringRect					= new Rect(0,0,380,100);
    [SerializeField] private PrettyButton _MusicOnButton			= null;
    [SerializeField] private PrettyButton _MusicOffButton			= null;
    
    [SerializeField] private PrettyButton _RestorePurchaseButton 	= null;
    
    [SerializeField] private PrettyButton _MainMenuButton			= null;
    
    [SerializeField] private Rect _VersionRect						= new Rect(0,0,100,100);
    [SerializeField] private GUIStyle _VersionStyle					= null;
    
    [SerializeField] private Rect _CreditsHeaderRect				= new Rect(0,0,380,100);
    [SerializeField] private Rect _CreditsBodyRect					= new Rect(0,0,400,400);
    [SerializeField] private GUIStyle _CreditsBodyStyle				= null;
    [SerializeField] private float    _CreditsTextScrollRate		= 5f; // Pixels per second

    [SerializeField] private PrettyButton _ResetProfileButton		= null;
    [SerializeField] private PrettyButton _FacebookLogoutButton		= null;
    [SerializeField] private PrettyButton _EmailButton				= null;
    
    [SerializeField] private PrettyButton _VideoRecordingToggle		= null;
    [SerializeField] private PrettyButton _VideoFPSButton			= null;
    [SerializeField] private PrettyButton _CharacterSelectButton	= null;
    
    [SerializeField] private Rect _VideoRecordingTextRect			= new Rect(0,0,400,400);
    
    private int[]	_VideoFPSValueArray								= new int[] { 30, 20, 15 };
    private int		_VideoFPSIndex		 							= 0;

    private Rect	_CreditsTextRect								= new Rect(46.1f, 0, 220, 1120);

    private TextAsset _Credits										= null;
    private string	_Version										= string.Empty;

    void Start()
    {
        InitBaseMenu();
        _Credits = Resources.Load("Credits", typeof(TextAsset)) as TextAsset; 
        _FacebookLogoutButton.ContentText = "\u2005" + LM.Localize("Logout");
        
        Analytics.Instance.SendEvent("Entered Settings", "Level", PersistentPlayerData.Instance.PlayerLevelNum);

        _CreditsTextRect.height	= _CreditsBodyStyle.CalcHeight(new GUIContent(_Credits.text), _CreditsTextRect.width);
		_Version = VersionInfo.Instance.AllData;
        
        for(int i = 0; i < _VideoFPSValueArray.Length; ++i)
        {
            if(_VideoFPSValueArray[i] == GameplayVideoManager.Instance.GetFPS())
            {
                _VideoFPSIndex = i;
            }
        }

        _VideoFPSButton.Text = "FPS: " + _VideoFPSValueArray[_VideoFPSIndex].ToString();
        _VideoRecordingToggle.Text = PersistentPlayerData.Instance.VideoRecordingEnabled ? LM.Localize("ON") : LM.Localize("OFF");

        if(LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }
        
        if(Application.platform == RuntimePlatform.Android)
        {
        	Invoke ("RebuildFonts", 0.3f);
        }

        PlatformServices.Instance.IAPManager.OnRestoreTransactionsComplete += HandleRestoreTransactionsComplete;
    }

    void OnDestroy()
    {
        PlatformServices.Instance.IAPManager.OnRestoreTransactionsComplete -= HandleRestoreTransactionsComplete;
    }

    void HandleRestoreTransactionsComplete (IAPManager.Error inError)
    {
        SharedUI.Instance.HandleRestorePurchasesComplete(inError);
    }

    private void RebuildFonts()
    {
        SharedUI.Instance.RebuildFonts();
    }

    public override void Update()
    {
        UpdateTransition();
    }
    
    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustGUIStyleForAsian(_HeaderTextStyle);
        SharedUI.Instance.AdjustGUIStyleForAsian(_PrimaryTextStyle);
        
        _RestorePurchaseButton.AdjustForAsian(5f);
        _MainMenuButton.AdjustForAsian(5f);
        _ResetProfileButton.AdjustForAsian(10);
        _FacebookLogoutButton.AdjustForAsian(5);
        _SoundFXOnButton.AdjustForAsian(5);
        _SoundFXOffButton.AdjustForAsian(5);
        _MusicOnButton.AdjustForAsian(5);
        _MusicOffButton.AdjustForAsian(5);
        _EmailButton.AdjustForAsian(5);
    }
    
    private void DoCreditsGUI()
    {
        // Init Stuff
        UIUtils.LabelWithDropShadow(_CreditsHeaderRect, LM.Localize("Credits"), _PrimaryTextStyle, _PrimaryTextShadowOffset);

        // Start
        GUI.BeginGroup(_CreditsBodyRect); 

        UIUtils.LabelWithDropShadow(_CreditsTextRect, _Credits.text, _CreditsBodyStyle, _PrimaryTextShadowOffset);
        _CreditsTextRect.y -= _CreditsTextScrollRate * Time.deltaTime;
        if(_CreditsTextRect.y <= -_CreditsTextRect.height)
        {
            _CreditsTextRect.y = _CreditsBodyRect.height;
        }

        GUI.EndGroup();
    }
    
    private void RestorePurchases()
    {
        SharedUI.Instance.PopupDialog.ShowWithHeader( LM.Localize("Restoring Purchases"), LM.Localize("Please Wait") );
        SharedUI.Instance.PopupDialog.SlideIn();
        PlatformServices.Instance.IAPManager.RestoreCompletedTransactions();
    }

    void DoCharacterSelect()
    {
        if(_CharacterSelectButton.DoGUI())
        {
            MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToLeft, true);
            NGUIIntroCharacterPicker menu = MenuManager.Instance.PushMenu("NGUI Intro Character Picker", MenuTransitionType.ScrollInFromRight, 0.5f) as NGUIIntroCharacterPicker;
            menu.ShouldReloadMainMenu = true;
        }
    }

    void DoVideoRecordingGUI()
    {
        if(Application.isEditor || GameplayVideoManager.Instance.IsDeviceSupported())
        {
            UIUtils.LabelWithDropShadow(_VideoRecordingTextRect, "Kamcord", _PrimaryTextStyle, _PrimaryTextShadowOffset);
            
            if (_VideoRecordingToggle.DoGUI())
            {
                PersistentPlayerData.Instance.SetVideoRecordingEnabled(!PersistentPlayerData.Instance.VideoRecordingEnabled);
                _VideoRecordingToggle.Text = PersistentPlayerData.Instance.VideoRecordingEnabled ? LM.Localize("ON") : LM.Localize("OFF");
            }
        }
    }
    
    private void DoSoundGUI()
    {
        UIUtils.LabelWithDropShadow(_SoundFXStringRect, LM.Localize("Sound"), _PrimaryTextStyle, _PrimaryTextShadowOffset);

        if(AudioListener.volume > 0)
        {
            if(_SoundFXOnButton.DoGUI() && !SharedUI.Instance.PopupDialog.IsVisible)
            {
                AudioListener.volume = 0;
                PersistentPlayerData.Instance.HandleSFXLevelChanged(AudioListener.volume);
            }
        }
        else
        {
            if(_SoundFXOffButton.DoGUI() && !SharedUI.Instance.PopupDialog.IsVisible)
            {
                AudioListener.volume = 1;
                PersistentPlayerData.Instance.HandleSFXLevelChanged(AudioListener.volume);
            }
        }
    }
    
    private void DoMusicGUI()
    {
        UIUtils.LabelWithDropShadow(_MusicStringRect, LM.Localize("Music"), _PrimaryTextStyle, _PrimaryTextShadowOffset);

        if(PersistentPlayerData.Instance.MusicLevel > 0)
        {
            if(_MusicOnButton.DoGUI() && !SharedUI.Instance.PopupDialog.IsVisible)
            {
                PersistentPlayerData.Instance.ChangeMusicLevel(0);
                UIAudioManager.Instance.HandleMusicLevelSettingChange();
            }
        }
        else
        {
            if(_MusicOffButton.DoGUI() && !SharedUI.Instance.PopupDialog.IsVisible)
            {
                PersistentPlayerData.Instance.ChangeMusicLevel(1);
                UIAudioManager.Instance.HandleMusicLevelSettingChange();
            }
        }
    }
    
    private void DoRestorePurchasesGUI()
    {
    }
    
    private void ResetProfileData(int inOption)
    {
        if(inOption == 1) // They hit yes
        {
            SharedUI.Instance.PopupDialog.IsVisible = false;

            PersistentPlayerData.Instance.Reset();
            PersistentPlayerData.Instance.Save();

            Application.LoadLevel("MainMenu");
        }
    }

    void OnGUI()
    {   
        DoBaseMenuGUI();
        
        // Top
        
        GUI.DrawTexture(_HeaderRect, _HeaderTexture);
        UIUtils.LabelWithDropShadow(_HeaderTextRect, LM.Localize("Settings"), _HeaderTextStyle, _HeaderTextShadowOffset);
        
        // Gameplay
        
        DoSoundGUI();
        DoMusicGUI();
        DoRestorePurchasesGUI();
        
        // Credits
        DoCreditsGUI();
        DoVideoRecordingGUI();
        DoCharacterSelect();
        
        if (_EmailButton.DoGUI())
        {
            string mailTo = "mailto:support@studio-help.example?subject=Max%20Axe&body=";
            string footer = "\n\nDEVICE INFO\n" + VersionInfo.Instance.Version + "\n" + VersionInfo.Instance.PlatformAppStore;
            footer +=  "\n" + PersonalIdentifier.Instance.UniqueID;
            footer +=  "\n" + SystemInfo.deviceModel;
            footer = WWW.EscapeURL(footer, System.Text.Encoding.UTF8);
            footer = footer.Replace("+", "%20");
            mailTo += footer;
            Application.OpenURL(mailTo);
        }
        // Buttons
        
        if(_ResetProfileButton.DoGUI() && !SharedUI.Instance.PopupDialog.IsVisible && !IsTransitioning)
        {
            SharedUI.Instance.PopupDialog.Show(LM.Localize("Reset Save Data"), "No", "Yes", ResetProfileData);
        }

        if(Application.isEditor || RaldaZoManager.Instance.IsSignedIn)
        {
            if(_FacebookLogoutButton.DoGUI() && !SharedUI.Instance.PopupDialog.IsVisible && !IsTransitioning)
            {
                RaldaZoManager.Instance.SignOut();
            }
        }

        if(!SharedUI.Instance.PopupDialog.IsVisible)
        {
            if(_MainMenuButton.DoGUI() ||
               (Input.GetKeyDown(KeyCode.Escape) && Event.current.type == EventType.KeyDown))
            {
                if(!IsTransitioning)
                {
                    PersistentPlayerData.Instance.Save();
                    MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight, true);
                    MenuManager.Instance.ReenableCamera(); 
                }
            }
        }
        
        GUI.Label(_VersionRect, _Version, _VersionStyle);

        SharedUI.Instance.PopupDialog.DoGUI();
    }
}

#endif
