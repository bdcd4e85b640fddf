/*
 * Runs the title scene's opening once Loader.LoadIfNotLoaded returns true. It spawns the player
 * mannequin for the saved skin and starts an additive async load of the shop item loader level. On
 * the first pass it runs a timed sequence: the menu is hidden, then audio, flourish and cut
 * animation play, then the menu returns with music. After that it shows either a new-version popup
 * or the main menu's boot message. The static HasPlayedIntro flag survives scene reloads, so later
 * visits skip straight to the menu with music. SkipAnimation can be called at any time to jump the
 * listed animations and particle delays to their end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Intro : MonoBehaviour
{
    [SerializeField]
    private GameObject _LogoObject;
    [SerializeField]
    private Animation _TearingAnimation;
    [SerializeField]
    private NGUIMainMenu _MainMenu;
    [SerializeField]
    private AudioSource _MaxAxeAudio;
    [SerializeField]
    private MammothMannequin _MammothMannequin;
    [SerializeField]
    private Transform _PlayerMannequinRoot;

    [SerializeField]
    private Animation[] _AnimationsToSkip;
    [SerializeField]
    private ParticleSystem[] _ParticleSystemsToSkipDelay;

    public PlayerMannequin PlayerMannequin { get; private set; }
    public MammothMannequin MammothMannequin { get { return _MammothMannequin; } }

    /// <summary>
    /// Assigned in Awake, so the most recently awoken Intro wins.
    /// </summary>
    public static Intro Instance { get; private set; }
    /// <summary>
    /// Set true only after the menu has been re-enabled in the first sequence; static, so it
    /// persists across scene loads in the same run.
    /// </summary>
    public static bool HasPlayedIntro { get; set; }


    private void Awake()
    {
        Instance = this;
    }


    /// <summary>
    /// Runs as a coroutine; on the first pass the waits add up to 0.1 + 2.5 + 1.5 + 0.25 = 4.35
    /// seconds before the version check.
    /// </summary>
    private IEnumerator Start()
    {
        // Nothing in this scene starts unless this returns true.
        if (Loader.LoadIfNotLoaded())
        {
            SpawnMannequins();

        	// Do this ahead of time so it's already loaded when we need it in main menu
			Application.LoadLevelAdditiveAsync("ShopItemAsyncLoader");

            if (HasPlayedIntro == false)
            {
                _MainMenu.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.1f);

                _MaxAxeAudio.Play();

                PlayerMannequin.PlayFlourish("Attack");
                _TearingAnimation.Play("Cut");

                yield return new WaitForSeconds(2.5f);

                // Unity's object null check lets the menu steps be skipped if the menu was
                // destroyed during the waits.
                if (_MainMenu)
                {
                    _MainMenu.gameObject.SetActive(true);

                    _MainMenu.SwitchToLoadingLabel();
                }

                HasPlayedIntro = true;

                yield return new WaitForSeconds(1.5f);

                if(_MainMenu)
                {
                    _MainMenu.StartMusic();
                }

                yield return new WaitForSeconds(0.25f);

                // The alert is only considered when backend version info exists and
                // CompareVersions ranks the running version below the suggested one.
                if (CachedBackendDataManager.Instance.AppropriateVersionInfo != null && Utils.CompareVersions(VersionInfo.Instance.Version, TuningVariables.Instance.SuggestedVersion) < 0)
                {
                    ShowNewVersionAlert();
                }
                else
                {
                    FinishShowingMainMenu();
                }
            }
            else
            {
                _LogoObject.SetActive(false);
                if (_MainMenu)
                {
                    _MainMenu.gameObject.SetActive(true);
                    _MainMenu.StartMusic();
                }
            }
        }
    }

    private void FinishShowingMainMenu()
    {
        _MainMenu.UpdateLayout();

        _MainMenu.ShowMessageUponInitialBoot();
    }

    /// <summary>
    /// At or above the required version, a two-option optional prompt is shown; below it, a
    /// single-option prompt that stays open after a choice, so the main menu is never finished on
    /// that path.
    /// </summary>
    protected void ShowNewVersionAlert()
    {
        if (Utils.CompareVersions(VersionInfo.Instance.Version, CachedBackendDataManager.Instance.AppropriateVersionInfo.Required) >= 0)
        {
            SharedUI.Instance.ShowNGUIPopupDialog(
                LM.Localize("NewVersionTitle"),
                LM.Localize("NewVersionSuggestion"),
                LM.Localize("Not yet"),
                LM.Localize("Yes!"),
                HandleOptionalUpdateChoice);
        }
        else
        {
            NGUIPopupMenu popupMenu = SharedUI.Instance.ShowNGUIPopupDialog(
                LM.Localize("NewVersionTitle"),
                LM.Localize("NewVersionRequired"),
                LM.Localize("Awesome"),
                HandleRequiredUpdateChoice);
            
            popupMenu.ShouldHideOnChoice = false;
        }
    }

    /// <summary>
    /// Choice index 1 opens the download page; either choice then continues to the main menu.
    /// </summary>
    protected void HandleOptionalUpdateChoice(int inChoiceIndex, NGUIPopupMenu inPopup)
    {
        if (inChoiceIndex == 1)
        {
            GoToDownloadApp();
        }

        FinishShowingMainMenu();
    }

    /// <summary>
    /// Every choice opens the download page and nothing else, so the required popup keeps blocking
    /// the menu.
    /// </summary>
    protected void HandleRequiredUpdateChoice(int inChoiceIndex, NGUIPopupMenu inPopup)
    {
        GoToDownloadApp();
    }

    protected void GoToDownloadApp()
    {
        Application.OpenURL(PlatformServices.Instance.IAPManager.DownloadAppURL);
    }

    /// <summary>
    /// Setting normalizedTime to 1 jumps each animation to its last frame; every entry in
    /// _AnimationsToSkip needs a clip whose name is a state in it.
    /// </summary>
    public void SkipAnimation()
    {
        if (_MammothMannequin)
        {
            _MammothMannequin.animation["MammothEnterLegacy"].normalizedTime = 1.0f;
        }

        foreach (var animation in _AnimationsToSkip)
        {
            animation[animation.clip.name].normalizedTime = 1.0f;
        }

        foreach (var particleSystem in _ParticleSystemsToSkipDelay)
        {
            // Zeroing the delay and toggling the object off and on restarts each particle system
            // immediately instead of after its delay.
            particleSystem.startDelay = 0.0f;
            particleSystem.gameObject.SetActive(false);
            particleSystem.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resetting the local position, rotation and scale puts the clone exactly on inRoot, whatever
    /// the prefab's own transform was.
    /// </summary>
    private GameObject SpawnAtRoot(GameObject inPrefab, Transform inRoot)
    {
        var newGameObject = (GameObject)Instantiate(inPrefab);
        var newTransform = newGameObject.transform;

        newTransform.parent = inRoot;
        newTransform.localPosition = Vector3.zero;
        newTransform.localRotation = Quaternion.identity;
        newTransform.localScale = Vector3.one;

        return newGameObject;
    }

    private void SpawnMannequins()
    {
        Debug.Log("SPAWNING Mannequin " + PersistentPlayerData.Instance.PlayerSkin);
        if (PlayerMannequin)
        {
            Destroy(PlayerMannequin);
        }
        // A null or empty saved skin falls back to the "Maximus" mannequin.
        if (string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
        {
            PlayerMannequin = SpawnAtRoot(PlayerSkinManager.Instance.GetPlayerMannequinByName("Maximus"), _PlayerMannequinRoot).GetComponent<PlayerMannequin>();
        }
        else
        {
            PlayerMannequin = SpawnAtRoot(PlayerSkinManager.Instance.GetPlayerMannequinByName(PersistentPlayerData.Instance.PlayerSkin), _PlayerMannequinRoot).GetComponent<PlayerMannequin>();
        }
    }
}
