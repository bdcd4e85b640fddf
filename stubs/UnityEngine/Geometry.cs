// Stand-in for the Unity engine (UnityEngine): rays, planes, ray hits and axis-aligned bounds.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Ray, Plane, RaycastHit and Bounds follow Unity's formulas; RaycastHit differs, as noted at
	/// its collider.
	/// </summary>
	public struct Ray
	{
		Vector3 _Origin, _Direction;

		public Ray(Vector3 origin, Vector3 direction) { _Origin = origin; _Direction = direction.normalized; }

		public Vector3 origin { get { return _Origin; } set { _Origin = value; } }
		public Vector3 direction { get { return _Direction; } set { _Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) => _Origin + _Direction * distance;
		public override string ToString() => "Origin: " + _Origin + ", Dir: " + _Direction;
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
		public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }

		/// True when the ray meets the plane in front of its origin; enter is the distance along the ray
		/// (negative when the plane is behind, 0 when the ray is parallel).
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, normal);
			float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
			if (Math.Abs(along) < 1e-6f) { enter = 0f; return false; }
			enter = toPlane / along;
			return enter > 0f;
		}
	}

	public struct RaycastHit
	{
		/// <summary>
		/// In Unity, collider is read-only and filled in by the physics query, but here any code
		/// can set it. Unity's other hit members, such as transform, rigidbody and triangleIndex,
		/// are absent.
		/// </summary>
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public struct Bounds
	{
		Vector3 _Center, _Extents;

		public Bounds(Vector3 center, Vector3 size) { _Center = center; _Extents = size * 0.5f; }

		public Vector3 center { get { return _Center; } set { _Center = value; } }
		public Vector3 size { get { return _Extents * 2f; } set { _Extents = value * 0.5f; } }
		public Vector3 min { get { return _Center - _Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return _Center + _Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) { _Extents = (max - min) * 0.5f; _Center = min + _Extents; }
		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
		public void Encapsulate(Vector3 p)
		{
			Vector3 a = min, b = max;
			SetMinMax(new Vector3(Math.Min(a.x, p.x), Math.Min(a.y, p.y), Math.Min(a.z, p.z)),
				new Vector3(Math.Max(b.x, p.x), Math.Max(b.y, p.y), Math.Max(b.z, p.z)));
		}
		public override string ToString() => "Center: " + _Center + ", Extents: " + _Extents;
	}
}
