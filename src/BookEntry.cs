/*
 * Fills one entry row from a BookEntryData: it sets a localized name and description, shows an
 * image or model and a count line when the entry is known, and shows a question mark otherwise.
 * Odd-indexed rows are mirrored by swapping and negating the horizontal anchor offsets of the
 * description, question mark and model. The background is anchored to a caller-supplied target
 * before the row is activated.
 */
using UnityEngine;

public class BookEntry : MonoBehaviour
{
	[SerializeField]
	UILabel _NameLabel;

	[SerializeField]
	UILabel _DescLabel;

	[SerializeField]
	Transform _ModelRoot;

	[SerializeField]
	UIWidget _ModelWidget;

	[SerializeField] 
	UIWidget _QuestionMark;

	[SerializeField]
	UIWidget _ImageOverride;

	[SerializeField]
	UILabel _SlayedLabel;

	[SerializeField] 
	UISprite _BgRect;

	public float Height { get { return _BgRect.height; } }

	public void Init(BookManager.BookEntryData inData, int inIndex, GameObject inAnchorTarget)
	{
		this.name = inData.Key;
		// Area keys are localized as they are, while other chapters append "Name"; for
		// descriptions, areas append "Desc" and others "Description".
		this._NameLabel.text = 
			LM.Localize(inData.Key + ((inData.BookChapter == BookChapter.Areas) ? string.Empty : "Name"));

		if( _DescLabel != null )
		{
			_DescLabel.text = 
				LM.Localize(inData.Key + ((inData.BookChapter == BookChapter.Areas)? "Desc" : "Description"));

            // For entries on the right, mirror the name and description labels and model
			if ( inIndex % 2 == 0 )
			{
				_NameLabel.alignment = NGUIText.Alignment.Left;
			}
			else
			{
				_NameLabel.alignment = NGUIText.Alignment.Right;
				
				int theCorrectedRightValue = _DescLabel.rightAnchor.absolute;
				int theCorrectedLeftValue = _DescLabel.leftAnchor.absolute;
				
				// Mirroring swaps and negates the offsets: left 20 and right 200 become left -200
				// and right -20.
				_DescLabel.leftAnchor.absolute = -theCorrectedRightValue;
				_DescLabel.rightAnchor.absolute = -theCorrectedLeftValue;
				
				UIWidget theQuestionImageWidget = _QuestionMark.GetComponent<UIWidget>();
				theCorrectedRightValue = theQuestionImageWidget.rightAnchor.absolute;
				theCorrectedLeftValue = theQuestionImageWidget.leftAnchor.absolute;
				
				theQuestionImageWidget.leftAnchor.absolute = -theCorrectedRightValue;
				theQuestionImageWidget.rightAnchor.absolute = -theCorrectedLeftValue;

                theCorrectedRightValue = _ModelWidget.rightAnchor.absolute;
                theCorrectedLeftValue = _ModelWidget.leftAnchor.absolute;

                // The model widget is re-based with SetToNearest before the mirrored offsets are
                // applied, and then refreshed with ResetAnchors.
                _ModelWidget.leftAnchor.SetToNearest(-theCorrectedRightValue, -theCorrectedRightValue, -theCorrectedRightValue);
                _ModelWidget.rightAnchor.SetToNearest(-theCorrectedLeftValue, -theCorrectedLeftValue, -theCorrectedLeftValue);

                _ModelWidget.leftAnchor.absolute = -theCorrectedRightValue;
                _ModelWidget.rightAnchor.absolute = -theCorrectedLeftValue;

                _ModelWidget.ResetAnchors();
			}
		}

        // Continue processing entry based on whether it's an Area Map or Monster
		if ( inData.BookChapter == BookChapter.Areas )
		{
			// Areas unlock by player level; the visit count is shown once an area is unlocked, and
			// the required level is shown before that.
			int theTotalEntered = PersistentPlayerData.Instance.EventTileTracker.GetUseCount(inData.Key);
			
			if(PlayerLevelManager.Instance.IsEventUnlockedAtLevel(inData.Key, PersistentPlayerData.Instance.PlayerLevelNum) )
			{
				_QuestionMark.gameObject.SetActive(false);
				SetImage(inData);
				
				_SlayedLabel.text = LM.Localize("#Visits") + " " + theTotalEntered;
			}
			else
			{
				_QuestionMark.gameObject.SetActive(true);
				_SlayedLabel.text = LM.Localize("#LevelNeeded") + " " + PlayerLevelManager.Instance.GetEventUnlockLevel(inData.Key);
			}
		}
		else
		{
			int theTotalSlayed = PersistentPlayerData.Instance.PermaRecord.GetValue((uint)inData.MonsterType);

            // This key always shows its image and never a count, whatever the slain total is.
            if( inData.Key == "IronBlock" )
			{
				SetImage(inData);
				Destroy(_SlayedLabel.gameObject);
			}
            else if (theTotalSlayed > 0 || CheatManager.Instance.ShouldUnlockAllBookEntries)
            {
                SetImage (inData);
                MiniGameType hashType;
                TypeList listType = new TypeList ();
                // The monster type is a hash; unhashing yields its list and a number within it.
                // Misc with number 0 is labelled as a distance, and any other list uses a key made
                // of the list name plus "Slayed".
                int actualNum = TypeHasher.UnHash ((uint)inData.MonsterType, out hashType, out listType);
                string message;

                if (listType == TypeList.Misc && actualNum == 0)
                {
                    message = LM.Localize ("Distance");
                }
                else
                {
                    message = LM.Localize (string.Format ("{0}Slayed", listType));
                }

                _SlayedLabel.text = message + ": " + theTotalSlayed + BookManager.GetSpecialInfo (inData.MonsterType);
            }
			else
			{
				// Unknown monsters show only the question mark.
				_QuestionMark.gameObject.SetActive(true);
				Destroy(_SlayedLabel.gameObject);
			}
		}

		// Need to do this before setting it to active.. otherwise NGUI goes apeshit. 
		this._BgRect.leftAnchor.target = inAnchorTarget.transform;
		this._BgRect.rightAnchor.target = inAnchorTarget.transform;

		// The background spans 5% to 95% of the anchor target's width.
		this._BgRect.leftAnchor.relative = 0.05f;
		this._BgRect.rightAnchor.relative = 0.95f;
		this._BgRect.ResetAnchors(); 

		this.gameObject.SetActive(true);
	}

	private void SetImage(BookManager.BookEntryData inData)
	{
		// An override texture takes precedence over spawning the prefab model.
		if(inData.OverrideTexture == null)
		{
			SpawnPrefab(inData.Prefab);
		}
		else
		{
			SetSprite(inData.OverrideTexture);
		}
	}

    void SetSprite(Texture inTexture)
    {
        NORVEVOCrashlytics.Log ("Setting texture on entry: " + name);
        // Each missing piece is logged and leaves the image unchanged; the texture is assigned
        // only when all pieces are present.
        if (_ImageOverride == null)
        {
            NORVEVOCrashlytics.Log ("_ImageOverride is null");
        }
        else if (_ImageOverride.gameObject == null)
        {
            NORVEVOCrashlytics.Log ("_ImageOverride.gameObject is null");
        }
        else if (inTexture == null)
        {
            NORVEVOCrashlytics.Log ("inTexture is null");
        }
        else
        {
            _ImageOverride.gameObject.SetActive (true);
            _ImageOverride.mainTexture = inTexture;
        }
    }
    
    void SpawnPrefab(GameObject inPrefab)
	{
		GameObject entry = (GameObject)Instantiate(inPrefab, _ModelRoot.position, _ModelRoot.rotation);
		Transform entryTransform = entry.transform;
		entryTransform.transform.parent = this._ModelRoot;
		// Reparenting keeps the world scale, so the prefab's own local scale is reapplied relative
		// to the model root.
		entryTransform.localScale = inPrefab.transform.localScale;

        Destroy (_QuestionMark);
	}
}
