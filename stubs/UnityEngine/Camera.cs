// Stand-in for the Unity engine (UnityEngine): Camera and Light. They keep their settings and draw nothing; the camera's
// point conversions are a real plain projection from its transform, its settings and the screen (or target texture) size.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float _Aspect = -1;

		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; } = -1;
		/// <summary>Viewport rect in 0..1 of the screen or target texture.</summary>
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;

		/// <summary>Width over height; follows the pixel rect until set.</summary>
		public float aspect
		{
			get { Rect p = PixelRect; return _Aspect > 0 ? _Aspect : (p.height > 0 ? p.width / p.height : 1); }
			set { _Aspect = value; }
		}

		/// <summary>The first enabled camera tagged "MainCamera" on an active GameObject, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
						return cam;
				}
				return null;
			}
		}

		/// <summary>Draws nothing.</summary>
		public void Render() { }

		Rect PixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight(float inDepth) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * inDepth;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeight(local.z);
			if (halfH == 0) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(0.5f + local.x / (halfH * aspect) * 0.5f, 0.5f + local.y / halfH * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2 * halfH * aspect, (position.y - 0.5f) * 2 * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = PixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewport(position));

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1));
			return new Ray(near, far - near);
		}

		Vector3 ScreenToViewport(Vector3 position)
		{
			Rect p = PixelRect;
			return new Vector3(p.width != 0 ? (position.x - p.x) / p.width : 0, p.height != 0 ? (position.y - p.y) / p.height : 0, position.z);
		}
	}

	public class Light : Behaviour
	{
		public int cullingMask { get; set; } = -1;
	}
}
