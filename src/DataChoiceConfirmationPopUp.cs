/*
 * Confirmation popup for a save-data choice. Init shows a read-only summary of the chosen data in
 * place of a placeholder, stores the confirm action and slides the panel in from the right. Cancel
 * just slides out. Confirm runs the action first and then slides out, and the object is destroyed
 * when the exit tween ends.
 */
using System;
using UnityEngine;

public class DataChoiceConfirmationPopUp : MonoBehaviour
{
    [SerializeField]
    private UIWidgetReplacer _ElementReplacer;
    [SerializeField]
    private UISprite _BackgroundSprite;
    [SerializeField]
    private UISprite _BlackOutSprite;

    private Action _HandleConfirmation;

    public void Init(
        PersistentPlayerData inSaveData,
        Action inHandleConfirmation)
    {
        this._HandleConfirmation = inHandleConfirmation;

        // The summary element gets no choice button, so it cannot trigger another choice itself.
        DataChoiceElement element = this._ElementReplacer.ReplaceAndNuke().GetComponent<DataChoiceElement>();
        element.InitWithoutButton(inSaveData);

        this.SlideIn();
    }

    public void HandleCancelButton()
    {
        this.SlideOut();
    }

    public void HandleConfirmButton()
    {
        // Runs the stored action before sliding out; Init has to supply a non-null action.
        this._HandleConfirmation();
        this.SlideOut();
    }

    private void SlideIn()
    {
        TweenPosition tweenPosition = UITweener.Begin<TweenPosition>(this._BackgroundSprite.gameObject, 0.25f);
        tweenPosition.to = tweenPosition.value;
        tweenPosition.from = new Vector3(640f, tweenPosition.value.y, tweenPosition.value.z);
        tweenPosition.method = UITweener.Method.EaseIn;

        TweenAlpha tweenAlpha = UITweener.Begin<TweenAlpha>(this._BlackOutSprite.gameObject, 0.25f);
        tweenAlpha.to = tweenAlpha.value;
        tweenAlpha.from = 0f;
        tweenAlpha.method = UITweener.Method.EaseIn;

        SharedUI.Instance.EnsureLoaded();
        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);
    }

    private void SlideOut()
    {
        TweenPosition tweenPosition = UITweener.Begin<TweenPosition>(this._BackgroundSprite.gameObject, 0.25f);
        tweenPosition.from = tweenPosition.value;
        // Exits to x = -640, the opposite side from where SlideIn enters at 640.
        tweenPosition.to = new Vector3(-640f, tweenPosition.value.y, tweenPosition.value.z);
        tweenPosition.method = UITweener.Method.EaseIn;
        // Destroys the popup once the move ends.
        tweenPosition.onFinished.Add(new EventDelegate(() =>
        {
            GameObject.Destroy(this.gameObject);
        }));

        TweenAlpha tweenAlpha = UITweener.Begin<TweenAlpha>(this._BlackOutSprite.gameObject, 0.25f);
        tweenAlpha.to = 0;
        tweenAlpha.from = tweenAlpha.value;
        tweenAlpha.method = UITweener.Method.EaseIn;

        UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
    }
}
