/*
 * Renders a single reward tile: a 3D reward model on a turntable, plus either an amount label or
 * an event texture, under a lock overlay. Each Init overload sets up one kind of reward. Items and
 * events start locked; currency starts unlocked. BreakLock later clears the lock, turns on the
 * glow if that kind asked for it, and plays the break effect and sound. ShowTextInfo sends the
 * stored title and description to the mission update menu.
 */
using UnityEngine;

internal class NGUIUnlockGridItem : MonoBehaviour
{
	[SerializeField]
	private Transform _TurnTable;
	[SerializeField]
	private UILabel _AmountLabel;
	[SerializeField]
	private UISprite _UnlockSprite;
	[SerializeField]
	private UISprite _Background;
	[SerializeField]
	private GameObject _Glow;
	[SerializeField]
	private UITexture _EventTexture;
	[SerializeField]
	private GameObject _LockBreakEffect;
	[SerializeField]
	private Material _LockBreakMaterial;
	[SerializeField]
	private Material _GemChardMaterial;
	[SerializeField]
	private AudioClip _LockBreakClip;

	[SerializeField]
	private Vector3 _CurrencyScaler = new Vector3(100.0f, 100.0f, 100.0f);

	/// <summary>
	/// While this stays empty, ShowTextInfo does nothing.
	/// </summary>
	string _Description = string.Empty;
	string _Title = string.Empty;
	/// <summary>
	/// This is read only by BreakLock; event tiles set it false, so they never glow.
	/// </summary>
	bool _ShouldGlow = false;
	NGUIMissionUpdateMenu _MissionUpdateMenu;

	public void Init(ItemData inItemData, NGUIMissionUpdateMenu inMissionUpdateMenu)
	{
		SetLockState(true);
		_ShouldGlow = true;

		// The model is loaded from Resources at "<slot type>/<ID>". If that asset is absent, the
		// tile shows no model but still gets its title and description.
		string itemDir = inItemData.ItemSlotType.ToString();
		string itemPath = itemDir + "/" + inItemData.IDString;
		GameObject reward = Resources.Load<GameObject>(itemPath);
		if (reward != null)
		{
			Vector3 scale = inItemData.UnlockDisplayScale;
			// A zero scale in the item data is treated as unset and falls back to unit scale.
			if (scale == Vector3.zero)
			{
				scale = Vector3.one;
			}
			Vector3 offset = inItemData.UnlockDisplayPosition;
			SpawnRewardObject(reward, offset, inItemData.UnlockDisplayRotation, scale);
		}
		_Title = LM.Localize(inItemData.Name);
		_Description = LM.Localize(inItemData.Description);

		_MissionUpdateMenu = inMissionUpdateMenu;
		_AmountLabel.gameObject.SetActive(false);
		_EventTexture.gameObject.SetActive(false);
	}

	public void Init(ProceduralEventData inProceduralEvent, NGUIMissionUpdateMenu inMissionUpdateMenu)
	{
		_AmountLabel.gameObject.SetActive(false);
		SetLockState(true);
		_ShouldGlow = false;
		_EventTexture.gameObject.SetActive(true);
		// With a null event the texture is left unset, and title and description keep their prior
		// values.
		if (inProceduralEvent != null)
		{
			_EventTexture.mainTexture = inProceduralEvent.Texture;
			if (!string.IsNullOrEmpty(inProceduralEvent.Name))
			{
				_Title = LM.Localize(inProceduralEvent.Name);
				// The description key is the event name with "Desc" appended.
				_Description = LM.Localize(inProceduralEvent.Name + "Desc");
			}
		}
		_MissionUpdateMenu = inMissionUpdateMenu;
	}

	public void Init(CurrencyType inType, int inAmount, NGUIMissionUpdateMenu inMissionUpdateMenu)
	{
		CurrencyInfo currencyInfo = CurrencyPrefabMap.Instance.GetCurrencyInfo(inType);
		// The offset and scale are multiplied component by component by _CurrencyScaler; for
		// example, a display scale of (1,1,1) with the default scaler becomes (100,100,100).
		// Rotation is always zero.
		SpawnRewardObject(
			currencyInfo.InGamePickup,
			Vector3.Scale(currencyInfo.DisplayOffset, _CurrencyScaler),
			Vector3.zero,
			Vector3.Scale(currencyInfo.DisplayScale, _CurrencyScaler));
		_AmountLabel.text = inAmount.ToString("N0");
		SetLockState(false);
		_ShouldGlow = true;
		_AmountLabel.gameObject.SetActive(true);
		_EventTexture.gameObject.SetActive(false);
		_Title = LM.Localize(currencyInfo.Name);
		// The localized description acts as a format string, with the amount as argument {0}.
		_Description = string.Format(LM.Localize(currencyInfo.Description), inAmount);
		_MissionUpdateMenu = inMissionUpdateMenu;
	}

	public void BreakLock()
	{
		_UnlockSprite.gameObject.SetActive(false);
		IsLocked = false;
		// A higher render queue draws later, so the lock-break material draws after the gem shard
		// material.
		_GemChardMaterial.renderQueue = 3100;
		_LockBreakMaterial.renderQueue = 3101;
		_Glow.SetActive(_ShouldGlow);
		_LockBreakEffect.gameObject.SetActive(true);
		UIAudioManager.Instance.PlayUIAudio(_LockBreakClip);
	}

	private void SetLockState(bool inIsLocked)
	{
		_UnlockSprite.gameObject.SetActive(inIsLocked);
		IsLocked = inIsLocked;
		// The break effect and glow are also switched off, so a fresh tile shows neither until
		// BreakLock.
		_LockBreakEffect.SetActive(false);
		_Glow.SetActive(false);
	}

	void SpawnRewardObject(GameObject inPrefab, Vector3 inOffset, Vector3 inEulerRot, Vector3 inScale)
	{
		GameObject obj = (GameObject)GameObject.Instantiate(inPrefab);
		Utils.RemoveParticles(obj);
		obj.transform.parent = _TurnTable;
		obj.transform.localScale = inScale;
		obj.transform.localPosition = inOffset;
		obj.transform.localEulerAngles = inEulerRot;
		// Moved to the NGUI layer so the model renders with the UI rather than the game world.
		NGUITools.SetLayer(obj, LayerMask.NameToLayer("NGUI"));
	}

	public Vector3 Dimensions
	{
		get
		{
			return new Vector3(_Background.width, _Background.height, 0.0f);
		}
		set
		{
			// The turntable is scaled by the ratio of the new height to the current one, for
			// example 100 to 150 gives ×1.5. This must happen before the background height is
			// overwritten.
			float scaleAdjust = value.y / _Background.height;
			_TurnTable.localScale = _TurnTable.localScale * scaleAdjust;

			_Background.width = (int)value.x;
			_Background.height = (int)value.y;
			BoxCollider box = collider as BoxCollider;
			if (box != null)
			{
				// Only a BoxCollider is resized to cover the tile; other collider types are left
				// as they are.
				box.size = value;
			}
		}
	}

	public void ShowTextInfo()
	{
		if (!string.IsNullOrEmpty(_Description) && _MissionUpdateMenu != null)
		{
			_MissionUpdateMenu.SetDescription(_Title, _Description);
		}
	}
	
	public bool IsLocked
	{
		get; private set;
	}
}
