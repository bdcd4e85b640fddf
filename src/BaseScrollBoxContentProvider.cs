/*
 * Abstract base for scroll-box content. Subclasses supply the item count, per-item and total
 * heights, drawing and click handling. Background drawing does nothing and every item counts as
 * visible unless overridden.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class BaseScrollBoxContentProvider : IScrollBoxContentProvider
{
    public Action OnExitItemSelectScrollBox;

    [SerializeField]
    public Vector2 InternalPadding = new Vector2(2f, 0f);

    public abstract int GetItemCount();

    public abstract float GetItemHeight(int inItemIndex);

    public abstract float GetHeightOfAllItems();

    public abstract void DrawElement(float inVerticalOffset, int inItemIndex);

    public abstract void HandleClickOnItem(int inItemIndex);

    public virtual void DrawBackground()
    {
    }

    public virtual bool IsItemVisible(int inItemIndex)
    {
        return true;
    }
}
