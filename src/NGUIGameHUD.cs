/*
 * Runs the in-game HUD menu as a singleton. Awake registers Instance, hides the combo display and
 * mission toast, and hands the MountHUD to the player's mount if there is one; OnDestroy clears
 * both links. Each frame Update counts down the tilt icon timer and opens the pause menu on Escape
 * when allowed. A mobile app pause can also open it. Start waits for menu transitions to end
 * before precaching combo fonts, and the remaining methods show, hide or place individual HUD
 * widgets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUIGameHUD : BaseMenu
{
    public static NGUIGameHUD Instance { get; private set; }
    
    [SerializeField]
    TweenPosition _MissionDisplayTween;
    [SerializeField]
    Transform _MissionDisplayAnchor;
    [SerializeField]
    UITexture _MissionDisplayTexture;
    [SerializeField]
    UILabel _LevelInfoLabel;
    [SerializeField]
    MountHUD _MountHUD;
    [SerializeField]
    NonModalMessage _NonModalMessage;
    [SerializeField]
    MeshRenderer _ComboDisplayMeshRenderer;
    [SerializeField]
    GameObject _TiltDeviceIcon;
    [SerializeField]
    GameObject _TapDeviceIcon;
    [SerializeField]
    GameObject _PointingFinger;

    Transform _PointingFingerTransform;
    Transform _ComboDisplayTransform;
    /// <summary>
    /// Seconds left to show the tilt icon; Update hides the icon every frame once this is 0 or
    /// below.
    /// </summary>
    float _TiltIconDuration;

    [SerializeField]
    HUDChoiceController _HUDChoiceController;

    public MountHUD MountHUD
    {
        get { return _MountHUD; }
    }

    public NonModalMessage NonModalMessage
    {
        get { return _NonModalMessage; }
    }

    public HUDChoiceController HUDChoiceController
    {
        get { return _HUDChoiceController; }
    }

    void Awake()
    {
        // A second HUD only logs an error and then replaces the registered instance.
        if (Instance != null)
        {
            Debug.LogError("Somehow, awoke an NGUIGameHUD but already have one!");
        }
        
        Instance = this;

        _ComboDisplayTransform = _ComboDisplayMeshRenderer.transform;
        _ComboDisplayMeshRenderer.gameObject.SetActive(false);
        
        InitMissionDisplay();

        MaxAxeGame maxAxeGame = MaxAxeGame.Instance;
        if (maxAxeGame != null)
        {
            Player player = maxAxeGame.Player;

            RunningMount mount = player.Mount;
            if (mount != null)
            {
                _MountHUD.gameObject.SetActive(true);
                // The mount keeps this HUD until OnDestroy passes it null.
                mount.SetMountHUD(_MountHUD);
            }
            else
            {
                _MountHUD.gameObject.SetActive(false);
            }
        }

        _PointingFingerTransform = _PointingFinger.transform;
        SetPointingFingerVisible(false);
    }

    void OnDestroy()
    {
        // Clearing the mount's link stops it from holding a destroyed HUD.
        if (Instance == null)
        {
            Debug.LogError("Somehow, destroying an NGUIGameHUD but supposedly don't have one!");
        }
        
        Instance = null;

        MaxAxeGame maxAxeGame = MaxAxeGame.Instance;
        if (maxAxeGame != null)
        {
            Player player = maxAxeGame.Player;
            if (player != null)
            {
                RunningMount mount = player.Mount;
                if (mount != null)
                {
                    mount.SetMountHUD(null);
                }
            }
        }
    }

    void Start()
    {
        StartCoroutine(PrecacheFonts());

        UpdateDisplayedTileInfo();

        _NonModalMessage.gameObject.SetActive(false);
    }

    public override void Update()
    {
        base.Update();

        // Example: ShowTiltDeviceIcon(2) keeps the icon up for about two seconds of frames, then
        // Update turns it off.
        if (_TiltIconDuration > 0.0f)
        {
            _TiltIconDuration -= Time.deltaTime;
        }
        else
        {
            _TiltDeviceIcon.SetActive(false);
        }
        
        // Escape opens the pause menu only outside transitions, after the first tutorial, and
        // while the instant purchase panel is hidden.
        if (
            !IsTransitioning 
            && PersistentPlayerData.Instance.HasPassedInitialTutorial
            && !SharedUI.Instance.InstantPurchase.IsVisible
            && Input.GetKeyDown(KeyCode.Escape))
        {
            PauseWithMenu();
        }
    }

    void OnApplicationPause(bool inPause)
    {
        /*
         * On Facebook Connect Integration
                         to inform us when the game has left or returned from the foreground
                         so that the FB SDK can correctly track app events.
        */
        if ((Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
        {
            RaldaZoManager.Instance.HandleApplicationPause(inPause);
            
            // Only handle the pause when losing focus -- we can't do much when regaining it.
            if (inPause)
            {
                Player player = MaxAxeGame.Instance.Player;
                // The pause menu only opens if the clock isn't already paused, the player exists
                // and is alive, and the first tutorial is done.
                if (!GameClock.Instance.IsPaused
                    && player != null
                    && !player.IsDead
                    && PersistentPlayerData.Instance.HasPassedInitialTutorial)
                {
                    PauseWithMenu();
                }
            }
        }
    }

    /// <summary>
    /// Pauses the game clock and video recording before pushing the pause menu, and returns the
    /// pushed menu.
    /// </summary>
    public BaseMenu PauseWithMenu()
    {
        GameClock.Instance.IsPaused = true;

        GameplayVideoManager.Instance.PauseRecording();

        return MenuManager.Instance.PushMenu("NGUIPauseMenu", MenuTransitionType.ScrollInFromTop);
    }

    public void ShowMissionToast(Texture2D inTexture)
    {
        _MissionDisplayTexture.mainTexture = inTexture;

        ShowMissionToastHelper();
    }

    /// <summary>
    /// The label shows only while the cheat flag is on; if no level info is streamed in, it keeps
    /// its previous text.
    /// </summary>
    public void UpdateDisplayedTileInfo()
    {
        if (CheatManager.Instance.ShouldDrawTileInfo)
        {
            StreamedInLevelInfo streamedInLevelInfo = ProceduralStreamingManager.Instance.CurrentStreamedInLevelInfo;
            if (streamedInLevelInfo != null)
            {
                _LevelInfoLabel.text = streamedInLevelInfo.ToString();
            }
            _LevelInfoLabel.gameObject.SetActive(true);
        }
        else
        {
            _LevelInfoLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing onFinished first stops repeated toasts from stacking hide callbacks. Resetting
    /// before activating makes each toast replay from the start.
    /// </summary>
    void ShowMissionToastHelper()
    {
        // Turn off anchor when tween completes.
        _MissionDisplayTween.onFinished.Clear();
        EventDelegate.Add(
            _MissionDisplayTween.onFinished,
            () => {
                _MissionDisplayAnchor.gameObject.SetActive(false);
            });

        _MissionDisplayTween.ResetToBeginning();
        _MissionDisplayAnchor.gameObject.SetActive(true);

        _MissionDisplayTween.PlayForward();
    }

    void InitMissionDisplay()
    {
        _MissionDisplayTween.ResetToBeginning();
        _MissionDisplayAnchor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the menu transition to end, keeps the mission anchor active for a frame around the
    /// combo font precache, then hides it again.
    /// </summary>
    IEnumerator PrecacheFonts()
    {
        while(IsTransitioning)
        {
            yield return null;
        }

        _MissionDisplayAnchor.gameObject.SetActive(true);

        yield return null;

        if (MaxAxeGame.Instance != null)
        {
            MaxAxeGame.Instance.HUD.ComboDisplay.PrecacheFonts();
        }

        _MissionDisplayAnchor.gameObject.SetActive(false);
        
        yield return null;
    }

    public void ShowComboDisplay(Material inMaterial)
    {
        _ComboDisplayMeshRenderer.sharedMaterial = inMaterial;
        _ComboDisplayMeshRenderer.gameObject.SetActive(true);
    }

    public void UpdateComboDisplay(float inWidth, float inHeight)
    {
        Vector3 newScale = new Vector3(inWidth, inHeight, 1.0f);
        _ComboDisplayTransform.localScale = newScale;
    }

    public void HideComboDisplay()
    {
        _ComboDisplayMeshRenderer.gameObject.SetActive(false);
    }

    public void ShowTapDeviceIcon()
    {
        _TapDeviceIcon.SetActive(true);
    }

    public void HideTapDeviceIcon()
    {
        _TapDeviceIcon.SetActive(false);
    }

    public void ShowTiltDeviceIcon(float duration)
    {
        _TiltDeviceIcon.SetActive(true);
        _TiltIconDuration = duration;
    }

    public void HideTiltDeviceIcon()
    {
        _TiltDeviceIcon.SetActive(false);
        // -1 keeps Update hiding the icon until ShowTiltDeviceIcon sets a new duration.
        _TiltIconDuration = -1.0f;
    }

    public void SetPointingFingerVisible(bool inIsVisible)
    {
        _PointingFinger.SetActive(inIsVisible);
    }

    /// <summary>
    /// Takes viewport coordinates of the NGUI camera; z is zeroed so the finger sits on the z = 0
    /// plane.
    /// </summary>
    public void SetPointingFingerViewSpacePosition(Vector3 inViewSpacePosition)
    {
        Vector3 worldSpace = NGUIRoot.Instance.Camera.ViewportToWorldPoint(inViewSpacePosition);
        worldSpace.z = 0;
        _PointingFingerTransform.position = worldSpace;
    }

    /// <summary>
    /// Every call instantiates a new overlay from the prefab and sets its target, text, texture and
    /// world offset before returning it.
    /// </summary>
    public GameObjectOverlay SpawnGameObjectOverlay(
        string inText,
        Texture inTexture,
        Transform inTarget,
        Vector3 inWorldSpaceOffset)
    {
        GameObjectOverlay overlay = ((GameObject)Instantiate(_GameObjectOverlayPrefab.gameObject)).GetComponent<GameObjectOverlay>();
        overlay.TargetTransform = inTarget;
        overlay.Text = inText;
        overlay.Texture = inTexture;
        overlay.WorldSpaceOffset = inWorldSpaceOffset;

        return overlay;
    }

    [SerializeField] GameObjectOverlay _GameObjectOverlayPrefab;
}
