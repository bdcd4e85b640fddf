/*
 * Builds the player's visible equipment from saved data. For each slot, the equipped item's ID is
 * remapped by the active player skin when one is set, and the result names a prefab in a per-slot
 * Resources folder (Helm/, Axe/, Bracelet/, Glove/). That prefab is instantiated and parented to
 * the slot's base transform. Callers such as PlayerMannequin own the returned instances and
 * destroy them before spawning replacements. The axe takes two steps: LoadAxePrefab or SpawnAxe
 * only fetch the prefab, and a subclass instantiates it. LoadGlove edits the body mesh's material
 * instead of spawning an object.
 */
using UnityEngine;

public class PlayerBase : RootMotionListener
{
    /// <summary>
    /// Each base transform here is the parent a spawned item attaches to; spawned items start at
    /// zero local offset under it.
    /// </summary>
    [SerializeField]
    private Transform _HelmBase;
    [SerializeField]
    protected Transform _AxeHand;
    [SerializeField]
    protected Transform _BraceletBase;

    [SerializeField]
    protected Transform _GloveBase;

    /// <summary>
    /// Body mesh; LoadGlove rewrites its material slot 2, and Start may swap its material on slow
    /// platforms.
    /// </summary>
    [SerializeField]
    protected SkinnedMeshRenderer _SkinnedMeshRenderer;

    [SerializeField]
    protected Material _UnlitMaterial;

    [SerializeField]
    protected GameObject _AxePreFab;
    /// <summary>
    /// Axe prefab asset, not a scene instance; it is set by LoadAxePrefab or by a subclass, then
    /// instantiated at _AxeHand.
    /// </summary>
    public GameObject AxePreFab
    {
        get { return _AxePreFab; }
    }

    /// <summary>
    /// Local rotation and position applied to an axe instance after it is parented to _AxeHand.
    /// </summary>
    [SerializeField]
    protected Quaternion _AxeRelativeRotation;

    [SerializeField]
    protected Vector3 _AxeRelativePosition;

    /// <summary>
    /// On slow platforms the renderer's shared material is replaced by the unlit one; overrides
    /// must call base.Start to keep this.
    /// </summary>
    public virtual void Start()
    {
        if(PlatformInfoManager.Instance.IsPlatformSlow)
        {
            _SkinnedMeshRenderer.sharedMaterial = _UnlitMaterial;
        }
    }

	/// <summary>
	/// Spawns the helm currently equipped in persistent data, returning null under the same
	/// conditions as SpawnHelm.
	/// </summary>
	protected GameObject SpawnEquippedHelm()
	{
        ItemData equippedHelmData = PersistentPlayerData.Instance.GetEquippedItem(ItemSlotType.Helm);

        return SpawnHelm(equippedHelmData);
	}

    /// <summary>
    /// Returns a new helm instance under _HelmBase, or null when the data is null, the ID is
    /// DefaultHead, or no prefab exists at Helm/&lt;id&gt;.
    /// </summary>
    protected GameObject SpawnHelm(ItemData inHelmData)
    {
        if(inHelmData != null && inHelmData.IDString != "DefaultHead")
        {
            string idString = inHelmData.IDString;
            // With a skin active the stored ID is swapped for the skin's variant, so the prefab
            // path follows the skin.
            if (!string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
            {
                idString = PlayerSkinManager.Instance.GetItemIDForPlayerSkin(PersistentPlayerData.Instance.PlayerSkin, inHelmData.IDString, ItemSlotType.Helm);
            }

			GameObject helmPrefab = Resources.Load("Helm/" + idString, typeof(GameObject)) as GameObject;
			if(helmPrefab != null)
			{
				GameObject helmInstance = GameObject.Instantiate(helmPrefab) as GameObject;
				helmInstance.transform.parent = _HelmBase;
				helmInstance.transform.localPosition = Vector3.zero;
                helmInstance.transform.localRotation = Quaternion.identity;

                // The skin's per-slot transform overwrites the zero position and identity rotation
                // set above, and also sets scale, which otherwise stays as the prefab's.
                if (!string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
                {
                    LocalTransform playerSkinLocalTransform = PlayerSkinManager.Instance.GetItemTransformForSlot(PersistentPlayerData.Instance.PlayerSkin, ItemSlotType.Helm);

                    helmInstance.transform.localScale = playerSkinLocalTransform.Scale;
                    helmInstance.transform.localRotation = playerSkinLocalTransform.Rotation;
                    helmInstance.transform.localPosition = playerSkinLocalTransform.Position;
                }

				return helmInstance;
			}
        }

        return null;
    }

	protected GameObject SpawnEquippedBracelet(bool inIsForStore)
	{
        ItemData equippedBraceletData = PersistentPlayerData.Instance.GetEquippedItem(ItemSlotType.Bracelet);

        return SpawnBracelet(equippedBraceletData, inIsForStore);
	}

    /// <summary>
    /// Only loads and returns the skin-mapped axe prefab; nothing is instantiated, so the caller
    /// must Instantiate the result. Returns null when the data is null or no prefab exists.
    /// </summary>
    protected GameObject SpawnAxe(ItemData inAxeData)
    {
        if(inAxeData != null)
        {
            string idString = inAxeData.IDString;
            if (!string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
            {
                idString = PlayerSkinManager.Instance.GetItemIDForPlayerSkin(PersistentPlayerData.Instance.PlayerSkin, inAxeData.IDString, ItemSlotType.Axe);
            }

            GameObject axeInstance = Resources.Load("Axe/" + idString, typeof(GameObject)) as GameObject;
            return axeInstance;
        }

        return null;
    }

    /// <summary>
    /// Follows the SpawnHelm pattern with DefaultWrist as the skipped ID; inIsForStore picks
    /// between an identity local rotation and a fixed in-game rotation.
    /// </summary>
    protected GameObject SpawnBracelet(ItemData inBraceletData, bool inIsForStore)
    {
        if(inBraceletData != null && inBraceletData.IDString != "DefaultWrist")
        {
            string idString = inBraceletData.IDString;
            if (!string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
            {
                idString = PlayerSkinManager.Instance.GetItemIDForPlayerSkin(PersistentPlayerData.Instance.PlayerSkin, inBraceletData.IDString, ItemSlotType.Bracelet);
            }

			GameObject braceletPrefab = Resources.Load("Bracelet/" + idString, typeof(GameObject)) as GameObject;
			if(braceletPrefab != null)
			{
				GameObject braceletInstance = GameObject.Instantiate(braceletPrefab) as GameObject;
				braceletInstance.transform.parent = _BraceletBase;
				braceletInstance.transform.localPosition = Vector3.zero;

                if (inIsForStore)
                {
                    braceletInstance.transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
                else
                {
                    braceletInstance.transform.localRotation = Quaternion.Euler(0, 43, 81);
                }


                // Skin overrides are applied last, so with a skin active the store or in-game
                // rotation chosen above has no effect.
                if (!string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
                {
                    LocalTransform playerSkinLocalTransform = PlayerSkinManager.Instance.GetItemTransformForSlot(PersistentPlayerData.Instance.PlayerSkin, ItemSlotType.Bracelet);

                    braceletInstance.transform.localScale = playerSkinLocalTransform.Scale;
                    braceletInstance.transform.localRotation = playerSkinLocalTransform.Rotation;
                    braceletInstance.transform.localPosition = playerSkinLocalTransform.Position;
                }


				return braceletInstance;
			}
        }

        return null;
    }

    protected GameObject SpawnEquippedGlove(bool inIsForStore)
    {
        ItemData equippedGloveData = PersistentPlayerData.Instance.GetEquippedItem(ItemSlotType.Glove);

        return SpawnGlove(equippedGloveData, inIsForStore);
    }

    /// <summary>
    /// Mirrors SpawnBracelet for gloves: DefaultHand is skipped, and the store flag chooses
    /// identity or a fixed rotation before any skin override.
    /// </summary>
    protected GameObject SpawnGlove(ItemData inGloveData, bool inIsForStore)
    {
        if(inGloveData != null && inGloveData.IDString != "DefaultHand")
        {
            string idString = inGloveData.IDString;
            if (!string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
            {
                idString = PlayerSkinManager.Instance.GetItemIDForPlayerSkin(PersistentPlayerData.Instance.PlayerSkin, inGloveData.IDString, ItemSlotType.Glove);
            }

			GameObject glovePrefab = Resources.Load("Glove/" + idString, typeof(GameObject)) as GameObject;
			if(glovePrefab != null)
			{
				GameObject gloveInstance = GameObject.Instantiate(glovePrefab) as GameObject;
				gloveInstance.transform.parent = _GloveBase;
                gloveInstance.transform.localPosition = Vector3.zero;

                // bypass exported pose on ik to rotate in editor
                if (inIsForStore)
                {
                    gloveInstance.transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
                else
                {
                    gloveInstance.transform.localRotation = Quaternion.Euler(3.152245f, 138.1994f, 61.71669f);
                }

                if (!string.IsNullOrEmpty(PersistentPlayerData.Instance.PlayerSkin))
                {
                    LocalTransform playerSkinLocalTransform = PlayerSkinManager.Instance.GetItemTransformForSlot(PersistentPlayerData.Instance.PlayerSkin, ItemSlotType.Glove);

                    gloveInstance.transform.localScale = playerSkinLocalTransform.Scale;
                    gloveInstance.transform.localRotation = playerSkinLocalTransform.Rotation;
                    gloveInstance.transform.localPosition = playerSkinLocalTransform.Position;
                }
				return gloveInstance;
			}
        }

        return null;
    }

    /// <summary>
    /// Fills _AxePreFab from the equipped axe's raw ID. Unlike SpawnAxe, no skin remapping is
    /// applied, and with no axe equipped the previous prefab is kept.
    /// </summary>
    protected void LoadAxePrefab()
    {
        ItemData equippedAxeData = PersistentPlayerData.Instance.GetEquippedItem(ItemSlotType.Axe);

        if (equippedAxeData != null)
        {
            _AxePreFab = Resources.Load("Axe/" + equippedAxeData.IDString, typeof(GameObject)) as GameObject;
        }

    }

    /// <summary>
    /// Changes the glove look on the body mesh itself by replacing material slot 2. A missing
    /// equipped glove, or a mesh with two or fewer materials, leaves it unchanged.
    /// </summary>
    protected void LoadGlove(bool inIsForStore, Material inInvisibleMaterial)
    {
        ItemData equippedGloveData = PersistentPlayerData.Instance.GetEquippedItem(ItemSlotType.Glove);

        if (equippedGloveData != null)
        {
			Material equippedGloveMaterial;
            Material[] materialArray = _SkinnedMeshRenderer.sharedMaterials;
            // Example: with three shared materials index 2 is overwritten; a two-material mesh is
            // skipped.
            if (materialArray.Length > 2)
            {
                // Guarantee we load hands in preview and for store with invisible material
                // All hand meshes are same with material that has an empty texture except default
                // UI meshes don't hide behind the player mesh, it appears in front for some angles so hack this wrong not to show
                if (inIsForStore && equippedGloveData.IDString != "DefaultHand")
                {
                    equippedGloveMaterial = inInvisibleMaterial;
                }
                else
                {                    
			        // Resources.Load returns null if no material exists at Glove/<id>, and that
			        // null is written into the slot.
			        equippedGloveMaterial = Resources.Load("Glove/" + equippedGloveData.IDString, typeof(Material)) as Material;
                }
                
                materialArray[2] = equippedGloveMaterial;
                // sharedMaterials returns a copy of the array, so the edited array must be
                // assigned back for the renderer to use it.
                _SkinnedMeshRenderer.sharedMaterials = materialArray;
            }
        }
    }
}
