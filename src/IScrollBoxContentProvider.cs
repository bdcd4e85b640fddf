/*
 * Supplies a scroll box with its item count, per-item and total heights, drawing, click handling
 * and visibility.
 */
using UnityEngine;

public interface IScrollBoxContentProvider
{
	int GetItemCount();
	float GetItemHeight(int inItemIndex);
	float GetHeightOfAllItems();
	void DrawBackground();
	void DrawElement(float inVerticalOffset, int inItemIndex);
	void HandleClickOnItem(int inItemIndex);
	
	bool IsItemVisible(int inItemIndex);
}
