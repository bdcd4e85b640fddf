// Stand-in for the Unity engine (UnityEngine): keyboard, mouse, touch, tilt and gyro input.
// Nothing is pressed by default; a test or the host sets the state with the stand-in-only setters
// (SetKey, SetMouseButton, SetTouches, and the settable mousePosition/acceleration/gyro fields).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
		public Vector3 gravity { get; set; } = new Vector3(0f, -1f, 0f);
		public float updateInterval { get; set; } = 1f / 60f;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _Held = new HashSet<KeyCode>(), _Down = new HashSet<KeyCode>(), _Up = new HashSet<KeyCode>();
		static Touch[] _Touches = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		/// Device tilt; lying flat, screen up.
		public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
		public static Gyroscope gyro { get; } = new Gyroscope();

		public static bool GetKey(KeyCode key) => _Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => _Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => _Up.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		public static int touchCount => _Touches.Length;
		public static Touch GetTouch(int index) => _Touches[index];

		/// Stand-in only: presses (true) or releases (false) a key; GetKeyDown/GetKeyUp report the change
		/// until the end of the frame.
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) { if (_Held.Add(key)) _Down.Add(key); }
			else if (_Held.Remove(key)) _Up.Add(key);
		}

		/// Stand-in only: presses or releases mouse button 0, 1 or 2, as SetKey.
		public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

		/// Stand-in only: the fingers now on the screen (none lifts them all). As Unity does on a device
		/// (Input.simulateMouseWithTouches, on by default), the first finger also drives mouse button 0 and
		/// the mouse position.
		public static void SetTouches(params Touch[] touches)
		{
			_Touches = touches ?? new Touch[0];
			if (_Touches.Length > 0) mousePosition = _Touches[0].position;
			SetMouseButton(0, _Touches.Length > 0);
		}

		/// Stand-in only: called by the frame loop at the end of each frame; clears the "this frame"
		/// key and button changes (held keys stay held).
		public static void EndFrame() { _Down.Clear(); _Up.Clear(); }

		/// Stand-in only: back to nothing pressed, no touches, default tilt and gyro (for tests).
		public static void Reset()
		{
			_Held.Clear(); EndFrame(); _Touches = new Touch[0];
			mousePosition = Vector3.zero; acceleration = new Vector3(0f, 0f, -1f);
			gyro.enabled = false; gyro.attitude = Quaternion.identity; gyro.gravity = new Vector3(0f, -1f, 0f);
		}
	}
}
