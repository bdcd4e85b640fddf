// Stand-in for NGUI (the menu toolkit): UIPanel, UIRoot, UIAtlas and UISpriteData.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds the widgets under it; tells listeners after a frame in which its geometry changed.</summary>
public class UIPanel : UIRect
{
	public delegate void OnGeometryUpdated();

	/// <summary>Called at the end of a frame in which the panel was enabled or refreshed or a widget under it changed.</summary>
	public OnGeometryUpdated onGeometryUpdated;

	[SerializeField] float mAlpha = 1f;
	/// <summary>Size of the clipped area; zero when the panel is not clipped and covers the screen.</summary>
	[SerializeField] Vector2 mClipSize;
	bool mRebuild = true;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); mRebuild = true; }
	}

	public float height { get { return size.y; } }

	internal override Vector2 size
	{
		get
		{
			if (mClipSize.x > 0f && mClipSize.y > 0f) return mClipSize;
			UIRoot r = root;
			float h = r != null ? r.activeHeight : Screen.height;
			return new Vector2(Screen.height > 0 ? h * Screen.width / Screen.height : h, h);
		}
	}

	/// <summary>Rebuilds the geometry at the end of this frame.</summary>
	public void Refresh() { mRebuild = true; }

	protected void OnEnable() { mRebuild = true; }

	protected void LateUpdate()
	{
		if (!mRebuild) return;
		mRebuild = false;
		if (onGeometryUpdated != null) onGeometryUpdated();
	}
}

/// <summary>The top of a menu hierarchy; fixes the height of the screen in menu pixels.</summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>0: one menu pixel per screen pixel.</summary>
	[SerializeField] int manualHeight;

	public int activeHeight { get { return manualHeight > 0 ? manualHeight : Screen.height; } }
}

/// <summary>A texture holding many sprites, each a named rectangle of it.</summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] Texture mTexture;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public Texture texture { get { return mTexture; } }

	/// <summary>The named sprite, or null.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sprite in mSprites)
		{
			if (sprite != null && sprite.name == name) return sprite;
		}
		return null;
	}
}

/// <summary>Where a sprite lies in its atlas, in pixels (y counted from the top).</summary>
[Serializable]
public class UISpriteData
{
	public string name;
	public int x;
	public int y;
	public int width;
	public int height;
}
