/*
 * Represents a social message in one of two shapes. An outgoing message is built from a provider
 * or a recipient, with its type name stored as Data. An incoming message recovers its type by
 * parsing Data. Both shapes set a Timestamp in seconds since 1970 through Utils.
 */
using System;

public class SocialMessage
{
	public enum MessageType
	{
		InviteToPlay,
		SendRez,
		RequestRez,
		Invalid,
	}
	
	public SocialMessage(ISocialServicesProvider inProvider, string inTitle, string inMessage, MessageType inMessageType)
	{
		Title = inTitle;
		Message = inMessage;
		Data = inMessageType.ToString();
		// The sender is the provider's own player, shown as "Me" and marked as a friend.
		Sender = new SocialPlayer(inProvider.PlayerID, "Me", "Me", true, inProvider);
		MessageDirection = Direction.Sent;
		SocialServicesProvider = inProvider;
		// new DateTime() is the default minimum value, so outgoing messages keep that CreatedTime
		// while Timestamp holds the current UTC seconds.
		CreatedTime = new DateTime();
		Timestamp = Utils.GetUTCSecondsSince1970();
		Type = inMessageType;
	}
		
	public SocialMessage(SocialPlayer inRecipient, string inTitle, string inMessage, MessageType inMessageType) : this(inRecipient.SocialServicesProvider, inTitle, inMessage, inMessageType)
	{
		Recipient = inRecipient;
	}

	public SocialMessage(string inMessageId, SocialPlayer inSender, string inTitle, string inMessage, string inData, DateTime inCreatedTime)
	{
		MessageId = inMessageId;
		Sender = inSender;
		Data = inData;
		Title = inTitle;
		Message = inMessage;
		MessageDirection = Direction.Recieved;
		SocialServicesProvider = inSender.SocialServicesProvider;
		CreatedTime = inCreatedTime;
		Timestamp = Utils.GetUTCSecondsSince1970(inCreatedTime);
		Type = MessageType.Invalid;
		
		ParseTypeFromData();
	}

	public enum Direction 
	{
		Sent,
		Recieved
	}

	public string MessageId { get; private set; }
	public SocialPlayer Sender { get; private set; }
	public SocialPlayer Recipient { get; private set; }
	public string Title { get; private set; }
	public string Message { get; private set; }
	public string Data { get; private set; }
	public ISocialServicesProvider SocialServicesProvider { get; private set; }
	public DateTime CreatedTime { get; private set; }
	public int Timestamp { get; private set; }
	public Direction MessageDirection { get; private set; }
	public MessageType Type { get; private set; }

	/// <summary>
	/// Data must match a MessageType name exactly, such as "SendRez". Any other text, or empty
	/// Data, leaves Type as Invalid, which SocialMessageManager deletes on receipt.
	/// </summary>
	private void ParseTypeFromData()
	{
		if(!String.IsNullOrEmpty(Data) && Enum.IsDefined(typeof(MessageType), Data))
		{
			Type = (MessageType)Enum.Parse(typeof(MessageType), Data);
		}
	}
}
