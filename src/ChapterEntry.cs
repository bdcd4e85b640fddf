/*
 * Shows one table-of-contents chapter button with a localized name and sprite, stretched across
 * its parent's width. Presses are forwarded to the serialized BookMenu's SelectChapter.
 */
using UnityEngine;

public class ChapterEntry : MonoBehaviour
{
	BookManager.BookChapterData _Chapter;

	[SerializeField]
	UILabel _NameLabel;

	[SerializeField] 
	UISprite _BgRect;

	[SerializeField]
    UISprite _ChapterImage;

	[SerializeField]
	BookMenu _Menu;

	public float Height { get { return _BgRect.height; } }
	
	public void Init(BookManager.BookChapterData inChapter)
	{
		_Chapter = inChapter;
		this._NameLabel.text = LM.Localize(_Chapter.Name + "ChapterName");
        _ChapterImage.spriteName = inChapter.SpriteName;

        Transform parent = transform.parent;
		// Anchor to the transform parent, instead of the manager. 
        UIWidget theBackgroundRect = GetComponent<UIWidget>();
        theBackgroundRect.leftAnchor.target = parent;
        theBackgroundRect.rightAnchor.target = parent;
		// Relative values 0 and 1 with zero offsets pin the left and right edges to the parent's
		// edges.
		theBackgroundRect.leftAnchor.Set(0, 0);
		theBackgroundRect.rightAnchor.Set(1, 0);
		this._BgRect.ResetAnchors(); 
		
		gameObject.SetActive(true);
	}
	
	public void HandlePressed()
	{
		_Menu.SelectChapter(_Chapter);
	}
}
