/*
 * Draws one mission row with Unity's immediate-mode GUI: a background, the localized description
 * with a drop shadow, the mission icon, a set of bone icons sized by the mission's value, an
 * optional check mark, frame and highlight, and a skip button. Callers pass either an
 * ActiveMissionData or a Mission to DoGUI with a pixel offset, and the first overload reduces to
 * the second. The description strings are kept in fields and rebuilt by CacheMissionText whenever
 * the mission is null or the mission or its complete flag differs from the last call, so repeated
 * GUI passes reuse the formatted text. GetBonePose places each bone, and DrawBones draws them
 * under a rotated GUI.matrix, after a black shadow pass from DrawBonesShadow.
 */
#define ALLOW_LOGGING

using System;
using UnityEngine;

[Serializable]
public class MissionDisplay
{
    /// <summary>
    /// Together with the next field, records which mission and completion flag the cached
    /// description strings were last built for; DoGUI compares against both.
    /// </summary>
    private Mission _CachedMission;
    private bool _CachedShouldDrawAsComplete;

    [SerializeField] private Texture2D _MissionFrameTexture;
    [SerializeField] private Texture2D _MissionHighlightTexture; // for highlighting new missions 

    /// <summary>
    /// These rects are local to the row; DoGUI shifts each one by its offset through
    /// UIUtils.GetOffsetRect before drawing.
    /// </summary>
    [SerializeField] private Rect _MissionIconRect = new Rect(0, 0, 32, 32);
    [SerializeField] private Rect _MissionFrameRect = new Rect(0, 0, 96, 98);
    [SerializeField] private Rect _MissionHighlightRect = new Rect(0, 0, 96, 98);

    [SerializeField] private Rect _MissionRect;

    [SerializeField] private GUIStyle _MissionStyle;

    [SerializeField] private GUIStyle _MissionBackgroundStyle;
    [SerializeField] private Rect _MissionBackgroundRect = new Rect(0, 0, 100, 100);
    /// <summary>
    /// The formatted description, which may carry color tags; the shadow copy below is the same
    /// text with those tags stripped.
    /// </summary>
    private string _MissionDescription;
    private string _MissionDescriptionShadow;

    [SerializeField] private Texture2D _BoneIcon;
    [SerializeField] private Texture2D _CheckMarkIcon;

    /// <summary>
    /// Each bone is drawn as a square twice this wide, centred on its pose location; the default of
    /// 32 gives 64 by 64.
    /// </summary>
    [SerializeField] private float _BoneHalfSize = 32;
    [SerializeField] private Vector2 _BoneCenter = new Vector2(0, 0);
    [SerializeField] private Vector2 _MissionShadowOffset = new Vector2(2, 2);
    [SerializeField] private Vector2 _BoneShadowOffset = new Vector2(3, 3);
    public float BoneHalfSize
    {
        get { return _BoneHalfSize; }
    }
    public Texture2D BoneIcon
    {
        get { return _BoneIcon; }
    }


    // buttons
    public Action<Mission> OnSkipMission { get; set; }
    [SerializeField] private PrettyButton _SkipButton;


    [SerializeField] private float _VerticalPadding = 5;
    /// <summary>
    /// Rotations in degrees about the screen's Z axis, read by GetBonePose for the one-, two- and
    /// three-bone layouts.
    /// </summary>
    [SerializeField] private float _SingleBoneRotation = -5.0f;
    [SerializeField] private float _DoubleBoneRotation = -20.0f;
    [SerializeField] private float _ThirdBoneRotation = -45.0f;
    /// <summary>
    /// Horizontal shift applied to the first two bones of the three-bone layout, in opposite
    /// directions.
    /// </summary>
    [SerializeField] private float _ThreeBoneOffset = 6.0f;

    public void AdjustForAsian()
    {
        SharedUI.Instance.AdjustGUIStyleForAsianFullSize(_MissionStyle);
        _SkipButton.AdjustForAsian(5f);
    }

    /// <summary>
    /// With the default angles, two bones get -20 and -(-20)+180 = 200 degrees, so the second is a
    /// mirrored copy of the first. With three, bone 0 turns 180 and moves 6 right, bone 1 stays at
    /// 0 and moves 6 left, bone 2 sits at the centre at -45. Any other count leaves every bone at
    /// the centre with rotation 0. outHalfSize is always _BoneHalfSize.
    /// </summary>
    public void GetBonePose(Vector2 inOffset, int inTotalBoneCount, int inBoneIndex, out Vector2 outLocation, out float outRotation, out float outHalfSize)
    {
        outLocation = _BoneCenter + inOffset;
        outHalfSize = _BoneHalfSize;
        outRotation = 0;
        switch (inTotalBoneCount)
        {
            case 1:
                outRotation = _SingleBoneRotation;
                break;
            case 2:
                if (inBoneIndex == 0)
                {
                    outRotation = _DoubleBoneRotation;
                }
                else
                {
                    outRotation = -_DoubleBoneRotation + 180.0f;
                }
                break;
            case 3:
                if (inBoneIndex == 2)
                {
                    outRotation = _ThirdBoneRotation;
                }
                else if (inBoneIndex == 0)
                {
                    outRotation = 180.0f;
                    outLocation += new Vector2(_ThreeBoneOffset, 0);
                }
                else if (inBoneIndex == 1)
                {
                    outRotation = 0;
                    outLocation -= new Vector2(_ThreeBoneOffset, 0);
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Rows stack downward: with a row height of 80 and the default padding of 5, index 2 starts
    /// 170 below index 0.
    /// </summary>
    public float GetVerticalOffsetOfMission(int inMissionIndex)
    {
        return (_MissionRect.height + _VerticalPadding) * inMissionIndex;
    }

    /// <summary>
    /// Passes the objective goals, in ObjectiveList order, as the arguments for the localized
    /// description's format placeholders; a placeholder index beyond the objective count makes
    /// string.Format throw FormatException. Incomplete missions get the tracker's progress text
    /// appended.
    /// </summary>
    private void CacheMissionText(Mission inMission, bool inShouldDrawAsComplete)
    {
        _CachedMission = inMission;
        _CachedShouldDrawAsComplete = inShouldDrawAsComplete;

        if (inMission == null)
        {
            _MissionDescription = LM.Localize("No Mission Available");
        }
        else
        {
            object[] goals = new object[inMission.ObjectiveList.Count];
            for (int objectiveIndex = 0; objectiveIndex < inMission.ObjectiveList.Count; objectiveIndex++)
            {
                goals[objectiveIndex] = inMission.ObjectiveList[objectiveIndex].Goal;
            }
            _MissionDescription = inShouldDrawAsComplete ?
                string.Format(LM.Localize(inMission.Description), goals) :
                string.Format(LM.Localize(inMission.Description), goals) + PersistentPlayerData.Instance.MissionDataTracker.GetMissionProgressAsString(inMission);
        }

        // Stripping the tags lets the shadow copy render in the style's own color instead of the
        // description's markup colors.
        _MissionDescriptionShadow = UIUtils.GetWithoutColorTags(_MissionDescription);
    }
    /// <summary>
    /// A null ActiveMissionData is treated as no mission and not complete.
    /// </summary>
    public void DoGUI(Vector2 inOffset, int inIndex, ActiveMissionData inAMD, int inXPNotToShow, bool inShouldHighlight, Action<Mission> inOnSkipMission)
    {
        bool shouldDrawAsComplete;
        Mission mission;

        if (inAMD != null)
        {
            mission = inAMD.Mission;
            shouldDrawAsComplete = inAMD.IsComplete();
        }
        else
        {
            mission = null;
            shouldDrawAsComplete = false;
        }

        DoGUI(inOffset, inIndex, mission, shouldDrawAsComplete, inXPNotToShow, inShouldHighlight, inOnSkipMission);
    }
    public void DoGUI(Vector2 inOffset, int inIndex, Mission inMission, bool inShouldDrawAsComplete, int inXPNotToShow, bool inShouldHighlight, Action<Mission> inOnSkipMission)
    {
        // With no mission, nothing is drawn up to player level 2; from level 3 the row shows the
        // "No Mission Available" text.
        if (inMission == null && PersistentPlayerData.Instance.PlayerLevelNum <= 2)
        {
            return;
        }

        // A null mission always rebuilds the text, so the no-mission string is re-localized on
        // every call.
        if (inMission != null && _CachedMission == inMission && inShouldDrawAsComplete == _CachedShouldDrawAsComplete)
        {
            // nothing to do!
        }
        else
        {
            CacheMissionText(inMission, inShouldDrawAsComplete);
        }

        // Draw order sets layering: background, text, icon, bone shadow, bones, check mark over
        // the icon, frame, highlight and the skip button last.
        Rect r = UIUtils.GetOffsetRect(_MissionBackgroundRect, inOffset);
        GUI.Label(r, string.Empty, _MissionBackgroundStyle);

        r = UIUtils.GetOffsetRect(_MissionRect, inOffset);
        UIUtils.LabelWithDropShadow(r, _MissionDescription, _MissionDescriptionShadow, _MissionStyle, _MissionShadowOffset);

        Rect iconRect = UIUtils.GetOffsetRect(_MissionIconRect, inOffset);
        if (inMission != null)
        {
            GUI.DrawTexture(iconRect, inMission.Icon, ScaleMode.ScaleToFit);
            // The mission's Value sets the bone count; inXPNotToShow skips that many bones from
            // the start.
            DrawBonesShadow(inOffset, inXPNotToShow, inMission.Value);
            DrawBones(inOffset, inXPNotToShow, inMission.Value);
            if (inShouldDrawAsComplete)
            {
                GUI.DrawTexture(iconRect, _CheckMarkIcon, ScaleMode.ScaleToFit);
            }

            Rect frameRect = UIUtils.GetOffsetRect(_MissionFrameRect, inOffset);
            GUI.DrawTexture(frameRect, _MissionFrameTexture);
        }


        if (inShouldHighlight)
        {
            r = UIUtils.GetOffsetRect(_MissionHighlightRect, inOffset);
            GUI.DrawTexture(r, _MissionHighlightTexture);
        }

        //add skip button
        if (inMission != null &&
            PersistentPlayerData.Instance.TutorialStage >= TutorialStage.FinishedInitialTutorial &&
            inOnSkipMission != null && inShouldDrawAsComplete == false && _SkipButton.DoGUI(inOffset))
        {
            // The && chain evaluates _SkipButton.DoGUI last, so the button is drawn only for a
            // present, incomplete mission after the initial tutorial and with a callback, which
            // receives the mission on a press.
            inOnSkipMission(inMission);
        }
    }
    /// <summary>
    /// Saves GUI.color, tints everything black for an offset copy of the bones, then restores the
    /// color so later draws are not darkened.
    /// </summary>
    public void DrawBonesShadow(Vector2 inOffset, int inXPNotToShow, int inBoneCount)
    {
        Color beginColor = GUI.color;
        GUI.color = Color.black;
        DrawBones(inOffset + _BoneShadowOffset, inXPNotToShow, inBoneCount);
        GUI.color = beginColor;
    }
    /// <summary>
    /// The rect is centred on the origin so each bone's matrix rotates it about its own centre;
    /// with half size 32 it is (-32, -32, 64, 64). With three bones and inXPNotToShow 1, only
    /// indices 1 and 2 are drawn, still in three-bone poses; an inXPNotToShow of at least the count
    /// draws nothing.
    /// </summary>
    public void DrawBones(Vector2 inOffset, int inXPNotToShow, int inBoneCount)
    {
        Rect r = new Rect(
            -_BoneHalfSize,
            -_BoneHalfSize,
            _BoneHalfSize * 2.0f,
            _BoneHalfSize * 2.0f);
        Matrix4x4 beginMatrix = GUI.matrix;
        for (int boneIndex = inXPNotToShow; boneIndex < inBoneCount; boneIndex++)
        {
            Vector2 location;
            float rotation;
            float halfSize;
            GetBonePose(inOffset, inBoneCount, boneIndex, out location, out rotation, out halfSize);

            // Each bone's transform is built from the starting matrix rather than the previous
            // bone's, so rotations do not accumulate; the matrix is restored after the loop.
            GUI.matrix = beginMatrix * Matrix4x4.TRS(location, Quaternion.Euler(0, 0, rotation), Vector3.one);
            GUI.DrawTexture(r, _BoneIcon, ScaleMode.StretchToFill);
        }
        GUI.matrix = beginMatrix;
    }
}
