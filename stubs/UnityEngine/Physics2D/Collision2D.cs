// Stand-in for the Unity engine, written for this project: what a 2D collision reports. Contacts are
// not solved here, so the engine makes none; a caller standing in for the solver (a test) reports one.
namespace UnityEngine
{
	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
	}

	public class Collision2D
	{
		internal ContactPoint2D[] contacts = new ContactPoint2D[0];

		// One contact with the other party, as the solver would report it to the receiving object.
		public Collision2D(Collider2D collider, Vector2 point, Vector2 normal, Vector2 relativeVelocity)
		{
			this.collider = collider;
			contacts = new[] { new ContactPoint2D { point = point, normal = normal, relativeVelocity = relativeVelocity } };
		}

		// The other party: its collider and object.
		public Collider2D collider { get; internal set; }
		public GameObject gameObject => collider == null ? null : collider.gameObject;
		// False when an effector (e.g. a one-way platform) let the bodies pass.
		public bool enabled { get; internal set; } = true;
		public ContactPoint2D GetContact(int index) => contacts[index];
	}
}
