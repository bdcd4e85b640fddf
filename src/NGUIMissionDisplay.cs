/*
 * Shows one mission as a row with a localized description, the goal values and progress, an icon,
 * zero to three bone sprites for the mission value, a check mark when done, and a skip button. The
 * Mission overload of Init builds the text and passes it to the string overload, which sets the
 * skippable flag that SetSkipVisible later reads. OpenSkipDialog creates a skip popup and hands it
 * HandleSkipClosed, which redraws the row as complete when the skip succeeds. Init always hides
 * the skip button, so callers must call SetSkipVisible(true) afterwards to show it.
 */
using UnityEngine;

public class NGUIMissionDisplay : MonoBehaviour
{
	[SerializeField] private UILabel _DescriptionLabel;
	[SerializeField] private UITexture _Texture;
	[SerializeField] private UISprite[] _BoneSprites;
	[SerializeField] private UISprite _CheckSprite;
	[SerializeField] private GameObject _SkipButton;
	[SerializeField] private BoxCollider _SkipCollider;
	[SerializeField] private float _SingleBoneRotation = -5;
	[SerializeField] private float _DoubleBoneRotation = -20;
	[SerializeField] private float _ThirdBoneRotation = -45;
	[SerializeField] private float _ThreeBoneOffset = 6;
	[SerializeField] private NGUIMissionSkipPopup _SkipPopupPrefab;

	/// <summary>
	/// Every instance shares this array, and each Init writes only the first ObjectiveList.Count
	/// slots, so the later slots keep values from earlier missions.
	/// </summary>
	public static object[] _GoalArray = new object[10];

	private bool _IsSkippable;
	private Mission _Mission;

	private void Awake()
	{
		if (LocalizationManager.Instance.IsAsian)
			AdjustForAsian();
	}

	/// <summary>
	/// Sets only the label text and leaves the texture, bones, check mark and skip state as they
	/// were.
	/// </summary>
	public void PrecacheText(string inText)
	{
		_DescriptionLabel.text = inText;
	}

	public CharacterInfo[] GetFontCharacterInfo()
	{
		return _DescriptionLabel.trueTypeFont.characterInfo;
	}

	public void Init(string inDescription, Texture inTexture, int inBoneCount, bool inIsChecked)
	{
		// Only an unchecked mission can be skipped, and an empty description turns skipping off as
		// well.
		_IsSkippable = !inIsChecked;

		if (string.IsNullOrEmpty(inDescription))
		{
			inDescription = LM.Localize("No Mission Available");
			_IsSkippable = false;
		}

		_Texture.mainTexture = inTexture;
		_DescriptionLabel.text = inDescription;

		SetupBones(inBoneCount);

		_CheckSprite.gameObject.SetActive(inIsChecked);

		SetSkipVisible(false);
	}

	public void SetSkipVisible(bool inVisible)
	{
		// A request to show the button is ignored unless the row is skippable, and the null checks
		// let a prefab leave out the button or the collider.
		bool isVisible = _IsSkippable && inVisible;

		if (_SkipButton != null)
			_SkipButton.SetActive(isVisible);

		if (_SkipCollider != null)
			_SkipCollider.enabled = isVisible;
	}

	public void Init(Mission inMission, bool inIsComplete)
	{
		_Mission = inMission;
		
		if (inMission != null)
		{
			for (int i = 0; i < inMission.ObjectiveList.Count; i++)
			{
				_GoalArray[i] = inMission.ObjectiveList[i].Goal;
			}


			// The placeholders {0} to {9} in the localized description read from _GoalArray, so
			// goals 5 and 3 fill {0}=5 and {1}=3.
			string description = string.Format(LM.Localize(inMission.Description), _GoalArray);



			if (!inIsComplete)
				description +=  "[2AAEEB]" + PersistentPlayerData.Instance.MissionDataTracker.GetMissionProgressAsString(inMission);

			// The mission Value becomes the bone count, and the complete flag also sets the check
			// mark.
			Init(description, inMission.Icon, inMission.Value, inIsComplete);
		}
		else
			Init(null, null, 0, false);
	}

	/// <summary>
	/// Unlike SetSkipVisible, this uses the button and collider without null checks, so both must
	/// be assigned.
	/// </summary>
	public void SetCompleted()
	{
		_CheckSprite.gameObject.SetActive(true);
		_SkipButton.SetActive(false);
		_SkipCollider.enabled = false;
	}

	/// <summary>
	/// Counts outside 0 to 3 match no case and leave the sprites unchanged, and at least three
	/// sprites must be assigned.
	/// </summary>
	public void SetupBones(int inBoneCount)
	{
		switch (inBoneCount)
		{
			case 0:
			{
				_BoneSprites[0].gameObject.SetActive(false);
				_BoneSprites[1].gameObject.SetActive(false);
				_BoneSprites[2].gameObject.SetActive(false);

				break;
			}
			case 1:
			{
				_BoneSprites[0].transform.localEulerAngles = new Vector3(0, 0, _SingleBoneRotation);
				_BoneSprites[0].gameObject.SetActive(true);
				_BoneSprites[1].gameObject.SetActive(false);
				_BoneSprites[2].gameObject.SetActive(false);

				break;
			}
			case 2:
			{
				_BoneSprites[0].transform.localEulerAngles = new Vector3(0, 0, _DoubleBoneRotation);
				// The second bone mirrors the first, so the default of -20 gives -20 and 200
				// degrees.
				_BoneSprites[1].transform.localEulerAngles = new Vector3(0, 0, -_DoubleBoneRotation + 180);
				_BoneSprites[0].gameObject.SetActive(true);
				_BoneSprites[1].gameObject.SetActive(true);
				_BoneSprites[2].gameObject.SetActive(false);

				break;
			}
			case 3:
			{
				// The positions set here are not reset by cases 1 and 2, so they stay until this
				// case runs again.
				_BoneSprites[2].transform.localEulerAngles = new Vector3(0, 0, _ThirdBoneRotation);
				_BoneSprites[1].transform.localEulerAngles = new Vector3(0, 0, 180);
				_BoneSprites[1].transform.localPosition = new Vector3(_ThreeBoneOffset, 0, 0);
				_BoneSprites[0].transform.localEulerAngles = new Vector3(0, 0, 0);
				_BoneSprites[0].transform.localPosition = -new Vector3(_ThreeBoneOffset, 0, 0);
				_BoneSprites[0].gameObject.SetActive(true);
				_BoneSprites[1].gameObject.SetActive(true);
				_BoneSprites[2].gameObject.SetActive(true);

				break;
			}
		}
	}

	public Transform GetBoneTransform(int inBoneIndex)
	{
		return _BoneSprites[inBoneIndex].transform;
	}

	public void HideBone(int inBoneIndex)
	{
		_BoneSprites[inBoneIndex].gameObject.SetActive(false);
	}

	private void AdjustForAsian()
	{
		SharedUI.Instance.AdjustUILabelForAsian(_DescriptionLabel, 0.7f);
	}

	public void OpenSkipDialog()
	{
		NGUIMissionSkipPopup popup = Instantiate(_SkipPopupPrefab) as NGUIMissionSkipPopup;
		// The popup goes under the row's grandparent with its local position and scale reset.
		popup.gameObject.transform.parent = transform.parent.parent;
		popup.gameObject.transform.localPosition = Vector3.zero;
		popup.gameObject.transform.localScale = Vector3.one;

		popup.Init(_Mission, HandleSkipClosed);
	}

	/// <summary>
	/// Only a successful skip redraws the row, which then drops the progress text, shows the check
	/// mark and turns skipping off.
	/// </summary>
	protected void HandleSkipClosed(bool inWasSkipped)
	{
		if (inWasSkipped)
		{
			Init(_Mission, true);
		}
	}
}
