/*
 * Shows the player as a mannequin and plays buy flourishes. Start spawns every equipped item, and
 * the equip methods keep one instance per slot by destroying the old object before spawning the
 * new one. A flourish runs in stages: PlayBuyFlourish stores a completion callback, and
 * PlayFlourish starts animation, audio and VFX and schedules ResetFlourishAnimation 0.4 s later.
 * Subclasses use that hook to invoke Return after the animation, and Return either shows the
 * first-purchase popup or clears the VFX and fires the callback once. The animation hooks are
 * empty here and are filled in by the Legacy and Mechanim subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Inspector-configured flourish entry. Name is the key for GetFlourish, which also receives
/// ItemSlotType names such as Bracelet from PlayBuyFlourish.
/// </summary>
[Serializable]
public class Flourish
{
    public string Name;
    public AudioClip Audio;
    /// <summary>
    /// Animator integer value the Mechanim subclass uses to select this flourish's transition.
    /// </summary>
    public int TransitionNumber;
    public GameObject VFXPrefab;
    public Transform VFXBase;
}

public class PlayerMannequin : PlayerBase
{
    /// <summary>
    /// Spawned instance for each slot; every equip path destroys it before assigning a replacement.
    /// </summary>
    private GameObject _Helm;

    private GameObject _Axe;

    private GameObject _Bracelet;

    private GameObject _Glove;

    [SerializeField]
    private Material _InvisibleMaterial;

    [SerializeField]
    private List<Flourish> _Flourishes;

    [SerializeField]
    protected float _DelayBetweenFlourishEndAndPushIn = 0.25f;

    [SerializeField]
    private List<Light> _SecondaryLights;

    public bool IsFirstPurchase { get; set; }

    /// <summary>
    /// Slot whose name was last used for a buy flourish; it is reset to None when Return finishes
    /// on its normal path.
    /// </summary>
    ItemSlotType _PreviousShopItemSlotType = ItemSlotType.None;

    /// <summary>
    /// Most recently spawned flourish effect; a new spawn overwrites this reference.
    /// </summary>
    GameObject _VFX;

    public delegate void OnFlourishFinished();
    /// <summary>
    /// Completion callback for the current buy flourish; ReturnToShop clears it after it fires, so
    /// it runs at most once.
    /// </summary>
    OnFlourishFinished _FlourishFinish;

    public override void Start()
    {
        // Item spawning only runs in the ShareMenuTester scene or when Loader.LoadIfNotLoaded
        // returns true; otherwise even base.Start is skipped.
        if (Application.loadedLevelName == "ShareMenuTester" ||
            Loader.LoadIfNotLoaded())
        {
            base.Start();

            _Helm = SpawnEquippedHelm();

            // LoadAxePrefab must run before SpawnAxe, because the parameterless SpawnAxe
            // instantiates _AxePreFab.
            LoadAxePrefab();
            Axe axe = SpawnAxe();
            _Axe = axe.gameObject;

            // LoadGlove sets the body material before the glove object spawns. Store mode makes a
            // non-default glove's hand material invisible and gives items identity rotations.
            LoadGlove(true, _InvisibleMaterial);
            _Glove = SpawnEquippedGlove(true);

            _Bracelet = SpawnEquippedBracelet(true);

            // Slow platforms also lose the secondary lights.
            if(PlatformInfoManager.Instance.IsPlatformSlow)
            {
                for(int i=0; i < _SecondaryLights.Count; ++i)
                {
                    _SecondaryLights[i].enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds all four slots from persistent data, replacing any preview made by
    /// VisuallyEquipItem.
    /// </summary>
    public void ResetToEquippedItems()
    {
        if(_Helm != null)
        {
            Destroy(_Helm);
        }
        _Helm = SpawnEquippedHelm();

        LoadAxePrefab();
        if (_Axe != null)
        {
            Destroy(_Axe);
        }
        _Axe = SpawnAxe().gameObject;

        if(_Glove != null)
        {
            Destroy(_Glove);
        }

        LoadGlove(true, _InvisibleMaterial);
        _Glove = SpawnEquippedGlove(true);

        if(_Bracelet != null)
        {
            Destroy(_Bracelet);
        }
        _Bracelet = SpawnEquippedBracelet(true);
    }

    /// <summary>
    /// Instantiates _AxePreFab at the hand, parents it, then applies the configured local offset;
    /// the prefab must carry an Axe component.
    /// </summary>
    Axe SpawnAxe()
    {
        GameObject axeInstance = GameObject.Instantiate(_AxePreFab, _AxeHand.position, _AxeHand.rotation) as GameObject;
        Axe axe = axeInstance.GetComponent<Axe>();

        axe.transform.parent = _AxeHand;

        axe.transform.localRotation = _AxeRelativeRotation;
        axe.transform.localPosition = _AxeRelativePosition;

        return axe;
    }

    void OnDestroy()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Previews the given item without reading persistent data; slots other than the four handled
    /// are ignored.
    /// </summary>
    public void VisuallyEquipItem(ItemData inItem)
    {
        switch (inItem.ItemSlotType)
        {
            case ItemSlotType.Bracelet:
                {
                    if (_Bracelet != null)
                    {
                        Destroy(_Bracelet);
                    }
                    _Bracelet = SpawnBracelet(inItem, true);
                }
                break;

            case ItemSlotType.Glove:
                {
                    if (_Glove != null)
                    {
                        Destroy(_Glove);
                    }

                    // LoadGlove reads the equipped glove, not inItem, so the material slot follows
                    // saved equipment while the spawned glove follows the preview.
                    LoadGlove(true, _InvisibleMaterial);                        
                    _Glove = SpawnGlove(inItem, true);
                }
                break;

            case ItemSlotType.Helm:
                {
                    if (_Helm != null)
                    {
                        Destroy(_Helm);
                    }
                    _Helm = SpawnHelm(inItem);
                }
                break;

            case ItemSlotType.Axe:
                {
                    if (_Axe != null)
                    {
                        Destroy(_Axe);
                    }
                    // The base SpawnAxe(ItemData) returns a prefab, so this replaces _AxePreFab,
                    // and the next call instantiates it.
                    _AxePreFab = SpawnAxe(inItem);
                    _Axe = SpawnAxe().gameObject;
                }
                break;
        }
    }

    /// <summary>
    /// Respawns one slot from persistent data after an equip change, using the same
    /// destroy-then-spawn order as VisuallyEquipItem.
    /// </summary>
    public void HandleItemEquipped(ItemData inItem)
    {
        switch(inItem.ItemSlotType)
        {
            case ItemSlotType.Bracelet:
                {
                    if(_Bracelet != null)
                    {
                        Destroy(_Bracelet);
                    }
                    _Bracelet = SpawnEquippedBracelet(true);
                }
                break;

            case ItemSlotType.Glove:
                {
                    if(_Glove != null)
                    {
                        Destroy(_Glove);
                    }
                    
                    LoadGlove(true, _InvisibleMaterial);                        
                    _Glove = SpawnEquippedGlove(true);
                }
                break;

            case ItemSlotType.Helm:
                {
                    if(_Helm != null)
                    {
                        Destroy(_Helm);
                    }
                    _Helm = SpawnEquippedHelm();
                }
                break;

            case ItemSlotType.Axe:
                {
                    if(_Axe != null)
                    {
                        Destroy(_Axe);
                    }
                    LoadAxePrefab();
                    Axe axe = SpawnAxe();
                    _Axe = axe.gameObject;
                }
                break;
        }
    }

    /// <summary>
    /// The effect is parented to the entry's VFXBase at zero local offset with identity world
    /// rotation; entries without a prefab spawn nothing.
    /// </summary>
    void SpawnFlourishVFX(Flourish inFlourish)
    {
        if (inFlourish.VFXPrefab != null)
        {
            _VFX = GameObject.Instantiate(inFlourish.VFXPrefab) as GameObject;
            _VFX.transform.parent = inFlourish.VFXBase;
            _VFX.transform.localPosition = Vector3.zero;
            _VFX.transform.rotation = Quaternion.identity;
        }
    }

    void DestroyFlourishVFX()
    {
        if (_VFX != null)
        {
            Destroy(_VFX);
        }
    }

    /// <summary>
    /// This name-based overload does not update _PreviousShopItemSlotType.
    /// </summary>
    public void PlayBuyFlourish(string inFlourishName, OnFlourishFinished inOnFinished)
    {
        _FlourishFinish = inOnFinished;
        PlayFlourish(inFlourishName);
    }

    public void PlayBuyFlourish(ItemSlotType inItemSlotType, OnFlourishFinished inOnFinished)
    {
        _FlourishFinish = inOnFinished;
        _PreviousShopItemSlotType = inItemSlotType;

        // The slot's enum name is the flourish name; for example, ItemSlotType.Helm plays the
        // entry named Helm.
        PlayFlourish(_PreviousShopItemSlotType.ToString());
    }

    void PlayFlourishImmediately()
    {
        PlayFlourish(_PreviousShopItemSlotType.ToString());
    }

    /// <summary>
    /// Linear search that returns the first entry whose Name matches exactly, or null.
    /// </summary>
    protected Flourish GetFlourish(string inName)
    {
        for (int i = 0, count = _Flourishes.Count; i < count; ++i)
        {
            Flourish flourish = _Flourishes[i];

            if (flourish.Name == inName)
            {
                return flourish;
            }
        }

        return null;
    }

    protected virtual void PlayFlourishAnimation(string inName)
    {

    }

    /// <summary>
    /// Unknown names do nothing: no animation and no reset, so Return and the callback never run.
    /// </summary>
    public void PlayFlourish(string inName)
    {
        Flourish flourish = GetFlourish(inName);
        if (flourish != null)
        {
            // For one skin the Tickle animation is swapped for Laugh, while audio and VFX still
            // come from the Tickle entry.
            if (inName == "Tickle" && PersistentPlayerData.Instance.PlayerSkin == "Maxine")
            {
                PlayFlourishAnimation("Laugh");
            }
            else
            {
                PlayFlourishAnimation(inName);
            }
            
            if (flourish.Audio != null)
            {
                audio.PlayOneShot(flourish.Audio);
            }
            SpawnFlourishVFX(flourish);

            // Subclasses schedule Return from ResetFlourishAnimation, so the total wait is 0.4 s
            // plus their own delay.
            Invoke("ResetFlourishAnimation", 0.4f);
        }

        
    }

    protected virtual void ResetFlourishAnimation()
    {

    }

    /// <summary>
    /// Moves the main camera to the DefaultShop position over 0.5 s, then calls Return once that
    /// time has elapsed.
    /// </summary>
    void ReturnCameraToDefault()
    {
        float transitionTime = 0.5f;

        var transitionManager = Camera.main.GetComponent<CameraTransitionManager>();
        transitionManager.TransitionToPosition("DefaultShop", transitionTime);

        Invoke("Return", transitionTime);
    }

    /// <summary>
    /// On a first purchase the flag is cleared and a popup offers to play, with ConfirmPlay as its
    /// handler; the stored callback is not invoked in this branch.
    /// </summary>
    protected void Return()
    {
		if(IsFirstPurchase)
		{
            IsFirstPurchase = false;

            SharedUI.Instance.ShowNGUIPopupDialog(TutorialTextManager.Instance.GetPopupParams("Nice Bucket"), 
                                                    ConfirmPlay);
             
        }
        else
        {
            // Normal path: remove the effect, fire and clear the callback, then forget the slot.
            DestroyFlourishVFX();
            ReturnToShop();
            _PreviousShopItemSlotType = ItemSlotType.None;
        }
    }

    /// <summary>
    /// With a saga level active this starts SagaLevels[1]; otherwise it logs an analytics event and
    /// starts a regular game.
    /// </summary>
    void ConfirmPlay(int inChoiceIndex, NGUIPopupMenu inPopupDialog)
    {
        if(SagaManager.Instance.CurrentSagaLevel != null)
        {
            SagaManager.Instance.StartSagaLevel(SagaManager.Instance.SagaLevels[1]);
        }
        else
        {
            Analytics.Instance.SendEvent("Activate Tutorial Stage", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "Stage", "Play Again After Getting Bucket");
            StartLevelManager.Instance.StartGameAsync();
        }        
    }

    void ReturnToMainMenu()
    {
        MenuManager.Instance.SetTopMenu("MainMenu", MenuTransitionType.ScrollInFromRight);
    }

    /// <summary>
    /// Invokes the stored callback once, then clears it.
    /// </summary>
    void ReturnToShop()
    {
        if (_FlourishFinish != null)
        {
            _FlourishFinish.Invoke();
            _FlourishFinish = null;
        }
    }
}
