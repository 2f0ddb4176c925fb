// Stand-in for the Unity engine, written for this project: 2D effectors and physics materials keep the
// settings the game gives them; with no contact solving they act on nothing.
namespace UnityEngine
{
	public class Effector2D : Behaviour
	{
		public bool useColliderMask { get; set; } = true;
	}

	public class PlatformEffector2D : Effector2D
	{
		public bool useOneWay { get; set; } = true;
		public float surfaceArc { get; set; } = 180f;
		public float sideArc { get; set; } = 1f;
	}

	public class BuoyancyEffector2D : Effector2D
	{
		public float density { get; set; } = 2f;
	}

	public class PhysicsMaterial2D : Object
	{
	}
}
