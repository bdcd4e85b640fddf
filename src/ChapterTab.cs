/*
 * Lays out one chapter tab as an equal horizontal slice of an anchor target and scales its
 * collider to match. Presses are forwarded to BookMenu.SelectChapter, and BookMenu calls
 * SetBrightened or SetDarkened to mark the selected tab.
 */
using UnityEngine;

public class ChapterTab : MonoBehaviour
{
    BookManager.BookChapterData _Chapter;

    [SerializeField]
    UISprite _BgRect;

    [SerializeField]
    UISprite _ChapterImage;

    [SerializeField]
    BookMenu _Menu;

    [SerializeField]
    float _BottomAnchorValue = -0.40f;
    [SerializeField]
    float _TopAnchorValue = 0.2f;

    public float Width { get { return _BgRect.width; } }
    
    public void Init(BookManager.BookChapterData inChapter, int index, int amntOfTabs, GameObject inAnchorTarget)
    {
        _Chapter = inChapter;
        _ChapterImage.spriteName = inChapter.SpriteName;

        // Anchor to the target, instead of the manager. 
        _BgRect.topAnchor.target = inAnchorTarget.transform;
        _BgRect.bottomAnchor.target = inAnchorTarget.transform;
        _BgRect.leftAnchor.target = inAnchorTarget.transform;
        _BgRect.rightAnchor.target = inAnchorTarget.transform;

        _BgRect.topAnchor.relative = _TopAnchorValue;
        _BgRect.bottomAnchor.relative = _BottomAnchorValue;
        // A 0.005 margin on each side separates the tabs: with four tabs, index 1 spans 0.255 to
        // 0.495.
        _BgRect.leftAnchor.relative = (index * 1f) / (float)amntOfTabs + 0.005f;
        _BgRect.rightAnchor.relative = ((index + 1) * 1f) / (float)amntOfTabs - 0.005f;

        _BgRect.ResetAnchors();

        var col = _BgRect.GetComponent<BoxCollider>();
        var sizeAdj = (1f / amntOfTabs) + 0.005f;
        // The collider width is scaled by one tab's share plus the margin, times the screen aspect
        // ratio; with four tabs the share is 0.255.
        col.size = new Vector3(col.size.x * sizeAdj * Screen.width / Screen.height, col.size.y);

        // The table of contents tab starts highlighted, matching the contents list that BookMenu
        // shows at start.
        if (Chapter == BookChapter.TableOfContents)
        {
            SetBrightened();
        }
        else
        {
            SetDarkened();
        }

        gameObject.SetActive(true);
    }

    public void HandlePressed()
    {
        _Menu.SelectChapter(_Chapter);
    }

    public void SetDarkened()
    {
        _BgRect.color = new Color(1f, 1f, 1f, 1f);
    }
    
    public void SetBrightened()
    {
        _BgRect.color = new Color(1f, 1f, 1f, 0.5f);
    }

    public BookChapter Chapter
    {
        get { return _Chapter.Chapter; }
    }
}
