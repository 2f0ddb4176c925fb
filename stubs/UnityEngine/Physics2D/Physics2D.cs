// Stand-in for the Unity engine, written for this project: the 2D physics world. Every fixed step
// (Engine.FixedUpdated) it steps the bodies while autoSimulation is on; Simulate steps them by hand while
// it is off. Overlap queries return the enabled colliders on active objects, in a layer of the mask,
// whose world bounds reach the circle or box asked about (a circle collider by its own circle).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5; // every layer but "Ignore Raycast"

		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static bool autoSimulation { get; set; } = true;
		public static float defaultContactOffset { get; set; } = 0.01f;

		static Physics2D()
		{
			Engine.FixedUpdated += () => { if (autoSimulation) Step(Time.fixedDeltaTime); };
			Engine.Resetting += () =>
			{
				bodies.Clear(); colliders.Clear();
				gravity = new Vector2(0f, -9.81f); autoSimulation = true;
			};
		}

		// As in Unity, only allowed while automatic simulation is off; false (and nothing moves) otherwise.
		public static bool Simulate(float step)
		{
			if (autoSimulation)
			{
				Debug.LogWarning("Physics2D.Simulate can only be used when Physics2D.autoSimulation is false.");
				return false;
			}
			Step(step);
			return true;
		}

		static void Step(float dt)
		{
			bodies.RemoveAll(b => b.destroyed);
			foreach (var body in bodies.ToArray()) body.Step(dt);
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
			Query(layerMask, c => c is CircleCollider2D circle
				? Vector2.Distance(circle.bounds.center, point) <= radius + circle.bounds.extents.x
				: Vector2.Distance(c.bounds.ClosestPoint(point), point) <= radius);

		// The box is turned by angle (degrees) and tested by the box around it.
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
		{
			var area = new Bounds(point, Vector3.zero);
			var turn = Quaternion.Euler(0f, 0f, angle);
			for (int sx = -1; sx <= 1; sx += 2)
				for (int sy = -1; sy <= 1; sy += 2)
					area.Encapsulate((Vector3)point + turn * new Vector3(sx * size.x / 2f, sy * size.y / 2f, 0f));
			return Query(layerMask, c =>
			{
				var b = c.bounds;
				return b.min.x <= area.max.x && b.max.x >= area.min.x && b.min.y <= area.max.y && b.max.y >= area.min.y;
			});
		}

		static Collider2D[] Query(int layerMask, Func<Collider2D, bool> touches)
		{
			colliders.RemoveAll(c => c.destroyed);
			return colliders.FindAll(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0 && touches(c)).ToArray();
		}
	}
}
