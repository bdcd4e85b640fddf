/*
 * Keeps the received-message list, throttles sending per user and message type, and applies the
 * side effects of accepting, dismissing and sending messages. Sends go through the message's
 * provider, whose callback lands in HandleSentMessage or HandleSentMessageToMany. Successful sends
 * are recorded there in the persistent sent-message tracker, which then drives the cooldown
 * checks. Deleted message ids are remembered so that a refresh does not bring them back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SocialMessageManager
{
	private List<SocialMessage> _RecievedMessages = new List<SocialMessage>();
	private HashSet<string> _RecentlyDeletedMessageIds = new HashSet<string>();	//An ID of an app request that we recently deleted
	/// <summary>
	/// The cooldown between messages to the same user, built from the tuning value as seconds.
	/// </summary>
	private TimeSpan _TimeSpanBetweenMessages;
	
	private SocialMessageManager()
	{
		_TimeSpanBetweenMessages = new System.TimeSpan(0 ,0 ,TuningVariables.Instance.SecondsBetweenFBMessages);
	}

	private static SocialMessageManager _Instance = null;
	public static SocialMessageManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new SocialMessageManager();
			}
			return _Instance;
		}
	}

	public List<SocialMessage> RecievedMessages
	{
		get { return _RecievedMessages; }
	}
	
	public int NewMessageCount
	{
		get { return _RecievedMessages.Count; }
	}

	#region Receiving and reacting

	/// <summary>
	/// Only the received list is cleared; the recently deleted ids are kept, so ReceiveMessage
	/// still filters them.
	/// </summary>
	public void RefreshMessages(Action inOnDone)
	{
		_RecievedMessages.Clear();
		RaldaZoManager.Instance.GetAppRequests(inOnDone);
	}

	public bool CanSendAnotherMessageToUser(string inUserID, SocialMessage.MessageType inMessageType)
	{
		return GetTimeUntilCanMessageUser(inUserID, inMessageType).TotalSeconds <= 0;
	}

	/// <summary>
	/// Subtracts the time since the last send from the cooldown. With a 3600 second cooldown and a
	/// send 1000 seconds ago, 2600 seconds remain; zero or less means a new message is allowed.
	/// </summary>
	private System.TimeSpan GetTimeUntilCanMessageUser(string inUserID, SocialMessage.MessageType inMessageType)
	{
		int lastSendTime = PersistentPlayerData.Instance.SentMessageTracker.GetTimeOfLastSentMessageToUser(inUserID, inMessageType);
		TimeSpan timeFromLastMessageUser = Utils.GetUTCTimeSpanFromSecondsToNow(lastSendTime);
		return _TimeSpanBetweenMessages.Subtract(timeFromLastMessageUser);
	}
	#endregion
	#region Sending

	public void SendMessage(SocialMessage inMessageToSend)
	{
		inMessageToSend.SocialServicesProvider.SendMessage(inMessageToSend, HandleSentMessage);
	}
	
	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries that are still to be checked; the
	/// caller's list is changed in place.
	/// </summary>
	private void MarkNewAndRemoveRecentlyMessagedReceipients(SocialMessage.MessageType inType, List<SocialPlayer> ioRecipients)
	{
		for(int plIndex = ioRecipients.Count - 1; plIndex >= 0; plIndex --) 
		{
			SocialPlayer player = ioRecipients[plIndex];
			// Check to see if we've sent this user a message recently.
			if(!CanSendAnotherMessageToUser(player.ID, inType)) 
			{
				ioRecipients.RemoveAt(plIndex);
			}
		}
	}

	public void SendMessageToMany(SocialMessage inMessageToSend, List<SocialPlayer> inRecipients)
	{
		if (inMessageToSend.SocialServicesProvider != null)
		{
			MarkNewAndRemoveRecentlyMessagedReceipients(inMessageToSend.Type, inRecipients);
			inMessageToSend.SocialServicesProvider.SendMessageToMany(inMessageToSend, inRecipients, HandleSentMessageToMany);					
		}		
	}
	#endregion
	#region Message Received Side Effects

	/// <summary>
	/// Invalid messages are deleted at the provider at once; a message whose id was deleted earlier
	/// is ignored, so it does not reappear.
	/// </summary>
	public void ReceiveMessage(SocialMessage inMessageRecieved)
	{
		if(inMessageRecieved.Type == SocialMessage.MessageType.Invalid)
		{
			//If we can't handle it, delete it
			DeleteMessage(inMessageRecieved);			
		}
		else if(!_RecentlyDeletedMessageIds.Contains(inMessageRecieved.MessageId))
		{
			_RecievedMessages.Add(inMessageRecieved);
		}
	}

	public void HandleMessageAccepted(SocialMessage inMessageAccepted)
	{
		if(inMessageAccepted.Data == "SendRez")
		{
			PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Rez, 1);			
		}

		DeleteMessage(inMessageAccepted);
	}

	public void DeleteMessages(List<SocialMessage> inMessages)
	{
		foreach (SocialMessage msg in inMessages) {
			DeleteMessage(msg);	
		}
	}
	
	public void HandleMessageDismissed(SocialMessage inMessageDismissed)
	{
		DeleteMessage(inMessageDismissed);
	}

	/// <summary>
	/// Deletes the message at the provider, drops it from the list and remembers its id so that a
	/// later ReceiveMessage ignores it.
	/// </summary>
	public void DeleteMessage(SocialMessage inSocialMessage)
	{
		inSocialMessage.SocialServicesProvider.DeleteMessage(inSocialMessage);
		_RecievedMessages.Remove(inSocialMessage);
		_RecentlyDeletedMessageIds.Add(inSocialMessage.MessageId);
	}

	private int GetReceivedMessageIndex(string inMessageId)
	{
		for(int msgIndex = 0, msgCount = _RecievedMessages.Count; msgIndex < msgCount; msgIndex++)
		{
			if(_RecievedMessages[msgIndex].MessageId == inMessageId)
			{
				return msgIndex;
			}
		}
		
		return -1;
	}
	#endregion
	#region Message Sent Side Effects

	/// <summary>
	/// On success, the recipient and type are remembered for the cooldown, player data is saved,
	/// and an analytics event carries the player level; Recipient must be set, as the recipient
	/// constructor does.
	/// </summary>
	public void HandleSentMessage(bool inDidSend, SocialMessage inSentMessage)
	{
		if(inDidSend)
		{
			PersistentPlayerData.Instance.SentMessageTracker.RememberMessagingUser(inSentMessage.Recipient.ID, inSentMessage.Type);
			PersistentPlayerData.Instance.Save();
			
			Analytics.Instance.SendEvent(
				"Gave Rez without being asked",
				"Level", PersistentPlayerData.Instance.PlayerLevelNum, 
				"count", 1
			);
		}
	}
	
	/// <summary>
	/// Unlike the single send, this records each recipient but neither saves player data nor sends
	/// analytics.
	/// </summary>
	public void HandleSentMessageToMany(bool inDidSend, SocialMessage inSentMessage, List<SocialPlayer> inRecipients)
	{
		if(inDidSend)
		{
			foreach(SocialPlayer recipient in inRecipients)
			{
				PersistentPlayerData.Instance.SentMessageTracker.RememberMessagingUser(recipient.ID, inSentMessage.Type);
			}
		}
	}
	#endregion
}
