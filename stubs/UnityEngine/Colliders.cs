// Stand-in for the Unity engine (UnityEngine): colliders and the character controller. They keep their shape;
// no collision is simulated (a test calls the game's hit handlers as the engine would).
namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider { }

	public class CharacterController : Collider
	{
		public bool detectCollisions { get; set; } = true;

		/// <summary>Moves the transform by the whole motion: nothing blocks it.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			return CollisionFlags.None;
		}
	}

	/// <summary>What OnControllerColliderHit receives. Stand-in: creatable, so a test can build one and pass it to the handler.</summary>
	public class ControllerColliderHit
	{
		public Collider collider { get; set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}
}
