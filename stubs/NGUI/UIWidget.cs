// Stand-in for NGUI (the menu toolkit): the widgets UIWidget, UISprite, UITexture and UILabel, which keep their state and draw nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; MarkAsChanged(); }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; MarkAsChanged(); }
	}

	/// <summary>Width in pixels, at least 2.</summary>
	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(2, value); MarkAsChanged(); }
	}

	/// <summary>Height in pixels, at least 2.</summary>
	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(2, value); MarkAsChanged(); }
	}

	/// <summary>Drawing order within the panel: higher is drawn on top.</summary>
	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; MarkAsChanged(); }
	}

	public virtual Texture mainTexture { get; set; }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>Marks the widget (and with includeChildren, the widgets under it) for a new layout.</summary>
	public void Invalidate(bool includeChildren)
	{
		MarkAsChanged();
		if (!includeChildren) return;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) w.MarkAsChanged();
	}

	/// <summary>Tells the panel above that its geometry changed.</summary>
	protected void MarkAsChanged()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel != null) panel.Refresh();
	}

	internal override Vector2 size { get { return new Vector2(mWidth, mHeight); } }

	protected virtual void Start() { OnAnchor(); }

	/// <summary>
	/// Places the sides from the anchors that have targets (in the parent's space, the widget centred on its
	/// transform); a side without a target keeps the width or height.
	/// </summary>
	protected override void OnAnchor()
	{
		Transform parent = transform.parent;
		Vector3 pos = transform.localPosition;
		float? l = SidePosition(leftAnchor, parent, true), r = SidePosition(rightAnchor, parent, true);
		float? b = SidePosition(bottomAnchor, parent, false), t = SidePosition(topAnchor, parent, false);
		if (l == null && r == null && b == null && t == null) return;

		float left = l ?? (r.HasValue ? r.Value - mWidth : pos.x - mWidth * 0.5f);
		float right = r ?? left + mWidth;
		float bottom = b ?? (t.HasValue ? t.Value - mHeight : pos.y - mHeight * 0.5f);
		float top = t ?? bottom + mHeight;
		transform.localPosition = new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, pos.z);
		SetDimensions(Mathf.RoundToInt(right - left), Mathf.RoundToInt(top - bottom));
	}
}

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	/// <summary>How much of a filled sprite shows, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; MarkAsChanged(); }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; MarkAsChanged(); }
	}

	/// <summary>Takes the size the sprite has in its atlas, when the atlas knows it.</summary>
	public void MakePixelPerfect()
	{
		UISpriteData data = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (data != null) SetDimensions(data.width, data.height);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>The part of the texture shown, in texture coordinates (0..1).</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; MarkAsChanged(); }
	}
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] int mSpacingY;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; MarkAsChanged(); }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; MarkAsChanged(); }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; MarkAsChanged(); }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; MarkAsChanged(); }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; MarkAsChanged(); }
	}

	/// <summary>Extra pixels between lines.</summary>
	public int spacingY
	{
		get { return mSpacingY; }
		set { mSpacingY = value; MarkAsChanged(); }
	}

	/// <summary>
	/// An estimate of the printed text's size: glyphs half the font size wide, lines wrapped at word breaks
	/// to the label's width (unless it resizes freely).
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			float glyph = mFontSize * 0.5f;
			int maxChars = mOverflow == Overflow.ResizeFreely ? int.MaxValue : Mathf.Max(1, (int)(mWidth / glyph));
			int lines = 0, longest = 0;
			foreach (string paragraph in mText.Split('\n'))
			{
				int line = 0;
				foreach (string word in paragraph.Split(' '))
				{
					int wanted = line == 0 ? word.Length : line + 1 + word.Length;
					if (wanted <= maxChars || line == 0) { line = Mathf.Min(wanted, maxChars); continue; }
					lines++;
					longest = Mathf.Max(longest, line);
					line = Mathf.Min(word.Length, maxChars);
				}
				lines++;
				longest = Mathf.Max(longest, line);
			}
			return new Vector2(longest * glyph, lines * mFontSize + (lines - 1) * mSpacingY);
		}
	}
}
