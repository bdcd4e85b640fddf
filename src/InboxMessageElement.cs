/*
 * Draws one inbox row: the sender's name and photo, a line chosen by message type, and a check
 * mark toggled by clicks. Init must run right after instantiation so that Start finds Message and
 * begins loading the photo. The message background is refitted every frame.
 */
using UnityEngine;

public class InboxMessageElement : MonoBehaviour
{
	private bool _IsChecked;

	[SerializeField]
	private UITexture _Texture;

	[SerializeField]
	private UILabel _NameLabel;

	[SerializeField]
	private UILabel _MessageLabel;

	[SerializeField]
	private UISprite _CheckSprite;

	[SerializeField]
	private UISprite _BackgroundSprite;

	[SerializeField]
	private UISprite _MessageBgSprite;

	public SocialMessage Message { get; private set; }

	public bool IsChecked
	{
		get
		{
			return _IsChecked;
		}
		set
		{
			_IsChecked = value;
			_CheckSprite.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// A type other than RequestRez or SendRez leaves the prefab's label text; every row starts
	/// checked.
	/// </summary>
	public void Init(SocialMessage inMessage)
	{
		Message = inMessage;
		_NameLabel.text = inMessage.Sender.DisplayName;
		switch (inMessage.Type)
		{
		case SocialMessage.MessageType.RequestRez:
			_MessageLabel.text = LM.Localize("Requests a Rez!");
			break;
		case SocialMessage.MessageType.SendRez:
			_MessageLabel.text = LM.Localize("Sent you a Rez!");
			break;
		}
		ResizeMessageTextBg();
		IsChecked = true;
		if (LocalizationManager.Instance.IsAsian)
		{
			AdjustForAsian();
		}
	}

	private void AdjustForAsian()
	{
		SharedUI.Instance.AdjustUILabelForAsian(_NameLabel, 0.7f);
		SharedUI.Instance.AdjustUILabelForAsian(_MessageLabel, 0.7f);
	}

	private void Start()
	{
		if (Message != null)
		{
			StartCoroutine(Utils.LoadTextureFromURL(Message.Sender.PhotoURL, HandlePhotoLoaded));
		}
	}

	private void HandlePhotoLoaded(Texture2D inTexture)
	{
		// A null result keeps whatever texture the row already had.
		if (inTexture != null)
		{
			_Texture.mainTexture = inTexture;
		}
	}

	private void Update()
	{
		ResizeMessageTextBg();
	}

	public void SetWidth(int inWidth)
	{
		_BackgroundSprite.width = inWidth;
	}

	public void MessageClicked()
	{
		IsChecked = !IsChecked;
	}

	/// <summary>
	/// A message label wider than the name label less 30 is clamped to that width, with a minimum
	/// of 10. It is then switched to shrink mode, and reassigning the text refits it. Example: name
	/// 200 and message 250 give a message 170 wide and a background 195 wide; the background is
	/// never under 30.
	/// </summary>
	private void ResizeMessageTextBg()
	{
		if (_MessageLabel.width > _NameLabel.width - 30)
		{
			string text = _MessageLabel.text;
			_MessageLabel.overflowMethod = UILabel.Overflow.ClampContent;
			_MessageLabel.width = Mathf.Max(10, _NameLabel.width - 30);
			_MessageLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			_MessageLabel.text = text;
		}
		_MessageBgSprite.width = Mathf.Max(30, _MessageLabel.width + 25);
	}
}
