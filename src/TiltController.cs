/*
 * Supplies a left-right tilt angle in radians. It can come from the accelerometer, from the
 * keyboard or from UDP packets, and all three write one cached angle. The lazily created singleton
 * owns an optional TiltControllerNetworking. That object is created in the editor when
 * CheatManager enables remote tilt, or whenever a target IP is set. TransmitTiltAngle sends the
 * cached angle, and ProcessAllPackets feeds received angles and finger state through
 * UpdateFromPacket.
 */
using UnityEngine;

public class TiltController
{
	private static TiltController _Instance = null;

	public static TiltController Instance 
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new TiltController();
			}
			return _Instance;
		}
	}
	
	private bool _IsGyroEnabled = false;
	public bool IsGyroEnabled
	{
		get
		{
			return _IsGyroEnabled;
		}
		set
		{
			// Enabling is attempted only on a device, or in the editor with remote tilt control
			// on; otherwise setting true leaves the flag unchanged.
			if (value == true)
			{
				if (Application.isEditor == false || CheatManager.Instance.ShouldEnableRemoteTiltControl)
				{
					Input.gyro.enabled = true;
					// Reading the flag back confirms the device accepted it; if not, the stored
					// flag stays false.
					if (Input.gyro.enabled == false)
					{
						_IsGyroEnabled = false;
						if (Application.isEditor == false)
						{
							Debug.LogError("********************************************************* Couldn't initialize gyro...");
						}
					}
					else
					{					
						Debug.Log("initialized gyro and has update rate of " + Input.gyro.updateInterval + " initial attitude of " + Input.gyro.attitude + " and initial gravity of " + Input.gyro.gravity);						
						_IsGyroEnabled = true;
					}
				}
			}
			else
			{
				Input.gyro.enabled = false;
				_IsGyroEnabled = false;
			}
		}
	}
	
	private bool _IsFingerDown = false;

	private bool _DidFingerJustGoDown = false;
	public bool DidFingerJustGoDown
	{
		get
		{
			// Reading this clears the flag, so each press is reported to only the first caller.
			bool result = _DidFingerJustGoDown;
			_DidFingerJustGoDown = false;
			return result;
		}
	}

	private float _TiltAngle;
	public float TiltAngle
	{
		get
		{
			// Recomputed from the accelerometer on every read, replacing any keyboard or packet
			// value in the cache.
			_TiltAngle = GetTiltAngleFromGyro();
			return _TiltAngle;
		}
	}
	
	private TiltControllerNetworking _TiltControllerNetworking = null;
	
	protected TiltController()
	{
		if (Application.isEditor && CheatManager.Instance.ShouldEnableRemoteTiltControl)
		{
			InitTiltControllerNetworkingIfNecessary();
		}
	}
	
	public void SetTargetIPAddress(string inTargetIPAddress)
	{
		InitTiltControllerNetworkingIfNecessary();
		// Creates the networking object first if needed, so a target can be set outside the editor
		// too.
		_TiltControllerNetworking.SetTargetIPAddress(inTargetIPAddress);
	}
	
	public void TransmitTiltAngle()
	{
		if (_TiltControllerNetworking != null)
		{
			// Sends whatever angle was cached last, whether from a TiltAngle read, keyboard input
			// or a packet.
			_TiltControllerNetworking.TransmitTiltAngle(_TiltAngle);
		}
	}
		
	protected void InitTiltControllerNetworkingIfNecessary()
	{
		if (_TiltControllerNetworking == null)
		{
			_TiltControllerNetworking = new TiltControllerNetworking();
		}
	}
		
	protected void HandleKeyboardInput()
	{
		bool isLeftPressed = Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A);
		bool isRightPressed = Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D);
		
		// Left alone gives +π/2, right alone gives -π/2, and both or neither give zero.
		if (isLeftPressed && isRightPressed == false)
		{
			_TiltAngle = Mathf.PI * 0.5f;
		}
		else if (isRightPressed && isLeftPressed == false)
		{
			_TiltAngle = -Mathf.PI * 0.5f;
		}
		else
		{
			_TiltAngle = 0.0f;
		}
	}
		
	protected float GetTiltAngleFromGyro()
	{
		Vector3 acceleration = Input.acceleration;
		// Length of the acceleration in the y-z plane, which pairs with x to give the sideways
		// lean. For example, acceleration (1, 0, -1) gives length 1 and angle -atan2(1, 1) = -π/4.
		float normalForTilt = Mathf.Sqrt(acceleration.y * acceleration.y + acceleration.z * acceleration.z);
		float tiltAngleFromGyro = -Mathf.Atan2(acceleration.x, normalForTilt);
		return tiltAngleFromGyro;		
	}
		
	protected void ProcessAllPackets()
	{
		if (_TiltControllerNetworking != null)
		{
			_TiltControllerNetworking.ProcessAllPackets(UpdateFromPacket);
		}
	}

	protected void UpdateFromPacket(float inTiltAngle, bool inIsFingerDown)
	{
		_TiltAngle = inTiltAngle;
		// Only a false-to-true change sets the just-down flag, so a finger held across several
		// packets is reported once.
		if (inIsFingerDown && !_IsFingerDown)
		{
			_DidFingerJustGoDown = true;
		}
		_IsFingerDown = inIsFingerDown;
	}
}
