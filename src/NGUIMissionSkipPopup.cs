/*
 * Asks the player to confirm paying hard currency to skip a mission. Init fills in the labels,
 * shows the balance, slides the panel in and subscribes to bank changes so the balance stays
 * current, and OnDestroy removes that subscription. TrySkipMission deducts the cost, tells
 * MissionEventHandler, logs analytics, reports true and slides out, or asks SharedUI for a
 * buy-currency popup when funds are short. Close reports false, and SlideOut destroys the object
 * once its tween ends.
 */
using UnityEngine;

public class NGUIMissionSkipPopup : MonoBehaviour
{
	[SerializeField] private UILabel _CurrentBlingonite;
	[SerializeField] private UILabel _SkipCost;
	[SerializeField] private UILabel _MissionDescription;
	[SerializeField] private UITexture _MissionIcon;
	[SerializeField] private UIBuyCurrencyPopup _BuyCurrencyPopUpPrefab;
	[SerializeField] private UISprite _Background;
	[SerializeField] private UISprite _BlackOutSprite;

	private Mission _Mission;
	private System.Action<bool> _OnClosed;

	public void Init(Mission inMission, System.Action<bool> inOnClosed)
	{
		_Mission = inMission;
		_OnClosed = inOnClosed;

		// The array has ten slots, so a mission with more than ten objectives would throw here.
		object[] goalArray = new object[10];
		for (int i = 0; i < inMission.ObjectiveList.Count; i++)
		{
			goalArray[i] = inMission.ObjectiveList[i].Goal;
		}

		_MissionDescription.text = string.Format(LM.Localize(inMission.Description), goalArray);
		_MissionIcon.mainTexture = inMission.Icon;

		_SkipCost.text = inMission.Cost.ToString();

		UpdateCurrencyDisplay();
		SlideIn();

		// The subscription starts after the first display update and is removed only in OnDestroy.
		PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange += UpdateCurrencyDisplay;
	}

	private void OnDestroy()
	{
		PersistentPlayerData.Instance.PlayerBank.OnCurrencyChange -= UpdateCurrencyDisplay;
	}

	private void HandleIAPComplete(IAPManager.Error inError)
	{
	}

	private void UpdateCurrencyDisplay()
	{
		_CurrentBlingonite.text = PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Hard).ToString();
	}

	public void ShowBuyCurrencyPopUp()
	{
		UIBuyCurrencyPopup popup = Instantiate(_BuyCurrencyPopUpPrefab) as UIBuyCurrencyPopup;
		Vector3 startPos = popup.gameObject.transform.localPosition;
		popup.gameObject.transform.parent = transform.parent;
		popup.gameObject.transform.localScale = Vector3.one;
		popup.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, startPos.z);

		popup.Init(CurrencyType.Hard, null);
	}

	public void TrySkipMission()
	{
		// An equal balance is enough, so a balance of 10 against a cost of 10 succeeds and leaves
		// 0.
		if (PersistentPlayerData.Instance.PlayerBank.GetCurrentValue(CurrencyType.Hard) >= _Mission.Cost)
		{
			PersistentPlayerData.Instance.PlayerBank.AddCurrency(CurrencyType.Hard, -_Mission.Cost);
			MissionEventHandler.Instance.SkipMission(_Mission);
			Analytics.Instance.SendEvent("Skipped Mission", "Level", PersistentPlayerData.Instance.PlayerLevelNum, "ID", _Mission.ID);

			// The callback runs before SlideOut, so the row redraws while this popup is still
			// animating away.
			if (_OnClosed != null)
				_OnClosed(true);

			SlideOut();
		}
		else
			SharedUI.Instance.ShowBuyCurrencyPopupIfAllowed(CurrencyType.Hard, transform.parent);
	}

	public void Close()
	{
		if (_OnClosed != null)
			_OnClosed(false);

		SlideOut();
	}

	private void SlideIn()
	{
		TweenPosition tweenPos = UITweener.Begin<TweenPosition>(_Background.gameObject, 0.25f);
		// The panel ends at its current position and starts 640 units to the right.
		tweenPos.to = tweenPos.value;
		tweenPos.from = new Vector3(640.0f, tweenPos.value.y, tweenPos.value.z);
		tweenPos.method = UITweener.Method.EaseIn;

		TweenAlpha tweenAlpha = UITweener.Begin<TweenAlpha>(_BlackOutSprite.gameObject, 0.25f);
		tweenAlpha.to = tweenAlpha.value;
		tweenAlpha.from = 0.0f;
		tweenAlpha.method = UITweener.Method.EaseIn;

		// SlideOut reads PopUpSlideOutClip without calling EnsureLoaded, so it depends on this
		// call having run.
		SharedUI.Instance.EnsureLoaded();
		UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideInClip);
	}

	private void SlideOut()
	{
		TweenPosition tweenPos = UITweener.Begin<TweenPosition>(_Background.gameObject, 0.25f);
		tweenPos.from = tweenPos.value;
		tweenPos.to = new Vector3(-640.0f, tweenPos.value.y, tweenPos.value.z);
		tweenPos.method = UITweener.Method.EaseIn;
		// Destroying the object here triggers OnDestroy, which removes the currency subscription.
		tweenPos.onFinished.Add(new EventDelegate(() =>
		{
			Destroy(gameObject);
		}));

		TweenAlpha tweenAlpha = UITweener.Begin<TweenAlpha>(_BlackOutSprite.gameObject, 0.25f);
		tweenAlpha.to = 0.0f;
		tweenAlpha.from = tweenAlpha.value;
		tweenAlpha.method = UITweener.Method.EaseIn;

		UIAudioManager.Instance.PlayUIAudio(SharedUI.Instance.PopUpSlideOutClip);
	}

}
