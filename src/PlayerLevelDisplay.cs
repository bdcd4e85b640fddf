/*
 * Draws a level panel with immediate-mode GUI: a vellum background, the level number and name, and
 * a row of bone icons. There is one bone per XP point the level needs, bright for points earned
 * and dimmed for the rest. GetBonePose lays out the row, and DoGUI draws each bone through a
 * rotated GUI matrix. Setting ShouldHideInfo leaves only the background.
 */
using UnityEngine;

[System.Serializable]
public class PlayerLevelDisplay {
	[SerializeField]
	private GUIStyle _LevelTitleLeftStyle;
	[SerializeField]
	private GUIStyle _LevelTitleRightStyle;
	
	[SerializeField]
	private Texture2D _BoneIcon;
	
    [SerializeField]
	private Rect _BackgroundRect = new Rect(0f, 0f, 32f, 32f);
	[SerializeField]
	private Rect _LevelTitleRect = new Rect(0f, 0f, 32f, 32f);
	[SerializeField]
	private Vector2 _LevelTitleShadowOffset = new Vector2(2f, 2f);
	
	[SerializeField]
	private Rect _LevelProgressionRect = new Rect(0f, 0f, 32f, 32f);
	[SerializeField]
	private Vector2 _BoneShadowOffset = new Vector2(3f, 3f);
	[SerializeField]
	private Vector2 _BoneEmbossOffset = new Vector2(-2f, -2f);
	[SerializeField]
	private float _HalfBoneSize = 20f;

	[SerializeField]
	private float _TiltedBoneRotation = 80f;
	
	[SerializeField]
	private float _TiltedBoneScaleMultiplier = 1.2f;
	
	[SerializeField]
	private float _BoneSeparatorMultiplier = 0.4f;
	
	[SerializeField]
	private Color _DimBoneColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	
	public bool ShouldHideInfo { get; set; }
	
	public PlayerLevelDisplay() {
		ShouldHideInfo = false;
	}
	
	public void AdjustForAsian() {
		SharedUI.Instance.AdjustGUIStyleForAsianFullSize(_LevelTitleLeftStyle);
		SharedUI.Instance.AdjustGUIStyleForAsianFullSize(_LevelTitleRightStyle);
	}
	
	public void GetBonePose(Vector2 inOffset, int inBoneIndex, int inBoneCount, out Vector2 outBoneCenter, out float outBoneRotation, out float outHalfSize) {
		
		// The row width assumes each bone takes one step of half size times separator, e.g. 20 *
		// 0.4 = 8. Ten bones then span 80, and the row is centred inside the progression rect.
		float boneCountTotalSize = inBoneCount * _HalfBoneSize * _BoneSeparatorMultiplier;
		
		Vector2 p = new Vector2(_BackgroundRect.x + _LevelProgressionRect.x + (_LevelProgressionRect.width - boneCountTotalSize) / 2 + inOffset.x, _LevelProgressionRect.y + _BackgroundRect.y + inOffset.y);
		
		outBoneCenter.y = p.y + _HalfBoneSize;
		
		// Every fifth bone (indices 4, 9, ...) is tilted, enlarged and pulled back 2.5 steps,
		// which centres it over the four bones before it. For example, index 4 sits at 1.5 steps,
		// the mean position of indices 0 to 3.
		if ((inBoneIndex + 1) % 5 == 0) {
			outBoneRotation = _TiltedBoneRotation;
			outBoneCenter.x = p.x + (inBoneIndex - 2.5f) * _HalfBoneSize * _BoneSeparatorMultiplier;
			outHalfSize = _HalfBoneSize * _TiltedBoneScaleMultiplier;
		}
		else {
			outBoneRotation = 0;
			outBoneCenter.x = p.x + (inBoneIndex) * _HalfBoneSize * _BoneSeparatorMultiplier;
			outHalfSize = _HalfBoneSize;
		}
	}
	
	public void DoGUI(Vector2 inOffset) {
		Rect bkgRect = UIUtils.GetOffsetRect(_BackgroundRect, inOffset);

		SharedUI.Instance.DrawVellum(bkgRect);
		
		if (ShouldHideInfo) {
			return;
		}
		
		Vector2 c = new Vector2(bkgRect.x, bkgRect.y);
		
		int levelIndex = PersistentPlayerData.Instance.PlayerLevelIndex;
		PlayerLevel l = PlayerLevelManager.Instance.Levels[levelIndex];
		string levelT = l.Name;

		// An empty mission array, or one holding only null slots, replaces the level name with the
		// coming-soon text.
		bool allMissionsEmpty = true;
		ActiveMissionData[] missionData = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData;
		for(int i = 0; i < missionData.Length; i++) {
			if (missionData[i] != null) {
				allMissionsEmpty = false;
				break;
			}
		}
		
		if (allMissionsEmpty) {
			levelT = LM.Localize("COMING SOON");
		}
		
		int xpThisLevel = PersistentPlayerData.Instance.XPThisLevel;
		int xpToComplete = l.XPToComplete;
		
		Rect titleRect = UIUtils.GetOffsetRect(_LevelTitleRect, c);

		string msgColored = "<color=white>" + LM.Localize("Level") + ":</color> <color=#ffd43aff>{0}</color>";
		string msg = LM.Localize("Level") + ": {0}";
		
		string msgLevelColored = string.Format(msgColored, levelIndex + 1);
		string msgLevel = string.Format(msg, levelIndex + 1);
		
		// Both labels share titleRect, so only their two styles decide how each is placed within
		// it.
		UIUtils.LabelWithDropShadow(titleRect, msgLevelColored, msgLevel, _LevelTitleLeftStyle, _LevelTitleShadowOffset);
		
		UIUtils.LabelWithDropShadow(titleRect, string.Format ("\"{0}\"", LM.Localize(levelT)), _LevelTitleRightStyle, _LevelTitleShadowOffset);
		
		// GUI.matrix and GUI.color are global, so the original matrix is saved here and both are
		// restored after the loop.
		Matrix4x4 matrix = GUI.matrix;
		
        for (int i = 0; i < xpToComplete; i++) {
			Vector2 boneCenter;
			float boneRotation;
			float boneHalfSize;
			
			GetBonePose(inOffset, i, xpToComplete, out boneCenter, out boneRotation, out boneHalfSize);
			
			// The rect is centred on the origin, so the TRS below rotates each bone about its own
			// centre.
			Rect boneRect = new Rect(-boneHalfSize, -boneHalfSize, boneHalfSize * 2, boneHalfSize * 2);
			GUI.matrix = matrix * Matrix4x4.TRS(boneCenter, Quaternion.Euler(0, 0, boneRotation), Vector3.one);
			
			// Earned bones are those below xpThisLevel; for example, 3 of 10 XP lights bones 0 to
			// 2 and dims bones 3 to 9.
			if (i >= xpThisLevel) {
				GUI.color = _DimBoneColor;

				// The dim bone is offset by the negated emboss offset, and the emboss offset is
				// passed as its shadow offset.
				Rect currentBoneRect = UIUtils.GetOffsetRect(boneRect, -_BoneEmbossOffset);
				UIUtils.DrawTextureWithDropShadow(currentBoneRect, _BoneIcon, _BoneEmbossOffset);
			}
			else {
				GUI.color = Color.white;
				UIUtils.DrawTextureWithDropShadow(boneRect, _BoneIcon, _BoneShadowOffset);
			}
		}
		
		// Restores the saved matrix so any GUI drawn after this panel is not rotated or translated
		// by the last bone.
		GUI.matrix = matrix;
		GUI.color = Color.white;
	}
}
