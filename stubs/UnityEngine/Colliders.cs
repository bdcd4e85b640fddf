// Stand-in for the Unity engine (UnityEngine): colliders and the character controller. They keep their shape,
// which the frame loop's trigger contacts test (Physics); nothing blocks a move.
namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>Stand-in only: the shape in world space for the trigger contacts.</summary>
		internal virtual Physics.Shape WorldShape() { return Physics.Shape.Round(transform, Vector3.zero, Vector3.zero, 0f); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Physics.Shape WorldShape()
		{
			Physics.Shape shape = new Physics.Shape { C = transform.TransformPoint(center) };
			shape.A0 = transform.TransformPoint(center + new Vector3(size.x / 2f, 0f, 0f)) - shape.C;
			shape.A1 = transform.TransformPoint(center + new Vector3(0f, size.y / 2f, 0f)) - shape.C;
			shape.A2 = transform.TransformPoint(center + new Vector3(0f, 0f, size.z / 2f)) - shape.C;
			return shape;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Physics.Shape WorldShape() { return Physics.Shape.Round(transform, center, Vector3.zero, radius); }
	}

	/// <summary>Unity's default capsule: radius 0.5, height 2, upright about the object's position.</summary>
	public class CapsuleCollider : Collider
	{
		internal override Physics.Shape WorldShape() { return Physics.Shape.Round(transform, Vector3.zero, new Vector3(0f, 0.5f, 0f), 0.5f); }
	}

	/// <summary>Unity's default controller capsule: radius 0.5, height 2, upright about the object's position.</summary>
	public class CharacterController : Collider
	{
		public bool detectCollisions { get; set; } = true;

		/// <summary>Moves the transform by the whole motion: nothing blocks it.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			return CollisionFlags.None;
		}

		internal override Physics.Shape WorldShape() { return Physics.Shape.Round(transform, Vector3.zero, new Vector3(0f, 0.5f, 0f), 0.5f); }
	}

	/// <summary>What OnControllerColliderHit receives. Stand-in: creatable, so a test can build one and pass it to the handler.</summary>
	public class ControllerColliderHit
	{
		public Collider collider { get; set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}
}
