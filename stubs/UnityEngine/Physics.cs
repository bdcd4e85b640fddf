// Stand-in for the Unity engine (UnityEngine): physics queries. Rays hit nothing; OverlapSphere tests the
// enabled colliders of active objects by their positions.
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

		/// <summary>Nothing collides here, so there is nothing to ignore.</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
	}
}
