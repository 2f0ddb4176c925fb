// Stand-in for the Unity engine, written for this project: the hierarchy (parent, children, siblings,
// Find) and positions composed parent to child from local position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentInternal;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentInternal == null ? m_LocalPosition : parentInternal.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentInternal == null ? m_LocalRotation : parentInternal.rotation * m_LocalRotation;
			set => m_LocalRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Scales multiply axis by axis here and rotations are ignored, while Unity derives
		/// lossyScale from the world matrix, so a rotated child of a parent with unequal axis
		/// scales gets other values there.
		/// </summary>
		public Vector3 lossyScale => parentInternal == null ? m_LocalScale : Vector3.Scale(parentInternal.lossyScale, m_LocalScale);

		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			var inParent = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return parentInternal == null ? inParent : parentInternal.TransformPoint(inParent);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var inParent = parentInternal == null ? p : parentInternal.InverseTransformPoint(p);
			return Vector3.Scale(Inverse(m_LocalScale), Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z);

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q; else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q; else rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);

		public Transform parent { get => parentInternal; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentInternal)) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent would make a transform its own ancestor."); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			var oldScene = root.gameObject.sceneData;
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = p;
			if (p != null) p.children.Add(this); else gameObject.sceneData = oldScene;
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				m_LocalScale = p == null ? ws : Vector3.Scale(ws, Inverse(p.lossyScale));
			}
			GameObject.RefreshTree(gameObject);
		}

		public Transform root => parentInternal == null ? this : parentInternal.root;
		public bool IsChildOf(Transform t) => t != null && (ReferenceEquals(this, t) || (parentInternal != null && parentInternal.IsChildOf(t)));
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		List<Transform> Siblings => parentInternal?.children;
		public void SetSiblingIndex(int index)
		{
			var s = Siblings;
			// A transform with no parent keeps its place here, while Unity moves it among the
			// scene's root objects.
			if (s == null) return;
			s.Remove(this);
			s.Insert(Math.Clamp(index, 0, s.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		// AddComponent<RectTransform> swaps the plain Transform for a RectTransform in place, as Unity does.
		internal static RectTransform Replace(Transform old)
		{
			var go = old.gameObject;
			var rt = (RectTransform)go.Attach(typeof(RectTransform));
			rt.m_LocalPosition = old.m_LocalPosition; rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
			rt.parentInternal = old.parentInternal;
			if (old.parentInternal != null) old.parentInternal.children[old.parentInternal.children.IndexOf(old)] = rt;
			foreach (var c in old.children) { c.parentInternal = rt; rt.children.Add(c); }
			old.children.Clear();
			old.Forget();
			return rt;
		}
	}
}
