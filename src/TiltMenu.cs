/*
 * Menu that shows the live tilt angle and, outside the editor, sends it at a user-set rate. The
 * address and rate persist in PlayerPrefs, and they take effect when OnSetIPAddress runs.
 */
using UnityEngine;

public class TiltMenu : BaseMenu
{
	[SerializeField]
	private UILabel	_TiltLabel;
	
	[SerializeField]
	private UIInput	_IPInput;

	[SerializeField]
	private UIInput	_FrequenceInput;
	
	private float 	_TimeBetweenTransmissions;

	private float 	_TimeUntilNextTransmission;

	private void Start()
	{
		string frequenceInput = PlayerPrefs.GetString("_FrequenceInput");
		if (!string.IsNullOrEmpty(frequenceInput))
		{
			_FrequenceInput.value = frequenceInput;
		}
		
		string ipInput = PlayerPrefs.GetString("_IPInput");
		if (!string.IsNullOrEmpty(ipInput))
		{
			_IPInput.value = ipInput;
		}
	}
	
	public override void Update()
	{
		_TiltLabel.text = TiltController.Instance.TiltAngle.ToString();

		if (!Application.isEditor)
		{
			UpdateTransmissions();
		}

		base.Update();
	}

	private void UpdateTransmissions()
	{
		_TimeUntilNextTransmission -= Time.deltaTime;
		// Adding rather than resetting keeps the leftover time, so the average rate holds despite
		// frame jitter. Until an interval is set it is zero, so a send happens every frame.
		if (_TimeUntilNextTransmission <= 0.0f)
		{
			TiltController.Instance.TransmitTiltAngle();
			_TimeUntilNextTransmission += Mathf.Max(_TimeBetweenTransmissions, 0.0f);
		}
	}

	public void OnBack()
	{
		if( IsTransitioning == false )
		{
			MenuManager.Instance.PopMenu( MenuTransitionType.ScrollOffToRight, true );
			MenuManager.Instance.ReenableCamera();
		}
	}
	
	public void OnSetIPAddress()
	{
		TiltController.Instance.SetTargetIPAddress( _IPInput.value );
		
		float transmissionsPerSecond;
		
		if (!float.TryParse(_FrequenceInput.value, out transmissionsPerSecond))
		{
			// An unparsable rate falls back to 30 per second, about 33 ms between sends. A rate of
			// 0 parses but yields an infinite interval, so sending stops.
			_FrequenceInput.value = "30";
			transmissionsPerSecond = 30.0f;
		}
		
		PlayerPrefs.SetString("_IPInput", _IPInput.value);
		PlayerPrefs.SetString("_FrequenceInput", _FrequenceInput.value);
		PlayerPrefs.Save();
		
		_TimeBetweenTransmissions = 1.0f / transmissionsPerSecond;
		_TimeUntilNextTransmission = _TimeBetweenTransmissions;
	}
}
