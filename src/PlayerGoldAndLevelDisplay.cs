/*
 * Draws, with immediate-mode GUI, a currency icon, the player's balance in that currency and a
 * "Yer Level" label. All of them are placed by rects shifted by one shared offset. DoGUI must be
 * called during an OnGUI pass, and the level strings are rebuilt only when the level index
 * changes.
 */
using UnityEngine;

[System.Serializable]
public class PlayerGoldAndLevelDisplay {
	
	[SerializeField]
	private GUIStyle _GoldCountStyle;
	
    [SerializeField]
	private Rect _GoldCountRect = new Rect(20f, 20f, 200f, 200f);
	[SerializeField]
	private Vector2 _GoldCountShadowOffset = new Vector2(2f,2f);
	
	[SerializeField]
	private Texture2D _CoinBagTexture;
	[SerializeField]
	private Texture2D _HardCurrencyTexture;
	
	[SerializeField]
	private Rect _CoinBagRect = new Rect(20f, 20f, 200f, 200f);
	
	[SerializeField]
	private GUIStyle _YerLevelStyle;

	[SerializeField]
	private Rect _YerLevelRect = new Rect(20f, 20f, 200f, 200f);
	[SerializeField]
	private Vector2 _YerLevelShadowOffset = new Vector2(2f,2f);
	
	private int _CachedPlayerLevelIndex;
	
	private string _LevelText;
	private string _LevelTextShadow;
	
	
	public void AdjustForAsian() {
		SharedUI.Instance.AdjustGUIStyleForAsian(_YerLevelStyle);
		SharedUI.Instance.AdjustGUIStyleForAsian(_GoldCountStyle);
	}
	
	private void CacheText() {
		_CachedPlayerLevelIndex = PersistentPlayerData.Instance.PlayerLevelIndex;
		string yerLevelStr = LM.Localize("Yer Level");
		// The shown level is the index plus one, e.g. index 0 shows 1. The colored text and its
		// shadow differ only by the color tags.
		_LevelText = "<color=#ffc92cff>" + yerLevelStr + ":</color> " + (PersistentPlayerData.Instance.PlayerLevelIndex + 1);
		_LevelTextShadow = yerLevelStr + ": " + (PersistentPlayerData.Instance.PlayerLevelIndex + 1);
	}
	
	public void DoGUI(Vector2 inOffset, CurrencyType inCurrencyType) {
		
		// Null text means nothing has been cached yet, so the first call always builds it.
		if (_LevelText == null || PersistentPlayerData.Instance.PlayerLevelIndex != _CachedPlayerLevelIndex) {
			CacheText();
		}

		// Currency types other than Hard and Gold draw no icon, but their balance is still shown.
		switch(inCurrencyType) {
		case CurrencyType.Hard:
			GUI.DrawTexture(UIUtils.GetOffsetRect(_CoinBagRect, inOffset), _HardCurrencyTexture);
			break;
		case CurrencyType.Gold:
			GUI.DrawTexture(UIUtils.GetOffsetRect(_CoinBagRect, inOffset), _CoinBagTexture);
			break;
		}

		// "n0" gives whole numbers with group separators, e.g. 12345 shows as 12,345 in English
		// cultures.
		UIUtils.LabelWithDropShadow(UIUtils.GetOffsetRect(_GoldCountRect, inOffset), PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(inCurrencyType).ToString("n0"), _GoldCountStyle, _GoldCountShadowOffset);
		UIUtils.LabelWithDropShadow(UIUtils.GetOffsetRect(_YerLevelRect, inOffset), _LevelText, _LevelTextShadow, _YerLevelStyle, _YerLevelShadowOffset);
	}
}
