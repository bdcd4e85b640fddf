using UnityEngine;
using System.Collections.Generic;

// This class handles the layout of a PlayerLevel progress bar, built out
// of individual XP bones.
internal class NGUIPlayerLevelDisplay : MonoBehaviour
{
    [SerializeField]
    private UILabel _LevelLabelAndNumber; // e.g. "LEVEL 4"
    [SerializeField]
    private UILabel _LevelName; // e.g. "Thousand Pointer" surrounded in quotes
    [SerializeField]
    private NGUIPlayerLevelBone _BonePrefab; // The prefab to spawn into the progress bar
    [SerializeField]
    private Transform _BoneRoot; // The root to spawn into the progress bar hierarchy
    [SerializeField]
    private Vector3 _BoneEmbossOffset = new Vector3(2f, -2f, 0f); // The offset to use for a bone who has already been acquired
    [SerializeField]
    private float _BoneHorizontalSeparation = 15f; // Horizontal sep interval between bones

    [SerializeField]
    private TweenScale _LevelUpScaleTween; // Private reference to a TweenScale used to animate LEVEL UP
    [SerializeField]
    private TweenAlpha _LevelUpAlphaTween; // Private reference to a TweenAlpha used to hide the LEVEL UP header
    [SerializeField]
    private TweenScale _NewLevelTweenScale; // Private reference to a TweenScale used to animate NEW LEVEL (is a different color than level up scale tween)
    [SerializeField]
    private TweenScale _NewLevelTweenAlpha; // Private reference to a tween used to animate NEW LEVEL
    [SerializeField]
    private UILabel _NewLevelNameLabel; // The label that contains the name of the new (unlocked) PlayerLevel

    // The bones that are currently in play in this progress bar.
    private List<NGUIPlayerLevelBone> _Bones = new List<NGUIPlayerLevelBone>();

    // Called by Unity when this MonoBehaviour awakens.
    public void Awake()
    {
        // Awake builds the bar right away, so bones and labels exist before Start applies the
        // Asian font scaling and before any caller asks for bone transforms.
        UpdateToCurrentLevel();
    }

    public void Start()
    {
        // Adjust font size by 70% for Asian Languages so that they look a little bit better (because of danger of running off widget)
        if (LocalizationManager.Instance.IsAsian)
        {
            AdjustForAsian();
        }
    }

    // Retrieves a Transform for the bone at inBoneIndex
    public Transform GetBoneTransform(int inBoneIndex)
    {
        // Indices follow spawn order, so 0 is the leftmost bone; an index at or past XPToComplete
        // for the current level throws.
        return _Bones[inBoneIndex].transform;
    }

    // Brightens a bone at inBoneIndex
    public void BrightenBone(int inBoneIndex)
    {
        NGUIPlayerLevelBone bone = _Bones[inBoneIndex];
        bone.IsBright = true;
        // Unlit bones were spawned shifted by _BoneEmbossOffset, so subtracting it brings a bone
        // back to its base slot; calling this twice on one bone moves it past that slot.
        bone.transform.localPosition -= _BoneEmbossOffset;
    }

    // Sets up and executes level up animation.
    public void GrowLevelUp(float inDuration)
    {
        _LevelUpScaleTween.duration = inDuration;
        _LevelUpScaleTween.ResetToBeginning();
        _LevelUpScaleTween.enabled = true;

        _LevelUpAlphaTween.ResetToBeginning();
        // The alpha tween is reset but left off so the LEVEL UP header stays opaque while it
        // grows; ShowNewLevelName turns it on later to fade the header out.
        _LevelUpAlphaTween.enabled = false;
        _LevelUpScaleTween.gameObject.SetActive(true);

    }

    // Sets up and executes new level announcement animation
    public void ShowNewLevelName(float inDuration, string inNewLevelName)
    {
        // Hiding the label, name and bar leaves only the fading LEVEL UP header and the new level
        // name on screen; UpdateToCurrentLevel turns them back on.
        _LevelLabelAndNumber.gameObject.SetActive(false);
        _LevelName.gameObject.SetActive(false);
        _BoneRoot.gameObject.SetActive(false);

        _LevelUpAlphaTween.duration = inDuration;
        _LevelUpAlphaTween.enabled = true;

        _NewLevelNameLabel.text = inNewLevelName;

        _NewLevelTweenAlpha.duration = inDuration;
        _NewLevelTweenAlpha.enabled = true;

        _NewLevelTweenScale.duration = inDuration;
        _NewLevelTweenScale.enabled = true;
        _NewLevelTweenScale.gameObject.SetActive(true);
    }

    // Updates the UI to show values for the player's current level.
    public void UpdateToCurrentLevel()
    {
        // The NGUIPlayerLevelUI might not have an "animatable" start state yet,
        // so go ahead and reset the tweens into their beginning states.
        _LevelUpAlphaTween.ResetToBeginning();
        _LevelUpScaleTween.ResetToBeginning();
        // This hides the LEVEL UP header, which sits on the alpha tween's object; GrowLevelUp
        // shows it again through the scale tween's object.
        _LevelUpAlphaTween.gameObject.SetActive(false);
        _NewLevelTweenAlpha.ResetToBeginning();
        _NewLevelTweenScale.ResetToBeginning();
        _NewLevelNameLabel.gameObject.SetActive(false);

        _LevelLabelAndNumber.gameObject.SetActive(true);
        _LevelName.gameObject.SetActive(true);
        _BoneRoot.gameObject.SetActive(true);

        // PlayerLevelIndex is zero based, so an index of 3 displays as "LEVEL 4" and is also the
        // index into Levels.
        int playerLevelIndex = PersistentPlayerData.Instance.PlayerLevelIndex;

        int playerLevelNumber = playerLevelIndex + 1;
        _LevelLabelAndNumber.text = LM.Localize("Level") + "[FFD43A] " + playerLevelNumber;

        PlayerLevel playerLevel = PlayerLevelManager.Instance.Levels[playerLevelIndex];
        _LevelName.text = GetPlayerLevelName(playerLevel, playerLevelIndex);

        // Old bones are destroyed before new ones are spawned, so calling this again after a level
        // up never stacks two bars.
        KillBoneWidgets();
        SpawnBoneWidgets(playerLevel);
    }

    // Returns a new bone instance, unitialized, to be inserted into the NGUI hierarchy.
    private NGUIPlayerLevelBone SpawnBone()
    {
        GameObject bonePrefabObj = GameObject.Instantiate(_BonePrefab.gameObject) as GameObject;
        return bonePrefabObj.GetComponent<NGUIPlayerLevelBone>();
    }

    // Returns the "localPosition" of the bone at inBoneIndex, when there are inTotalBones slots across.
    // A bone localPosition is given as if the parent is aligned to the EMPTY bone at the far LEFT of the skeleton.
    // For instance--
    // O O O O +
    // - - - - -
    // _ _ _ _ _
    private Vector3 GetBoneLocalPos(int inBoneIndex, int inTotalBoneCount)
    {
        // Every fifth bone (index 4, 9, 14...) moves left by 2.5 separations, and the bar is
        // centred by subtracting half the total count. With 10 bones at 15 units, index 0 sits at
        // -75, index 3 at -30 and index 4 at -52.5.
        bool isBoneLastOfFive = ((inBoneIndex + 1) % 5 == 0); // +1 so that the first bone won't be "last of five" when index is 0
        return new Vector3(_BoneHorizontalSeparation * (inBoneIndex - (isBoneLastOfFive ? 2.5f : 0f) - 0.5f * inTotalBoneCount), 0f, 0f);
    }

    // Spawns NGUIPlayerLevelBone widgets based on the inPlayerLevel provided.
    private void SpawnBoneWidgets(PlayerLevel inPlayerLevel)
    {
        // Grab the XPToComplete for the current player level
        int inTotalBoneCount = inPlayerLevel.XPToComplete;
        // XPThisLevel sets how many bones from the left start lit; zero lights none and any value
        // at or above the total lights all.
        int currentXPCount = PersistentPlayerData.Instance.XPThisLevel;

        for (int i = 0; i < inTotalBoneCount; i++)
        {
            NGUIPlayerLevelBone spawnedBone = SpawnBone();

            // Parent the Transform
            spawnedBone.transform.parent = _BoneRoot;
            // Reparenting can change the inherited scale, so the scale is reset to one so each
            // bone shows at prefab size under _BoneRoot.
            spawnedBone.transform.localScale = Vector3.one;

            // Determine brightness
            bool isBright = currentXPCount > i;

            // Determine star
            bool isBoneLastOfFive = ((i + 1) % 5 == 0); // +1 so that the first bone won't be "last of five" when index is 0

            // Set bone status--
            // First, check to see whether this bone should be brightened (filled in with color/looks "active")
            spawnedBone.SetStatus(isBright, isBoneLastOfFive);

            // Next, set the localPosition for this bone
            Vector3 boneLocalPosition = GetBoneLocalPos(i, inTotalBoneCount);

            // Unlit bones sit at the emboss offset; BrightenBone undoes the shift when the bone
            // lights up.
            if (!isBright)
            {
                boneLocalPosition += _BoneEmbossOffset;
            }

            spawnedBone.transform.localPosition = boneLocalPosition;

            // Add it to the list for maintentance
            _Bones.Add(spawnedBone);
        }
    }

    // Destroys all of the spawned bone widgets that are currently displayed.
    private void KillBoneWidgets()
    {
        for (int i = 0, j = _Bones.Count; i < j; i++)
        {
            Destroy(_Bones[i].gameObject);
        }
        _Bones.Clear();
    }

    // Returns a player level name for the given PlayerLevel information.
    // There are custom names for players that have reached the end of the available levels.
    private string GetPlayerLevelName(PlayerLevel inPlayerLevel, int inPlayerLevelIndex)
    {
        // Player level 5+
        if (inPlayerLevelIndex > 3)
        {
            // Get current mission data
            ActiveMissionData[] activeMissionData = PersistentPlayerData.Instance.MissionDataTracker.ActiveMissionData;
            // From the fifth level on (index 4 or higher), the level name appears only while at
            // least one active mission slot is non-null; otherwise "COMING SOON" is shown.
            for (int i = 0; i < activeMissionData.Length; i ++)
            {
                if (activeMissionData[i] != null)
                {
                    return "[FFD43A]\"" + LM.Localize(inPlayerLevel.Name) + "\"";
                }
            }

            // IF there is no new mission available
            return LM.Localize("COMING SOON");
        }

        return "[FFD43A]\"" + LM.Localize(inPlayerLevel.Name) + "\"";
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(_LevelLabelAndNumber, 0.7f);

        SharedUI.Instance.AdjustUILabelForAsian(_LevelName, 0.7f);

        SharedUI.Instance.AdjustUILabelForAsian(_NewLevelNameLabel, 0.7f);
    }
}
