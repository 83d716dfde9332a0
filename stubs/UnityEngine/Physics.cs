// Stand-in for the engine: colliders and bodies. No physics is simulated; the host sends
// trigger messages as the engine would.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
	}

	public sealed class CapsuleCollider : Collider { }

	/// <summary>SimpleMove moves by speed times the frame's delta time, ignoring y.</summary>
	public sealed class CharacterController : Collider
	{
		public bool SimpleMove(Vector3 speed)
		{
			transform.position += new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
			return true;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
	}
}
