/*
 * Supplies IMGUI leaderboard rows to a scroll box. The item count comes from the assigned
 * Leaderboard, or is 0 when none is set. Every row has the fixed _EntryRect height. DrawElement
 * draws rank and name, then the formatted score, into the same rect shifted down by the caller's
 * offset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LeaderboardScrollBoxContentProvider : BaseScrollBoxContentProvider
{
    [SerializeField] GUIStyle _RankAliasStyle;
    [SerializeField] GUIStyle _ScoreStyle;

    [SerializeField] Rect _EntryRect = new Rect( 0, 0, 400, 100 );
    [SerializeField] Vector2 _EmbossOffset = new Vector2( -1, -1 );

    public Leaderboard Leaderboard
	{
		get;
		set;
	}

	float _TotalHeight;
	
	public override int GetItemCount()
	{
		return Leaderboard != null ? Leaderboard.Entries.Count : 0;
	}

	public override float GetItemHeight( int inItemIndex )
	{
		return _EntryRect.height;
	}

	public override float GetHeightOfAllItems()
	{
		// Recomputed on each call; 12 entries at height 100 give 1200.
		_TotalHeight = 0;
		for( int i=0, count = GetItemCount(); i<count; ++i )
		{
			_TotalHeight += GetItemHeight( i );
		}
		return _TotalHeight;
	}

	/// <summary>
	/// Clicks on rows are ignored.
	/// </summary>
	public override void HandleClickOnItem( int inItemIndex )
	{

	}

	public override void DrawElement( float inVerticalOffset, int inItemIndex )
	{
		// Requires Leaderboard to be set and the index to be within Entries.
		LeaderboardEntry entry = Leaderboard.Entries[inItemIndex];
		Rect rect = _EntryRect;
        rect.y += inVerticalOffset;

        UIUtils.LabelWithDropShadow( rect, string.Format("{0}.  {1}",entry.Rank, entry.Name), _RankAliasStyle, _EmbossOffset );
        UIUtils.LabelWithDropShadow( rect, entry.FormattedScore, _ScoreStyle, _EmbossOffset );
	}
}
