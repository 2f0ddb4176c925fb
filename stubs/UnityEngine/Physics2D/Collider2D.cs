// Stand-in for the Unity engine, written for this project: 2D colliders keep their shape and settings,
// and report world bounds (the box around their shape, moved, turned and scaled by the transform) that the
// Physics2D overlap queries test. No contacts are found or solved.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Collider2D() { Physics2D.colliders.Add(this); }

		public bool isTrigger { get; set; }
		public bool usedByEffector { get; set; }
		public Vector2 offset { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

		// Empty for a collider that is disabled or on an inactive object, as in Unity.
		public Bounds bounds
		{
			get
			{
				if (!isActiveAndEnabled) return new Bounds();
				var corners = LocalPoints();
				if (corners.Count == 0) return new Bounds(transform.position, Vector3.zero);
				var b = new Bounds(transform.TransformPoint(corners[0] + offset), Vector3.zero);
				foreach (var p in corners) b.Encapsulate(transform.TransformPoint(p + offset));
				var scale = transform.lossyScale;
				b.Expand(2f * Margin * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)));
				return b;
			}
		}

		// The shape's points before the offset, and how far the shape reaches past them.
		internal virtual List<Vector2> LocalPoints() => new List<Vector2>();
		internal virtual float Margin => 0f;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override List<Vector2> LocalPoints()
		{
			var h = size / 2f;
			return new List<Vector2> { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override List<Vector2> LocalPoints() => new List<Vector2> { Vector2.zero };
		internal override float Margin => radius;
	}

	public class EdgeCollider2D : Collider2D
	{
		Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public float edgeRadius { get; set; }
		public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = (Vector2[])value.Clone(); }

		internal override List<Vector2> LocalPoints() => new List<Vector2>(m_Points);
		internal override float Margin => edgeRadius;
	}

	public class PolygonCollider2D : Collider2D
	{
		readonly List<Vector2[]> paths = new List<Vector2[]> { new Vector2[0] };

		// Path 0 exists from the start; any other index is out of range.
		public void SetPath(int index, Vector2[] points) => paths[index] = (Vector2[])points.Clone();

		internal override List<Vector2> LocalPoints()
		{
			var all = new List<Vector2>();
			foreach (var p in paths) all.AddRange(p);
			return all;
		}
	}
}
