/*
 * Fills a scrolling grid with one row per leaderboard entry and scrolls so the local player's row
 * is in view. Start rebuilds the board, records the player's rank, then puts off row creation
 * until the end of the frame. Each repopulation destroys old rows, spawns new ones, notes the
 * player's index and runs several layout passes before scrolling. Signing in to Facebook reloads
 * scores and repopulates through the same path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUILeaderboard : MonoBehaviour
{
	Leaderboard _Leaderboard;
	//Initialized through Editor
	[SerializeField] LeaderboardElement _FriendSelectorElementPrefab;
	[SerializeField] UIGrid _Grid;
	[SerializeField] UIPanel _Panel;
	[SerializeField] UIScrollView _ScrollView;
	[SerializeField] UISprite _InBoxFrameSprite;

	//State
	List<LeaderboardElement> _LeaderboardElements = new List<LeaderboardElement>();

	//Options
	[SerializeField] int _LeaderboardElementSizeDifference = 24;

	void Start()
	{
		RaldaZoManager.Instance.OnLoginChanged += OnFacebookLoginChanged;

		// The board is built here first, so the player's rank can be recorded.
		RefreshLeaderboard();
		if ( _Leaderboard != null )
		{
			int thePlayerRank = PlatformServices.Instance.LeaderboardManager.GetPlayerRankOnLeaderboard( _Leaderboard );
			// -1 means no rank is available, so nothing is recorded.
			if ( thePlayerRank != -1 )
			{
				PersistentPlayerData.Instance.RecordNewRankOnLeaderboard( thePlayerRank );
			}
		}

		StartCoroutine( WaitToPopulateElements() );
	}

	void RefreshLeaderboard()
	{
		Leaderboard theLeaderboard = PlatformServices.Instance.LeaderboardManager.RebuildLeaderboard( MaxAxeGame.ScoreLeaderboardName );

		// A null result leaves the previously stored board in place.
		if ( theLeaderboard != null )
		{
			//Temp hack to make sure that local player is on leaderboard at least once before we check rankings...since it can take some time to get results in.
			PlatformServices.Instance.LeaderboardManager.ForceUpdatePlayerOnLeaderboard( PersistentPlayerData.Instance.HighScore, theLeaderboard );
			
			_Leaderboard = theLeaderboard;
		}
	}

	IEnumerator WaitToPopulateElements()
	{
		yield return new WaitForEndOfFrame();
		RepopulateFriendElements();
	}

	IEnumerator RepositionGridAndScrollView( int inNumEntriesPlayerIsDown )
	{
		// The loop runs three times, with the counter at 2, 1 and 0. Each pass waits for end of
		// frame, resizes rows, repositions the grid and resets the scroll view, then yields
		// another frame, so layout settles before the final scroll.
		int extraFrameCount = 2;
		while ( extraFrameCount >= 0 )
		{
			extraFrameCount--;
			yield return new WaitForEndOfFrame();
			RepositionAndResizeElements();
			_Grid.Reposition();
			_ScrollView.ResetPosition();
			yield return null;
		}
		MoveScrollViewToPlayer( inNumEntriesPlayerIsDown );
	}

	void MoveScrollViewToPlayer( int inNumEntriesPlayerIsDown )
	{
		if ( _Leaderboard == null )
		{
			return;
		}

		// Aims to leave about three rows above the player: with 50-unit cells and the player at
		// index 10 the move is 350, and indices below 3 clamp to 0. If the move passes the content
		// height (one row more than the entry count, minus the panel height), the view is dragged
		// to the bottom instead.
		float theMoveAmount = _Grid.cellHeight * ( inNumEntriesPlayerIsDown - 3 );
		if ( theMoveAmount < 0 )
		{
			theMoveAmount = 0;
		}
		
		//If movement amount is greater than the size of the panel after removing ourselves, then bottom out
		if ( theMoveAmount > _Grid.cellHeight * ( _Leaderboard.Entries.Count + 1 ) - _ScrollView.GetComponent<UIPanel>().height )
		{
			_ScrollView.SetDragAmount( 1, 1, false );
		}
		else
		{
			_ScrollView.MoveRelative( new Vector3( 1, theMoveAmount ) );
		}
	}
	
	void OnDestroy()
	{
		RaldaZoManager.Instance.OnLoginChanged -= OnFacebookLoginChanged;
	}

	void RepositionAndResizeElements()
	{
		_Panel.onGeometryUpdated -= RepositionAndResizeElements;
		// Only children that are FriendSelectorElement are resized here.
		foreach ( FriendSelectorElement theElement in _Grid.transform.GetComponentsInChildren<FriendSelectorElement>() )
		{
			theElement.SetWidth( _InBoxFrameSprite.width - _LeaderboardElementSizeDifference );
		}
	}

	void HandleFacebookScoresLoaded()
	{
		RepopulateFriendElements();
	}

	void RepopulateFriendElements()
	{
		RefreshLeaderboard();
		
		foreach ( LeaderboardElement theElement in _LeaderboardElements )
		{
			Destroy( theElement.gameObject );
		}
		_LeaderboardElements.Clear();
		
		// Stays 0 if the local player is not found, so the view then scrolls to the top.
		int thePlayerIndex = 0;

		if ( _Leaderboard != null )
		{
			for ( int i = 0; i < _Leaderboard.Entries.Count; i++ )
			{
				LeaderboardEntry theEntry = _Leaderboard.Entries[i];
				
				if ( PlatformServices.Instance.LeaderboardManager.IsLocalPlayerId( theEntry.ID ) )
				{
					// If the local ID appears more than once, the last index wins.
					thePlayerIndex = i;
				}
				
				SpawnElementForFriend( theEntry );
			}
		}

		StartCoroutine( RepositionGridAndScrollView( thePlayerIndex ) );
	}

	void SpawnElementForFriend( LeaderboardEntry inEntry )
	{
		LeaderboardElement theNewElement = Instantiate( _FriendSelectorElementPrefab ) as LeaderboardElement;
		theNewElement.Init( inEntry, _ScrollView.gameObject );
		PositionElement( theNewElement );
	}

	void PositionElement( LeaderboardElement inElement )
	{
		inElement.transform.parent = _Grid.transform;
		inElement.transform.localScale = Vector3.one;
		inElement.SetWidth( _InBoxFrameSprite.width - _LeaderboardElementSizeDifference );
		_LeaderboardElements.Add( inElement );
	}

	void OnFacebookLoginChanged()
	{
		if ( RaldaZoManager.Instance.IsSignedIn )
		{
			RaldaZoManager.Instance.LoadScores( HandleFacebookScoresLoaded );
		}
	}
}
