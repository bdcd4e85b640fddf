/*
 * Builds the free-rewards menu. On start it fetches the items of the free-stuff slot, keeps only
 * those whose special requirement is currently open to the player, and creates one row per kept
 * item under a table, each given a handler chosen by that requirement. The handlers run sign-in,
 * like, follow and video-ad flows; the grant path hands the item over and rebuilds every row so
 * the allowed set is re-checked. Currency labels follow the player bank's change event and video
 * results arrive through the ads service's completion event; both are subscribed in Start and
 * released in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIFreeStuff : BaseMenu
{
	//Initialized through Editor
	[SerializeField] GameObject _FreeStuffItemPrefab;
	[SerializeField] UITable _Table;
	[SerializeField] UIWidget _RightAnchorWidget;
	[SerializeField] UIWidget _LeftAnchorWidget;
	[SerializeField] UILabel _BlingoniteLabel;
	[SerializeField] UILabel _GoldLabel;
	[SerializeField] UILabel _RezLabel;

	//Init values
	List<ItemData>     _Items = new List<ItemData>();
	/// <summary>
	/// Rows currently on screen; DestroyFreeStuffItems empties it and CreateFreeStuffItems refills
	/// it, so it only holds rows from the latest build.
	/// </summary>
	private List<FreeStuffItem> _FreeStuffItems = new List<FreeStuffItem>();

	/// <summary>
	/// Null whenever no blocker is up, which lets HideClickBlocker be called more than once without
	/// effect.
	/// </summary>
	ClickBlocker _ClickBlocker;

	[SerializeField] Transform _ClickBlockerRoot;
	
	// Use this for initialization
	void Start () 
	{
		// The full slot list is kept and filtered on every build, so a rebuild can drop or add
		// rows without refetching.
		_Items = ItemManager.Instance.GetItemsForSlot(ItemSlotType.FreeStuff);
		
		CreateFreeStuffItems();

		SharedUI.Instance.EnsureLoaded();

		// Set once here because the event subscribed below only fires on later changes.
		UpdateCurrencyDisplay();
		PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += UpdateCurrencyDisplay;

		// OnDestroy removes this handler and the currency handler, so the shared singletons keep
		// no reference to a destroyed menu; the two sides must stay paired.
		PlatformServices.Instance.Ads.OnVideoWatchComplete += HandleVideoWatchComplete;
		PlatformServices.Instance.Ads.ShowBannerAd(BannerLocation.Bottom);
	}
	
	void OnDestroy()
	{
		PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= UpdateCurrencyDisplay;
		
		PlatformServices.Instance.Ads.OnVideoWatchComplete -= HandleVideoWatchComplete;
		PlatformServices.Instance.Ads.HideAllBannerAds();
	}
	
	/// <summary>
	/// Decides whether a row is shown. The Facebook like steps form a chain: the NorsaNoFacebook
	/// like needs the Facebook like reward, and the RaldaZo like needs the NorsaNoFacebook reward;
	/// each step hides once its own reward is held, and all of these need Facebook support in the
	/// config. For example, a player holding only the like reward sees the NorsaNoFacebook row but
	/// not the RaldaZo row. Items with any other requirement always show.
	/// </summary>
	bool IsFreeItemAllowed( ItemData inItem )
	{
		switch ( inItem.SpecialRequirement )
		{
			case SpecialRequirement.SignInFacebook:
			return !PersistentPlayerData.Instance.HasRewardForSigningInFacebook && VersionInfo.Instance.Config.DoesSupportFacebook;
			case SpecialRequirement.LikeOnFacebook:
			return !PersistentPlayerData.Instance.HasRewardForLikingOnFacebook && VersionInfo.Instance.Config.DoesSupportFacebook; 
			case SpecialRequirement.LikeNorsaNoFacebook:
			return PersistentPlayerData.Instance.HasRewardForLikingOnFacebook && !PersistentPlayerData.Instance.HasRewardForLikeNorsaNoFacebook && VersionInfo.Instance.Config.DoesSupportFacebook;
			case SpecialRequirement.LikeRaldaZo:
			return PersistentPlayerData.Instance.HasRewardForLikeNorsaNoFacebook && !PersistentPlayerData.Instance.HasRewardForLikeRaldaZo && VersionInfo.Instance.Config.DoesSupportFacebook;
			case SpecialRequirement.FollowOnTwitter:
			// Opens after either the sign-in or the RaldaZo reward; unlike the Facebook steps, no
			// config support check is made here.
			return (PersistentPlayerData.Instance.HasRewardForSigningInFacebook || PersistentPlayerData.Instance.HasRewardForLikeRaldaZo) && !PersistentPlayerData.Instance.HasRewardForFollowOnTwitter;
			case SpecialRequirement.VideoAd:
			return PlatformServices.Instance.Ads.IsVideoAdAllowed;
		}
		return true;
	}
	
	void CreateFreeStuffItems()
	{
		for ( int i = 0; i < _Items.Count; i++ )
		{
			ItemData theData = _Items[i];
			
			if ( IsFreeItemAllowed( theData ) )
			{
				GameObject theGameObject = Instantiate( _FreeStuffItemPrefab ) as GameObject;
				// Setting the parent keeps world scale, so local scale is reset to one to match
				// the table's space; the table only lays out children it holds when Reposition
				// runs.
				theGameObject.transform.parent = _Table.transform;
				theGameObject.transform.localScale = Vector3.one;
				// Activated explicitly so the copy shows even if the prefab asset is stored
				// inactive.
				theGameObject.SetActive( true );
				theGameObject.name = "Free Stuff Item " + theData.Name;
				
				FreeStuffItem theElement = theGameObject.GetComponent<FreeStuffItem>();
				
				//Get callback for special type
				System.Action<ItemData> theCallback = null;
				// Requirements not listed here leave the callback null, and Init receives it as
				// is.
				switch ( theData.SpecialRequirement )
				{
					case SpecialRequirement.VideoAd:
					theCallback = DoVideoAd;
					break;
					case SpecialRequirement.SignInFacebook:
					theCallback = DoSignInFacebook;
					break;
					case SpecialRequirement.LikeOnFacebook:
					theCallback = DoLikeOnFacebook;
					break;
					case SpecialRequirement.LikeNorsaNoFacebook:
					theCallback = DoLikeNorsaNoFacebook;
					break;
					case SpecialRequirement.LikeRaldaZo:
					theCallback = DoLikeRaldaZo;
					break;
					case SpecialRequirement.FollowOnTwitter:
					theCallback = DoFollowOnTwitter;
					break;
				}
				
				theElement.Init( theData, _LeftAnchorWidget.transform, _RightAnchorWidget.transform, theCallback );
				
				_FreeStuffItems.Add( theElement );
			}
		}
		
		// One layout pass after all rows are added; with no allowed items the table just ends up
		// empty.
		_Table.Reposition();
	}

	void DestroyFreeStuffItems()
	{
		foreach ( FreeStuffItem theItem in _FreeStuffItems )
		{
			// Unity's overloaded comparison reports destroyed objects as null, so rows already
			// destroyed elsewhere are skipped.
			if ( theItem != null )
			{
				// Destroy only takes effect at frame end, so the row is detached first; otherwise
				// the Reposition below would still lay out the dying rows.
				theItem.transform.parent = null;
				{
					Destroy( theItem.gameObject );
				}
			}
		}
		
		_FreeStuffItems.Clear();
		
		_Table.Reposition ();
	}

	/// <summary>
	/// Hard currency goes to the Blingonite label. The "N0" format adds group separators and drops
	/// decimals, e.g. 12345 shows as 12,345 in an English culture.
	/// </summary>
	void UpdateCurrencyDisplay()
	{
		_GoldLabel.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue( CurrencyType.Gold ).ToString( "N0" );
		_BlingoniteLabel.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue( CurrencyType.Hard ).ToString( "N0" );
		_RezLabel.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue( CurrencyType.Rez ).ToString( "N0" );
	}

	/// <summary>
	/// A full rebuild rather than removing one row: IsFreeItemAllowed runs again, so claiming one
	/// chain step can hide that row and reveal the next, e.g. after the like reward the
	/// NorsaNoFacebook row appears.
	/// </summary>
	public void UpdateAfterFreeStuffing()
	{
		DestroyFreeStuffItems();
		CreateFreeStuffItems();
	}
	
	void SpawnClickBlocker( ClickBlocker.Reason inReason )
	{
		_ClickBlocker = SharedUI.Instance.ShowClickBlocker( _ClickBlockerRoot, inReason );
	}
	
	void HideClickBlocker()
	{
		// Unity's bool conversion on the component also treats a destroyed blocker as false.
		if ( _ClickBlocker )
		{
			_ClickBlocker.Hide ( );
			_ClickBlocker = null;
		}
	}
	
	void DoClose()
	{
		MenuManager.Instance.PopMenu( MenuTransitionType.ScrollOffToRight, true );
	}
	
	/// <summary>
	/// When the player may not watch another video for this item, a popup whose prompt is formatted
	/// with the time left until tomorrow is shown instead. Otherwise input is blocked while the ad
	/// service works; a false return from WatchVideoForItem means the request failed at once, so
	/// the blocker is lifted and an error popup shown.
	/// </summary>
	void DoVideoAd( ItemData inItem )
	{
		if ( !PersistentPlayerData.Instance.CanWatchVideoForItem( inItem ) )
		{
			PopupParams theParams = new PopupParams();
			theParams.Header = LM.Localize( "No More Videos!" );
			theParams.Prompt =  LM.Localize( "ComeBackForVideos" );
			theParams.Option0 = "Okay";
			theParams.ShouldFormatPromptWithTimeUntilTomorrow = true;
			
			SharedUI.Instance.ShowNGUIPopupDialog( theParams, null );
		}
		else
		{
			SpawnClickBlocker( ClickBlocker.Reason.Video );
			if ( !PlatformServices.Instance.Ads.WatchVideoForItem( inItem, false ) )
			{
				HideClickBlocker();
				SharedUI.Instance.ShowNGUIPopupDialog(  LM.Localize( "Couldn't Fetch Video!!" ), LM.Localize( "Unable to contact Video Network." ), "Okay" );
			}
		}
	}
	
	/// <summary>
	/// Three cases: signed out starts a login and grants only if the session exists when it
	/// returns; signed in with the reward already held shows a notice; signed in without it grants
	/// at once.
	/// </summary>
	void DoSignInFacebook( ItemData inItem )
	{
		if ( !RaldaZoManager.Instance.IsSignedIn )
		{
			RaldaZoManager.Instance.LoginWithPermissions( RaldaZoManager.DesiredReadPermissions , RaldaZoManager.DesiredPostPermissions, 
			                                                  delegate() {
				HandleFacebookSuccessIfLoggedIn( inItem );
			}, 
			                                                  HandleFacebookFail );
		}
		else if ( PersistentPlayerData.Instance.HasRewardForSigningInFacebook )
		{
			SharedUI.Instance.ShowNGUIPopupDialog( LM.Localize("Already logged in!"), LM.Localize("You have already received your reward for signing in on facebook!" ), "Okay" );
		}
		else
		{
			HandleSocialSuccess( inItem );
		}
	}
	
	/// <summary>
	/// Login success is checked again because a login can return without a session, for example
	/// when permissions are skipped; that case goes to HandleFacebookFail.
	/// </summary>
	void HandleFacebookSuccessIfLoggedIn( ItemData inItem )
	{
		if ( RaldaZoManager.Instance.IsSignedIn )
		{
			HandleSocialSuccess( inItem );
		}
		else
		{
			HandleFacebookFail( "Skipped Permissions" );
		}
	}
	
	/// <summary>
	/// Signed out: without the Facebook like reward the player is told to sign in first, otherwise
	/// a login is started and its success handler grants nothing, so another tap is needed. Signed
	/// in: the like page opens and the reward is granted straight away, with no check that the like
	/// happened; if the reward is already held the tap does nothing.
	/// </summary>
	void DoLikeRaldaZo( ItemData inItem )
	{
		if ( !RaldaZoManager.Instance.IsSignedIn )
		{
			if ( !PersistentPlayerData.Instance.HasRewardForLikingOnFacebook )
			{
				SharedUI.Instance.ShowNGUIPopupDialog(  LM.Localize( "Sign In First!" ), LM.Localize( "You have to sign in with facebook first before you can like us ( see above option )!" ), "Okay" );
			}
			else
			{
				RaldaZoManager.Instance.LoginWithPermissions( RaldaZoManager.DesiredReadPermissions , RaldaZoManager.DesiredPostPermissions,
				                                                  delegate() {
					HandleSilentFacebookSuccess();
				}, 
				                                                  HandleFacebookFail );
			}
		}
		else
		{
			if ( !PersistentPlayerData.Instance.HasRewardForLikeRaldaZo )
			{
				RaldaZoManager.Instance.SendUserToLike( RaldaZoManager.RaldaZoID, null );
				HandleSocialSuccess( inItem );
			}
		}
	}
	
	/// <summary>
	/// Tries the app's URL scheme first and falls back to the web profile when
	/// NORVEVOUtils.CanOpenURL reports the scheme cannot be opened. The reward is granted right
	/// after opening, with no check that the player followed.
	/// </summary>
	void DoFollowOnTwitter( ItemData inItem )
	{
		string theTwitterURL = "twitter://user?screen_name=ExampleGameStudio";
		if ( NORVEVOUtils.CanOpenURL( theTwitterURL ) )
		{
			Application.OpenURL( theTwitterURL );
		}
		else
		{
			Application.OpenURL( "https://www.twitter.com/ExampleGameStudio" );
		}
		
		HandleSocialSuccess( inItem );
	}
	
	/// <summary>
	/// Same flow as DoLikeRaldaZo, differing only in the page ID passed to SendUserToLike and the
	/// reward flag checked.
	/// </summary>
	void DoLikeNorsaNoFacebook( ItemData inItem )
	{
		if ( !RaldaZoManager.Instance.IsSignedIn )
		{
			if ( !PersistentPlayerData.Instance.HasRewardForLikingOnFacebook )
			{
				SharedUI.Instance.ShowNGUIPopupDialog( LM.Localize( "Sign In First!" ), LM.Localize( "You have to sign in with facebook first before you can like us ( see above option )!" ), "Okay" );
			}
			else
			{
				RaldaZoManager.Instance.LoginWithPermissions( RaldaZoManager.DesiredReadPermissions , RaldaZoManager.DesiredPostPermissions, 
				                                                  delegate() {
					HandleSilentFacebookSuccess();
				}, 
				                                                  HandleFacebookFail );
			}
		}
		else
		{
			if ( !PersistentPlayerData.Instance.HasRewardForLikeNorsaNoFacebook )
			{
				RaldaZoManager.Instance.SendUserToLike( RaldaZoManager.NorsaNoFacebookID, null );
				HandleSocialSuccess( inItem );
			}
		}
	}
	
	void HandleSilentFacebookSuccess()
	{
		
	}
	
	/// <summary>
	/// Unlike the other like handlers, the signed-in path asks DoesLike about the fan page and
	/// grants only on a true answer; a false answer leaves the rows unchanged. The trailing true is
	/// passed to DoesLike as is.
	/// </summary>
	void DoLikeOnFacebook( ItemData inItem )
	{
		if ( !RaldaZoManager.Instance.IsSignedIn )
		{
			if ( !PersistentPlayerData.Instance.HasRewardForLikingOnFacebook )
			{
				SharedUI.Instance.ShowNGUIPopupDialog(  LM.Localize( "Sign In First!" ), LM.Localize( "You have to sign in with facebook first before you can like us ( see above option )!" ), "Okay" );
			}
			else
			{
				RaldaZoManager.Instance.LoginWithPermissions( RaldaZoManager.DesiredReadPermissions , RaldaZoManager.DesiredPostPermissions, 
				                                                  delegate() {
					HandleSilentFacebookSuccess();
				}, 
				                                                  HandleFacebookFail );
			}
		}
		else if ( !PersistentPlayerData.Instance.HasRewardForLikingOnFacebook )
		{
			RaldaZoManager.Instance.DoesLike( RaldaZoManager.FanPageFacebookID, 
			                                     delegate( bool inDoesLike) 
			{ 
				if ( inDoesLike ) 
				{ 
					HandleSocialSuccess( inItem );
				} 
			} 
			,true);
		}
	}
	
	/// <summary>
	/// Only a full watch thanks the player; an abort is sent to analytics, and any other error does
	/// neither. The rebuild runs for every result, so the video row follows the ad service's
	/// current allowance.
	/// </summary>
	public void HandleVideoWatchComplete( Ads.Error inError )
	{
		switch ( inError )
		{
			case Ads.Error.None:
			SharedUI.Instance.ShowThanksForReward();
			Analytics.Instance.SendEvent( "Video Ad", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "Did Watch", "Yes" );
			break;
			
			case Ads.Error.DidNotWatchEnoughVideo:
			Analytics.Instance.SendEvent( "Video Ad", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "Did Watch", "Aborted In Middle" );
			break;
		}
		
		UpdateAfterFreeStuffing();
	}
	
	public void HandleFacebookFail( string inString )
	{
		//Still allow apps to play game even if the socnet fails
	}

	/// <summary>
	/// Shared grant path: one unit of the item is reported to ItemManager by its ID string, then
	/// the thanks popup shows and rows are rebuilt so IsFreeItemAllowed is checked again.
	/// </summary>
	void HandleSocialSuccess( ItemData inItem )
	{
		ItemManager.Instance.HandleSpecialRequirementItemObtained( inItem.IDString, 1 );
		SharedUI.Instance.ShowThanksForReward();
		UpdateAfterFreeStuffing();
	}
}
