/*
 * Drives a three-tab social screen: an inbox of received Rez messages and two friend lists for
 * giving or requesting Rez. Setting CurrentTab destroys the grid's row children and spawns fresh
 * rows. The rows come from SocialMessageManager's received messages or from the giftable players
 * gathered in Awake. The setter also relabels the title and action button and queues a one-shot
 * resize for the panel's next geometry update. The action button goes through DoAccept to the
 * handler for the current tab, which gathers checked rows from the grid, sends or applies
 * messages, saves player data and pops the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InboxMenu : BaseMenu
{
	/// <summary>
	/// The selected tab decides which row type fills the grid, which labels are shown and which
	/// branch DoAccept takes.
	/// </summary>
	public enum Tabs
	{
		Inbox,
		GiveRez,
		RequestRez
	}

	private int _NumberOfMessages;

	/// <summary>
	/// Starts true to match inbox rows, which InboxMessageElement.Init creates already checked.
	/// </summary>
	private bool _IsCheckAllChecked = true;

	private Tabs _CurrentTabVar;

	[SerializeField]
	private UIGrid _Grid;

	[SerializeField]
	private UIPanel _Panel;

	[SerializeField]
	private UIScrollView _ScrollView;

	[SerializeField]
	private InboxMessageElement _InboxMessageElementPrefab;

	[SerializeField]
	private FriendSelectorElement _FriendSelectorElementPrefab;

	[SerializeField]
	private UILabel _TitleLabel;

	[SerializeField]
	private UISprite _CheckAllSprite;

	[SerializeField]
	private UISprite _InBoxFrameSprite;

	[SerializeField]
	private UILabel _ButtonLabel;

	[SerializeField]
	private UIButton _GetRezButton;

	[SerializeField]
	private UIButton _AcceptButton;

	[SerializeField]
	private UIButton _CheckAllButton;

	/// <summary>
	/// Filled once in Awake; both friend tabs build their rows from this same list, so switching
	/// tabs does not refresh it.
	/// </summary>
	private List<SocialPlayer> _SocialPlayers = new List<SocialPlayer>();

	public Tabs CurrentTab
	{
		get
		{
			return _CurrentTabVar;
		}
		// Any assignment rebuilds the grid, even one of the same value; RefreshMessages relies on
		// this to redraw after new data arrives.
		set
		{
			_CurrentTabVar = value;
			DeleteAllMessageElements();
			DeleteAllFriendElements();
			if (_CurrentTabVar == Tabs.GiveRez)
			{
				RepopulateFriendElements();
				_TitleLabel.text = LM.Localize("Give Rez!");
				_ButtonLabel.text = LM.Localize("Give");
			}
			else if (_CurrentTabVar == Tabs.RequestRez)
			{
				RepopulateFriendElements();
				_TitleLabel.text = LM.Localize("Rez Plz");
				_ButtonLabel.text = LM.Localize("Request");
			}
			else
			{
				RepopulateInboxMessageElements();
				_TitleLabel.text = LM.Localize("Got Mails!");
				_ButtonLabel.text = LM.Localize("Accept");
			}
			// RepositionAndResizeElements unsubscribes itself when it runs, so this resize fires
			// once on the next geometry update after each rebuild.
			_Panel.onGeometryUpdated += RepositionAndResizeElements;
		}
	}

	public bool IsCheckAllChecked
	{
		get
		{
			return _IsCheckAllChecked;
		}
		set
		{
			// Only the sprite follows the flag here; ToggleCheckAll is what pushes the flag onto
			// the rows.
			_IsCheckAllChecked = value;
			_CheckAllSprite.gameObject.SetActive(value);
		}
	}

	private void Awake()
	{
		// Clearing first leaves the list holding only the players the social service adds now.
		_SocialPlayers.Clear();
		PlatformServices.Instance.SocialServicesManager.AddGiftablePlayersToList(_SocialPlayers);
	}

	/// <summary>
	/// Re-lays out the menu across frames so sizes settle after the transition. The counter drops
	/// only on frames where IsTransitioning is false, so the loop lasts the whole transition plus
	/// three more passes (2→1→0→-1). Each pass waits for end of frame, refreshes buttons, resizes
	/// rows, repositions the grid, resets the scroll view and then yields a frame.
	/// </summary>
	private IEnumerator Start()
	{
		if (LocalizationManager.Instance.IsAsian)
		{
			AdjustForAsian();
		}
		int extraFrameCount = 2;
		while (extraFrameCount >= 0)
		{
			if (!IsTransitioning)
			{
				extraFrameCount--;
			}
			yield return new WaitForEndOfFrame();
			UpdateButtons();
			RepositionAndResizeElements();
			_Grid.Reposition();
			_ScrollView.ResetPosition();
			yield return null;
		}
	}

	private void UpdateButtons()
	{
		// Friend tabs always show Accept and Check All. The inbox shows them only when at least
		// one message was received; with zero messages only the Get Rez button is visible.
		if (CurrentTab != Tabs.Inbox || SocialMessageManager.Instance.RecievedMessages.Count > 0)
		{
			_GetRezButton.gameObject.SetActive(false);
			_AcceptButton.gameObject.SetActive(true);
			_CheckAllButton.gameObject.SetActive(true);
		}
		else
		{
			_GetRezButton.gameObject.SetActive(true);
			_AcceptButton.gameObject.SetActive(false);
			_CheckAllButton.gameObject.SetActive(false);
		}
	}

	private void AdjustForAsian()
	{
		SharedUI.Instance.AdjustUILabelForAsian(_TitleLabel, 0.7f);
		SharedUI.Instance.AdjustUILabelForAsian(_ButtonLabel, 0.7f);
	}

	private void DeleteAllFriendElements()
	{
		FriendSelectorElement[] friendElements = _Grid.transform.GetComponentsInChildren<FriendSelectorElement>();
		foreach (FriendSelectorElement friendSelectorElement in friendElements)
		{
			UnityEngine.Object.Destroy(friendSelectorElement.gameObject);
		}
	}

	private void DeleteAllMessageElements()
	{
		InboxMessageElement[] messageElements = _Grid.transform.GetComponentsInChildren<InboxMessageElement>();
		foreach (InboxMessageElement inboxMessageElement in messageElements)
		{
			UnityEngine.Object.Destroy(inboxMessageElement.gameObject);
		}
	}

	/// <summary>
	/// Both row kinds are resized because either kind may be in the grid; width is the frame sprite
	/// width less 24, so a 500-wide frame gives 476-wide rows.
	/// </summary>
	private void RepositionAndResizeElements()
	{
		_Panel.onGeometryUpdated -= RepositionAndResizeElements;
		InboxMessageElement[] messageElements = _Grid.transform.GetComponentsInChildren<InboxMessageElement>();
		foreach (InboxMessageElement inboxMessageElement in messageElements)
		{
			inboxMessageElement.SetWidth(_InBoxFrameSprite.width - 24);
		}
		FriendSelectorElement[] friendElements = _Grid.transform.GetComponentsInChildren<FriendSelectorElement>();
		foreach (FriendSelectorElement friendSelectorElement in friendElements)
		{
			friendSelectorElement.SetWidth(_InBoxFrameSprite.width - 24);
		}
	}

	/// <summary>
	/// The row type depends on _CurrentTabVar, so the tab must be stored before this runs, as the
	/// CurrentTab setter does.
	/// </summary>
	private void RepopulateFriendElements()
	{
		foreach (SocialPlayer socialPlayer in _SocialPlayers)
		{
			SpawnElementForFriend(socialPlayer);
			_NumberOfMessages++;
		}
	}

	private void RepopulateInboxMessageElements()
	{
		foreach (SocialMessage recievedMessage in SocialMessageManager.Instance.RecievedMessages)
		{
			SpawnElementForMessage(recievedMessage);
			_NumberOfMessages++;
		}
	}

	private void SpawnElementForFriend(SocialPlayer inSocialPlayer)
	{
		FriendSelectorElement friendElement = ((GameObject)UnityEngine.Object.Instantiate(_FriendSelectorElementPrefab.gameObject)).GetComponent<FriendSelectorElement>();
		// GiveRez rows carry SendRez; every other tab gets RequestRez.
		SocialMessage.MessageType inMessageType = ((_CurrentTabVar != Tabs.GiveRez) ? SocialMessage.MessageType.RequestRez : SocialMessage.MessageType.SendRez);
		friendElement.Init(inSocialPlayer, inMessageType);
		// Rows must sit under the grid for the delete, select and resize methods to find them;
		// setting parent keeps world scale, so local scale is reset to one afterwards.
		friendElement.transform.parent = _Grid.transform;
		friendElement.transform.localScale = Vector3.one;
		friendElement.SetWidth(_InBoxFrameSprite.width - 24);
	}

	private void SpawnElementForMessage(SocialMessage inSocialMessage)
	{
		InboxMessageElement messageElement = ((GameObject)UnityEngine.Object.Instantiate(_InboxMessageElementPrefab.gameObject)).GetComponent<InboxMessageElement>();
		messageElement.Init(inSocialMessage);
		messageElement.transform.parent = _Grid.transform;
		messageElement.transform.localScale = Vector3.one;
		messageElement.SetWidth(_InBoxFrameSprite.width - 24);
	}

	/// <summary>
	/// Sends one message for a single friend row, separate from the checked-row flow in DoAccept.
	/// </summary>
	private void DoBegPlayer(FriendSelectorElement inFriendElement)
	{
		SendRezRequest(inFriendElement.Friend);
	}

	private void DoGiftPlayer(FriendSelectorElement inFriendElement)
	{
		SendRez(inFriendElement.Friend);
	}

	private void SendRez(SocialPlayer inPlayer)
	{
		SocialMessage inMessage = new SocialMessage(inPlayer, LM.Localize("A Gift!"), LM.Localize("Enjoy your free resurrection token!"), SocialMessage.MessageType.SendRez);
		SocialMessageManager.Instance.SendMessage(inMessage);
	}

	private void SendRezRequest(SocialPlayer inPlayer)
	{
		SocialMessage inMessage = new SocialMessage(inPlayer, LM.Localize("Help!"), LM.Localize("I need more rez! Please send a free one!"), SocialMessage.MessageType.RequestRez);
		SocialMessageManager.Instance.SendMessage(inMessage);
	}

	private void RefreshMessages()
	{
		// The callback reassigns CurrentTab to itself, which runs the setter and rebuilds rows
		// from the refreshed messages.
		SocialMessageManager.Instance.RefreshMessages(delegate
		{
			CurrentTab = CurrentTab;
		});
	}

	/// <summary>
	/// Pops this menu, pushes a new InboxMenu instance and sets the tab on that new instance, not
	/// on this one.
	/// </summary>
	public void DoTapRequestRez()
	{
		MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToLeft, true);
		InboxMenu inboxMenu = MenuManager.Instance.PushMenu("NGUI InboxMenu", MenuTransitionType.ScrollInFromRight) as InboxMenu;
		inboxMenu.CurrentTab = Tabs.RequestRez;
	}

	private void DoTapFriends()
	{
		CurrentTab = Tabs.GiveRez;
	}

	private void DoTapInbox()
	{
		CurrentTab = Tabs.Inbox;
	}

	private void DoClose()
	{
		MenuManager.Instance.PopMenu(MenuTransitionType.ScrollOffToRight, true);
	}

	/// <summary>
	/// Every handler ends in DoClose, so accepting closes the menu even when nothing is checked;
	/// empty lists are still sent and saved.
	/// </summary>
	private void DoAccept()
	{
		switch (CurrentTab)
		{
		case Tabs.Inbox:
			AcceptInboxMessages(GetSelectedInboxMessages());
			break;
		case Tabs.RequestRez:
			SendRequestRezMessages(GetSelectedFriends());
			break;
		case Tabs.GiveRez:
			SendGiveRezMessages(GetSelectedFriends());
			break;
		}
	}

	/// <summary>
	/// Returns players of checked friend rows in grid child order; the list is empty on the inbox
	/// tab or when no row is checked.
	/// </summary>
	private List<SocialPlayer> GetSelectedFriends()
	{
		FriendSelectorElement[] friendElements = _Grid.transform.GetComponentsInChildren<FriendSelectorElement>();
		List<SocialPlayer> selectedFriends = new List<SocialPlayer>();
		for (int i = 0; i < friendElements.Length; i++)
		{
			FriendSelectorElement friendSelectorElement = friendElements[i];
			if (friendSelectorElement.IsChecked)
			{
				selectedFriends.Add(friendSelectorElement.Friend);
			}
		}
		return selectedFriends;
	}

	private List<SocialMessage> GetSelectedInboxMessages()
	{
		InboxMessageElement[] messageElements = _Grid.transform.GetComponentsInChildren<InboxMessageElement>();
		List<SocialMessage> selectedMessages = new List<SocialMessage>();
		for (int i = 0; i < messageElements.Length; i++)
		{
			InboxMessageElement inboxMessageElement = messageElements[i];
			if (inboxMessageElement.IsChecked)
			{
				selectedMessages.Add(inboxMessageElement.Message);
			}
		}
		return selectedMessages;
	}

	/// <summary>
	/// Flips the flag, then forces it onto every row of both kinds, overwriting individual choices.
	/// Example: the flag is true and the user unchecks two rows; one toggle clears every row and
	/// the next checks them all.
	/// </summary>
	private void ToggleCheckAll()
	{
		IsCheckAllChecked = !IsCheckAllChecked;
		InboxMessageElement[] messageElements = _Grid.transform.GetComponentsInChildren<InboxMessageElement>();
		foreach (InboxMessageElement inboxMessageElement in messageElements)
		{
			inboxMessageElement.IsChecked = IsCheckAllChecked;
		}
		FriendSelectorElement[] friendElements = _Grid.transform.GetComponentsInChildren<FriendSelectorElement>();
		foreach (FriendSelectorElement friendSelectorElement in friendElements)
		{
			friendSelectorElement.IsChecked = IsCheckAllChecked;
		}
	}

	/// <summary>
	/// Each selected SendRez adds one Rez to the bank. Each RequestRez adds its sender to a reply
	/// list, and one reply message then goes to all of them. Example: two SendRez and one
	/// RequestRez selected gives the bank +2, one reply sent, and analytics reporting 1 given and 2
	/// received. A sender with two selected requests appears twice in the list. Other message types
	/// are only deleted.
	/// </summary>
	private void AcceptInboxMessages(List<SocialMessage> inMessages)
	{
		List<SocialPlayer> rezRequesters = new List<SocialPlayer>();
		Debug.Log("Accepting " + inMessages.Count + " messages");
		int receivedRezCount = 0;
		int gaveRezCount = 0;
		SocialMessage inMessage = new SocialMessage(RaldaZoManager.Instance, "Rez From a Friend", "Here's your resurrection token!", SocialMessage.MessageType.SendRez);
		for (int i = 0; i < inMessages.Count; i++)
		{
			SocialMessage socialMessage = inMessages[i];
			switch (socialMessage.Type)
			{
			case SocialMessage.MessageType.SendRez:
				PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Rez, 1);
				receivedRezCount++;
				break;
			case SocialMessage.MessageType.RequestRez:
				rezRequesters.Add(socialMessage.Sender);
				gaveRezCount++;
				break;
			}
		}
		Analytics.Instance.SendEvent("Gave Rez in response to message", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "count", gaveRezCount);
		Analytics.Instance.SendEvent("Received Rez in message", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "count", receivedRezCount);
		// Every selected message is deleted, whatever its type, before replies go out and the bank
		// change is saved.
		SocialMessageManager.Instance.DeleteMessages(inMessages);
		SocialMessageManager.Instance.SendMessageToMany(inMessage, rezRequesters);
		PersistentPlayerData.Instance.Save();
		DoClose();
	}

	/// <summary>
	/// One message is built and sent to every checked friend; analytics reports the recipient
	/// count, which may be zero.
	/// </summary>
	private void SendRequestRezMessages(List<SocialPlayer> inRecipients)
	{
		SocialMessage inMessage = new SocialMessage(RaldaZoManager.Instance, LM.Localize("Help!"), LM.Localize("I need more rez! Please send a free one!"), SocialMessage.MessageType.RequestRez);
		SocialMessageManager.Instance.SendMessageToMany(inMessage, inRecipients);
		PersistentPlayerData.Instance.Save();
		Analytics.Instance.SendEvent("Sent Rez Request Message", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "count", inRecipients.Count);
		DoClose();
	}

	private void SendGiveRezMessages(List<SocialPlayer> inRecipients)
	{
		SocialMessage inMessage = new SocialMessage(RaldaZoManager.Instance, LM.Localize("A Gift!"), LM.Localize("Enjoy your free resurrection token!"), SocialMessage.MessageType.SendRez);
		SocialMessageManager.Instance.SendMessageToMany(inMessage, inRecipients);
		PersistentPlayerData.Instance.Save();
		Analytics.Instance.SendEvent("Gave Rez without being asked", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "count", inRecipients.Count);
		DoClose();
	}

	private void PromptToInviteFriends()
	{
		Analytics.Instance.SendEvent("ClickedPlayWithFriendsInbox", "Level", PersistentPlayerData.Instance.PlayerLevelNum);
		// When offline, a dialog is shown and InviteFriends is never called.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("No Internet Connection!"), LM.Localize("You must be connected to the Internet"), "Okay");
		}
		else
		{
			RaldaZoManager.Instance.InviteFriends(HandleFriendInviteResponse, SocialMessage.MessageType.RequestRez.ToString());
		}
	}

	/// <summary>
	/// An error takes precedence; a zero count with no error shows nothing and sends no analytics.
	/// </summary>
	private void HandleFriendInviteResponse(string inError, int inInviteCount)
	{
		Debug.Log("Friend invite response error: " + inError + " count: " + inInviteCount);
		if (!string.IsNullOrEmpty(inError))
		{
			SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Error"), inError, "Okay");
		}
		else if (inInviteCount > 0)
		{
			Analytics.Instance.SendEvent("Sent Invite to Friends", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "count", inInviteCount);
			// The localized "InvitesSent" text serves as a format string, with the invite count as
			// argument {0}.
			SharedUI.Instance.ShowNGUIPopupDialog(LM.Localize("Invited"), string.Format(LM.Localize("InvitesSent"), inInviteCount), "Thanks");
		}
	}
}
