/*
 * Renders a single item prefab into a RenderTexture with its own camera and light. Both are
 * restricted to one layer, and the item, its children and the glow objects are moved onto that
 * layer. SetLayer should run before spawning, because spawned items take whatever layer was last
 * set (layer 0 until then). SpawnObject and SetItem keep at most one live item under _ItemBase and
 * destroy the previous one when it is replaced or when this component is destroyed. The texture is
 * created lazily, and once it exists its size can no longer change.
 */
using UnityEngine;

public class OffscreenItemRendering : MonoBehaviour {
	[SerializeField]
	private Transform _ItemBase;
	private GameObject _Item;
	
	[SerializeField]
	private Material _BlackMaterial;
	
	[SerializeField]
	private Light _Light;
	[SerializeField]
	private Camera _Camera;
	
	private int _Layer;
	
	[SerializeField]
	private GameObject _ItemGlowStandard;
	[SerializeField]
	private GameObject _ItemGlowNew;
	
	[SerializeField]
	private int _TextureWidth = 512;
	public int TextureWidth {
		get {
			return _TextureWidth;
		}
		set {
			// Once the texture exists, this setter ignores new values, because the texture has
			// already been allocated at the old size.
			if (RenderTexture == null) {
				_TextureWidth = value;
			}
		}
	}
	[SerializeField]
	private int _TextureHeight = 512;
	public int TextureHeight {
		get {
			return _TextureHeight;
		}
		set {
			if (RenderTexture == null) {
				_TextureHeight = value;
			}
		}
	}
	
	public RenderTexture RenderTexture { get; private set; }
	
	public void SetLayer(string inLayerName) {
		
		_Layer = LayerMask.NameToLayer(inLayerName);
		
		// A bit mask with only this layer's bit set, e.g. layer 8 gives 256, so the camera and
		// light ignore every other layer.
		_Camera.cullingMask = (1 << _Layer);
		_Light.cullingMask = (1 << _Layer);
		
		UpdateChildrenLayer(gameObject);
	}
	
	private void UpdateChildrenLayer(GameObject inObject) {
		Transform[] children = inObject.GetComponentsInChildren<Transform>();
		
		foreach (Transform t in children) {
			t.gameObject.layer = _Layer;
		}
	}
	
	public enum GlowType {
		None,
		Standard,
		New
	}
	
	public void SetItemGlowType(GlowType inGlowType) {
		switch(inGlowType) {
		case GlowType.None:
			_ItemGlowNew.SetActive(false);
			_ItemGlowStandard.SetActive(false);
			break;
		case GlowType.Standard:
			_ItemGlowNew.SetActive(false);
			_ItemGlowStandard.SetActive(true);
			// The glow is re-layered when activated so the layer-limited camera can see it.
			UpdateChildrenLayer(_ItemGlowStandard);
			break;
		case GlowType.New:
			_ItemGlowNew.SetActive(true);
			_ItemGlowStandard.SetActive(false);
			UpdateChildrenLayer(_ItemGlowNew);
			break;
		}
	}
	
	public GameObject SpawnItemAppropriatley(GameObject inPrefab) {
		
		GameObject item = null;
		
		item = (GameObject)Instantiate(inPrefab);
		item.layer = _Layer;
		UpdateChildrenLayer(item);
		
		return item;
	}
	
	public void DestroyItemAppropriatley(GameObject inItem) {
		Destroy(inItem);
	}
	
	public GameObject SpawnObject(GameObject inPrefab) {
		
		CreateRenderTextureIfNecessary();
		
		// Only one item exists at a time, so the previous one is destroyed before the new one is
		// spawned.
		if (_Item != null) {
			DestroyItemAppropriatley(_Item);
			_Item = null;
		}
				
		_Item = SpawnItemAppropriatley(inPrefab);
			
		_Item.transform.parent = _ItemBase;
		_Item.transform.localPosition = Vector3.zero;		
		
		_Item.transform.localRotation = Quaternion.identity;
		
		return _Item;
	}
	
	public void SetItem(ItemData inItem, bool inIsLocked) {
		// The prefab is looked up in Resources as "<slot type>/<ID string>".
		string unlockablePath = inItem.ItemSlotType.ToString() + "/" + inItem.IDString;
		
		GameObject prefab = Resources.Load(unlockablePath, typeof(GameObject)) as GameObject;

		if (prefab != null) {
			SpawnObject(prefab);
		}
		
		// If loading failed, this still repositions any item left over from an earlier call.
		if (_Item != null) {
			
			_Item.transform.localPosition = inItem.UnlockDisplayPosition;
			
			_Item.transform.localRotation = Quaternion.Euler(inItem.UnlockDisplayRotation);
			
			if (inItem.DisplayScale != Vector3.zero) {
				_Item.transform.localScale = inItem.UnlockDisplayScale;
			}
			
			// Locked items appear as a black silhouette, and only the root object's renderer gets
			// the black material.
			if (_Item.renderer != null && inIsLocked) {
				_Item.renderer.sharedMaterial = _BlackMaterial;	
			}
		}
	}
	
	public void CreateRenderTextureIfNecessary() {
		
		if (RenderTexture == null) {
			// Uses a 16-bit depth buffer at the configured size, which is 512x512 unless it was
			// changed beforehand.
			RenderTexture = new RenderTexture(_TextureWidth, _TextureHeight, 16);
			
		}
	}
	
	private void Start() {
		
		CreateRenderTextureIfNecessary();
		
		_Camera.targetTexture = RenderTexture;
		// The aspect is forced to square regardless of the texture size.
		_Camera.aspect = 1;
		_Camera.enabled = true;
	}
	
	private void Update() {
	}
	
	private void OnDestroy() {
		if (_Item != null) {
			DestroyItemAppropriatley(_Item);
		}
	}
}
