// Stand-in for the Unity engine (UnityEngine): physics queries and trigger contacts. Rays hit nothing;
// OverlapSphere tests the enabled colliders of active objects by their positions; each frame step sends
// OnTriggerEnter/OnTriggerExit to the objects whose colliders start or stop overlapping.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>Hits nothing.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		/// <summary>
		/// The enabled colliders on active objects whose position is within radius of the point; a sphere collider
		/// counts from its centre and adds its own radius.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
				float reach = radius;
				Vector3 at = c.transform.position;
				SphereCollider sphere = c as SphereCollider;
				if (sphere != null) { reach += sphere.radius; at = c.transform.TransformPoint(sphere.center); }
				if ((at - position).sqrMagnitude <= reach * reach) result.Add(c);
			}
			return result.ToArray();
		}

		/// <summary>Trigger contacts are not filtered here, so there is nothing to ignore.</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }

		/// <summary>
		/// A collider's shape in world space: a box (three half axes about the centre, no radius), or a segment
		/// (centre plus or minus A0) swept by a radius: a sphere, a capsule or a character controller.
		/// </summary>
		internal struct Shape
		{
			internal Vector3 C, A0, A1, A2;
			internal float R;

			internal static Shape Round(Transform inTransform, Vector3 inCenter, Vector3 inHalfSegment, float inRadius)
			{
				Vector3 s = inTransform.lossyScale;
				Shape shape = new Shape { C = inTransform.TransformPoint(inCenter) };
				shape.A0 = inTransform.TransformPoint(inCenter + inHalfSegment) - shape.C;
				shape.R = inRadius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return shape;
			}

			/// <summary>The radius of a sphere about C that holds the whole shape.</summary>
			internal float Reach => A0.magnitude + A1.magnitude + A2.magnitude + R;

			/// <summary>The shape's farthest point in the direction.</summary>
			internal Vector3 Support(Vector3 d)
			{
				return C + Toward(d, A0) + Toward(d, A1) + Toward(d, A2) + d.normalized * R;
			}

			static Vector3 Toward(Vector3 d, Vector3 a) { return Vector3.Dot(d, a) >= 0f ? a : -a; }
		}

		static HashSet<(Collider, Collider)> _Touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// The frame loop's contact pass: each pair of enabled colliders of two different active objects that now
		/// overlap and did not at the last pass gets OnTriggerEnter, each object hearing the other's collider; a
		/// pair that has parted gets OnTriggerExit on the objects that are still active.
		/// </summary>
		internal static void RaiseTriggerContacts()
		{
			List<Collider> colliders = new List<Collider>();
			List<Shape> shapes = new List<Shape>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled) continue;
				colliders.Add(c);
				shapes.Add(c.WorldShape());
			}
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if ((object)colliders[i].gameObject != colliders[j].gameObject && Overlap(shapes[i], shapes[j]))
						touching.Add((colliders[i], colliders[j]));
			foreach ((Collider a, Collider b) in touching)
				if (!_Touching.Contains((a, b))) Contact("OnTriggerEnter", a, b);
			foreach ((Collider a, Collider b) in _Touching)
				if (!touching.Contains((a, b))) Contact("OnTriggerExit", a, b);
			_Touching = touching;
		}

		static void Contact(string inMessage, Collider a, Collider b)
		{
			if (a && a.gameObject.activeInHierarchy) Lifecycle.Send(a.gameObject, inMessage, b);
			if (b && b.gameObject.activeInHierarchy) Lifecycle.Send(b.gameObject, inMessage, a);
		}

		internal static void ResetContacts() { _Touching.Clear(); }

		/// <summary>
		/// Whether two shapes overlap: GJK, looking for a simplex of points of the difference a - b that holds the
		/// origin.
		/// </summary>
		internal static bool Overlap(Shape a, Shape b)
		{
			Vector3 d = b.C - a.C;
			float reach = a.Reach + b.Reach;
			if (d.sqrMagnitude > reach * reach) return false;
			if (d.sqrMagnitude < 1e-10f) return true;
			List<Vector3> simplex = new List<Vector3> { a.Support(d) - b.Support(-d) };
			d = -simplex[0];
			for (int i = 0; i < 64; i++)
			{
				if (d.sqrMagnitude < 1e-12f) return true;
				Vector3 p = a.Support(d) - b.Support(-d);
				if (Vector3.Dot(p, d) <= 0f) return false;
				simplex.Insert(0, p);
				if (ContainsOrigin(simplex, ref d)) return true;
			}
			return true;
		}

		/// <summary>Keeps the part of the simplex (newest point first) nearest the origin and the direction to look in next.</summary>
		static bool ContainsOrigin(List<Vector3> s, ref Vector3 d)
		{
			Vector3 a = s[0], ao = -a;
			if (s.Count == 2) return Line(s, a, s[1], ref d);
			Vector3 ab = s[1] - a, ac = s[2] - a;
			if (s.Count == 3) return Triangle(s, a, s[1], s[2], ref d);
			Vector3 ad = s[3] - a;
			if (Vector3.Dot(Vector3.Cross(ab, ac), ao) > 0f) return Triangle(s, a, s[1], s[2], ref d);
			if (Vector3.Dot(Vector3.Cross(ac, ad), ao) > 0f) return Triangle(s, a, s[2], s[3], ref d);
			if (Vector3.Dot(Vector3.Cross(ad, ab), ao) > 0f) return Triangle(s, a, s[3], s[1], ref d);
			return true;
		}

		static bool Line(List<Vector3> s, Vector3 a, Vector3 b, ref Vector3 d)
		{
			Vector3 ab = b - a, ao = -a;
			s.Clear();
			s.Add(a);
			if (Vector3.Dot(ab, ao) > 0f) { s.Add(b); d = Vector3.Cross(Vector3.Cross(ab, ao), ab); }
			else d = ao;
			return false;
		}

		static bool Triangle(List<Vector3> s, Vector3 a, Vector3 b, Vector3 c, ref Vector3 d)
		{
			Vector3 ab = b - a, ac = c - a, ao = -a, abc = Vector3.Cross(ab, ac);
			if (Vector3.Dot(Vector3.Cross(abc, ac), ao) > 0f)
			{
				if (Vector3.Dot(ac, ao) <= 0f) return Line(s, a, b, ref d);
				s.Clear();
				s.Add(a);
				s.Add(c);
				d = Vector3.Cross(Vector3.Cross(ac, ao), ac);
				return false;
			}
			if (Vector3.Dot(Vector3.Cross(ab, abc), ao) > 0f) return Line(s, a, b, ref d);
			s.Clear();
			s.Add(a);
			if (Vector3.Dot(abc, ao) > 0f) { s.Add(b); s.Add(c); d = abc; }
			else { s.Add(c); s.Add(b); d = -abc; }
			return false;
		}
	}
}
