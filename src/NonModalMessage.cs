/*
 * Shows a label that grows from zero over _ScaleInTime and then pulses around full size. It
 * deactivates itself once elapsed RealTime reaches the duration.
 */
using UnityEngine;

public class NonModalMessage : MonoBehaviour
{
    [SerializeField]
    UILabel _Label;
	[SerializeField]
	float _ScaleInTime = 0.25f;
	[SerializeField]
	float _PulseFrequency = 10f;
	[SerializeField]
	float _PulseAmplitude = 0.1f;

	Transform _Transform;
    float _TimeSoFar;
    float _Duration;

	void Awake() 
	{
		_Transform = transform;
	}

	public void ShowMessage(string inMessage, float inDuration)
	{
		gameObject.SetActive(true);
		
        _Label.text = inMessage;
        _TimeSoFar = 0.0f;
        _Duration = inDuration;
		
		_Transform.localScale = new Vector3(0f, 0f, 1f);
	}

	void Update() 
	{
		_TimeSoFar += RealTime.deltaTime;

		float scale = 1f;
		if (_TimeSoFar < _ScaleInTime)
		{
			// Example: with a 0.25-second scale-in, at 0.1 seconds the scale is 1 − 0.15 / 0.25 =
			// 0.4.
			scale = 1f - (_ScaleInTime - _TimeSoFar) / _ScaleInTime;
		}
		else
		{
			float timeSoFar = _TimeSoFar - _ScaleInTime;
			// With amplitude 0.1 the scale swings between 0.9 and 1.1.
			scale = _PulseAmplitude * Mathf.Sin(timeSoFar * _PulseFrequency) + 1f;
		}
		
		_Transform.localScale = new Vector3(scale, scale, 1f);

		if (_TimeSoFar >= _Duration)
		{
			HideMessage();
		}
	}

    /// <summary>
    /// Counts from now, so the message hides inSeconds after the call whatever the original
    /// duration.
    /// </summary>
    public void HideAfter(float inSeconds)
    {
        _Duration = _TimeSoFar + inSeconds;
    }

	void HideMessage()
	{
		gameObject.SetActive(false);
	}
}
