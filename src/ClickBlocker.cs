/*
 * An overlay placed under a given parent while a purchase or video ad is pending. It subscribes to
 * the matching completion event and destroys itself when that event fires; OnDestroy unsubscribes
 * using the same reason.
 */
using UnityEngine;

public class ClickBlocker : MonoBehaviour
{
	public enum Reason
	{
		Video,
		Purchase,
	}

	[SerializeField]
	UILabel _Label;

	Reason _Reason;

    public void Init(Transform inParent, Reason inReason)
    {
		Transform localTransform = this.transform;
		localTransform.parent = inParent;
		localTransform.localPosition = Vector3.zero;
		localTransform.localScale = Vector3.one;

		_Reason = inReason;
		switch(_Reason)
		{
		case Reason.Purchase:
			_Label.text = LM.Localize("Purchasing");
			PlatformServices.Instance.IAPManager.OnIAPComplete += HandleIAPComplete;
			break;
		case Reason.Video:
			_Label.text = LM.Localize("Loading");
			PlatformServices.Instance.Ads.OnVideoWatchComplete += HandleVideoWatchComplete;
			if (TuningVariables.Instance.VideoAdResultTimeout > 0) 
			{
				// Hide is invoked by name, so a positive timeout removes the blocker even if no
				// result arrives.
				Invoke("Hide", TuningVariables.Instance.VideoAdResultTimeout);
			}
			break;
		}
        if (LocalizationManager.Instance.IsAsian) 
        {
            AdjustForAsian ();
        }
	}

    void AdjustForAsian()
    {
        SharedUI.Instance.AdjustUILabelForAsian (_Label, 0.7f);
    }

	public void Hide()
	{
		Destroy (this.gameObject);
	}

	public void OnDestroy()
	{
		// This relies on _Reason still holding the value set in Init, so the matching handler is
		// unsubscribed.
		switch(_Reason)
		{
		case Reason.Purchase:
			PlatformServices.Instance.IAPManager.OnIAPComplete -= HandleIAPComplete;
			break;
		case Reason.Video:
			PlatformServices.Instance.Ads.OnVideoWatchComplete -= HandleVideoWatchComplete;
			break;
		}
	}

	protected void HandleIAPComplete(IAPManager.Error inError)
	{
		Hide();
	}

	protected void HandleVideoWatchComplete(Ads.Error inError)
	{
		Hide();
	}
}
