/*
 * Selectable row for one friend in a send-message list, showing name, high score, photo and a
 * check mark. Each friend has a cooldown after the last message of the given type. While it runs,
 * the row shows a countdown and cannot be checked; once it ends, the check controls return. Update
 * re-evaluates the cooldown and the score background width every frame.
 */
using System;
using UnityEngine;

public class FriendSelectorElement : MonoBehaviour
{
    [SerializeField]
    private UITexture _Texture;
    [SerializeField]
    private UILabel _NameLabel;
    [SerializeField]
    private UILabel _TimeLabel;
    [SerializeField]
    private UILabel _MessageLabel;
    [SerializeField]
    private UISprite _TimgBgSprite;
    [SerializeField]
    private UISprite _CheckSprite;
    [SerializeField]
    private UISprite _BackgroundSprite;
    [SerializeField]
    private UISprite _CheckBackground;
    [SerializeField]
    private UISprite _Icon;
    [SerializeField]
    private UISprite _MessageBgSprite;
    /// <summary>
    /// UTC seconds since 1970 at which sending to this friend is allowed again.
    /// </summary>
    private int _SecondsAllowedToSend;
    private bool _IsChecked = true;
    private bool _IsCheckable = true;

    public SocialPlayer Friend { get; private set; }

    /// <summary>
    /// Reads true only when the row is both checked and checkable. The setter is ignored while the
    /// row is not checkable, so the stored flag stays as it was.
    /// </summary>
    public bool IsChecked
    {
        get
        {
            return this._IsChecked && this._IsCheckable;
        }

        set
        {
            if (this._IsCheckable)
            {
                this._IsChecked = value;
                this._CheckSprite.gameObject.SetActive(value);
            }
        }
    }

    public void Init(SocialPlayer inFriend, SocialMessage.MessageType inForMessageType)
    {
        this.Friend = inFriend;
        this._NameLabel.text = Utils.ShrinkName(inFriend.DisplayName);
        this._MessageLabel.text = inFriend.HighScore.ToString("n0");
        this.ResizeMessageTextBg();

        // Cooldown end is the last send time plus SecondsBetweenFBMessages; a last send at 1000
        // with a 3600 cooldown allows sending from 4600.
        int timeOfLastMessage = PersistentPlayerData.Instance.SentMessageTracker.GetTimeOfLastSentMessageToUser(inFriend.ID, inForMessageType);
        this._SecondsAllowedToSend = timeOfLastMessage + TuningVariables.Instance.SecondsBetweenFBMessages;
        // Has to run before the next line, which reads the checkable state set here, so friends
        // off cooldown start checked.
        this.UpdateTimeAndCheck();
        this.IsChecked = this._IsCheckable;

        if (LocalizationManager.Instance.IsAsian)
        {
            this.AdjustForAsian();
        }
    }

    private void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian(this._NameLabel, 0.7f);
        SharedUI.Instance.AdjustUILabelForAsian(this._MessageLabel, 0.7f);
    }

    private void UpdateTimeAndCheck()
    {
        int currentTime = Utils.GetUTCSecondsSince1970();
        int secondsLeft = this._SecondsAllowedToSend - currentTime;

        // The countdown and check controls swap only when the time label's active state differs,
        // so each switch happens once per change.
        if (secondsLeft <= 0)
        {
            if (this._TimeLabel.gameObject.activeSelf)
            {
                this._TimeLabel.gameObject.SetActive(false);
                this._TimgBgSprite.gameObject.SetActive(false);
                this._CheckBackground.gameObject.SetActive(true);
                this._Icon.gameObject.SetActive(true);
                this._CheckSprite.gameObject.SetActive(true);
            }

            this._IsCheckable = true;
        }
        else
        {
            if (!this._TimeLabel.gameObject.activeSelf)
            {
                this._TimeLabel.gameObject.SetActive(true);
                this._TimgBgSprite.gameObject.SetActive(true);
                this._CheckBackground.gameObject.SetActive(false);
                this._Icon.gameObject.SetActive(false);
            }

            if (this._CheckSprite.gameObject.activeSelf)
            {
                this._CheckSprite.gameObject.SetActive(false);
            }

            // Seconds left are shown as a TimeSpan, so 600 remaining reads 00:10:00.
            TimeSpan timeLeftSpan = new TimeSpan(0, 0, secondsLeft);

            this._TimeLabel.text = timeLeftSpan.ToString();
            this._IsCheckable = false;
        }
    }

    private void Start()
    {
        // The photo loads only if Init has already set Friend.
        if (this.Friend != null)
        {
            StartCoroutine(Utils.LoadTextureFromURL(this.Friend.PhotoURL, this.HandlePhotoLoaded));
        }
    }

    private void Update()
    {
        this.UpdateTimeAndCheck();
        this.ResizeMessageTextBg();
    }

    private void ResizeMessageTextBg()
    {
        // The message label may be no wider than the name label minus 30, and no less than 10. A
        // 100-wide name caps a 90-wide message at 70, and its background becomes 70 + 25 = 95,
        // never below 30.
        if (this._MessageLabel.width > this._NameLabel.width - 30)
        {
            // The width is set under ClampContent, then shrink-to-fit is turned back on and the
            // same text is reassigned.
            string keepMessageText = this._MessageLabel.text;
            this._MessageLabel.overflowMethod = UILabel.Overflow.ClampContent;
            this._MessageLabel.width = Mathf.Max(10, this._NameLabel.width - 30);
            this._MessageLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            this._MessageLabel.text = keepMessageText;
        }

        this._MessageBgSprite.width = Mathf.Max(30, this._MessageLabel.width + 25);
    }

    public void SetWidth(int inWidth)
    {
        this._BackgroundSprite.width = inWidth;
    }

    private void HandlePhotoLoaded(Texture2D inTexture)
    {
        // A null texture from a failed load keeps whatever texture was there.
        if (inTexture != null)
        {
            this._Texture.mainTexture = inTexture;
        }
    }

    private void FriendClicked()
    {
        // Clicks do nothing while the cooldown runs.
        if (this._IsCheckable)
        {
            this.IsChecked = !this.IsChecked;
        }
    }
}
