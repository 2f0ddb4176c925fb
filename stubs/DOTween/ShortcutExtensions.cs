// Stand-in for DOTween, written for this project: the shortcut tweens the game starts on transforms.
// Each tweens one property from its value when the tween starts; its object is the tween's target, so
// a destroyed object kills the tween. The snapping arguments are taken and not used (the game passes
// false).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		internal static TweenerCore<float, float, FloatOptions> Float(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
			=> DOTween.Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Mathf.LerpUnclamped), target);

		internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
			=> DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3.LerpUnclamped), target);

		// Up and down numJumps times (at least once) on the way, jumpPower high.
		internal static float JumpArc(float t, float jumpPower, int numJumps)
		{
			float f = t * Mathf.Max(1, numJumps);
			f -= Mathf.Floor(f);
			return jumpPower * 4f * f * (1f - f);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
			=> target.DOScale(new Vector3(endValue, endValue, endValue), duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
			=> Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> Vector(target, () => target.position, v => target.position = v, endValue, duration);

		public static TweenerCore<float, float, FloatOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
			=> Float(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration);

		public static TweenerCore<float, float, FloatOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
			=> Float(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

		public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
			=> Float(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);

		public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
			=> Float(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

		public static TweenerCore<Vector3, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> Rotate(target, false, endValue, duration, mode);

		public static TweenerCore<Vector3, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> Rotate(target, true, endValue, duration, mode);

		// Turns through euler angles: Fast the short way to the end angles, FastBeyond360 to the end
		// angles as written (whole turns included), LocalAxisAdd by the angles given.
		static TweenerCore<Vector3, Vector3, QuaternionOptions> Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
		{
			var tween = DOTween.Add(new TweenerCore<Vector3, Vector3, QuaternionOptions>(
				() => local ? target.localEulerAngles : target.eulerAngles,
				v => { if (local) target.localEulerAngles = v; else target.eulerAngles = v; },
				endValue, duration, Vector3.LerpUnclamped), target);
			tween.endFromStart = start =>
				mode == RotateMode.LocalAxisAdd ? start + endValue :
				mode == RotateMode.FastBeyond360 ? endValue :
				start + new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
			return tween;
		}

		/// <summary>
		/// DOTween's DOJump returns a Sequence, but this one returns a single tweener whose curve
		/// adds JumpArc's height to the straight line.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
			=> DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, v => target.position = v, endValue, duration,
				(a, b, t) => Vector3.LerpUnclamped(a, b, t) + Vector3.up * JumpArc(t, jumpPower, numJumps)), target);

		// Straight lines from the position at the start through the waypoints, at an even speed.
		// OnWaypointChange gets the index of each waypoint as it is reached.
		public static TweenerCore<Vector3, Vector3[], PathOptions> DOPath(this Transform target, Vector3[] path, float duration,
			PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// pathType, pathMode, resolution and gizmoColor are not used here, while DOTween
			// itself draws the path in the editor in gizmoColor.
			var points = (Vector3[])path.Clone();
			var distances = new float[points.Length];
			int reached = -1;
			TweenerCore<Vector3, Vector3[], PathOptions> tween = null;
			tween = DOTween.Add(new TweenerCore<Vector3, Vector3[], PathOptions>(() => target.position, v => target.position = v,
				points[points.Length - 1], duration, (start, end, t) => PathPoint(start, points, distances, t)), target);
			tween.endFromStart = start =>
			{
				for (int i = 0; i < points.Length; i++)
					distances[i] = (i == 0 ? 0f : distances[i - 1]) + Vector3.Distance(i == 0 ? start : points[i - 1], points[i]);
				return points[points.Length - 1];
			};
			tween.afterSet = (t, newLoop) =>
			{
				if (newLoop) { reached = -1; return; }
				float d = t * distances[points.Length - 1] + 1e-4f;
				while (tween.active && reached + 1 < points.Length && distances[reached + 1] <= d)
				{
					reached++;
					tween.onWaypointChange?.Invoke(reached);
				}
			};
			return tween;
		}

		static Vector3 PathPoint(Vector3 start, Vector3[] points, float[] distances, float t)
		{
			float d = t * distances[points.Length - 1];
			int i = 0;
			while (i < points.Length - 1 && distances[i] < d) i++;
			Vector3 from = i == 0 ? start : points[i - 1];
			float fromDistance = i == 0 ? 0f : distances[i - 1], length = distances[i] - fromDistance;
			return length <= 0f ? points[i] : Vector3.LerpUnclamped(from, points[i], (d - fromDistance) / length);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLookAt(this Transform target, Vector3 towards, float duration,
			AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
		{
			var tween = DOTween.Add(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, q => target.rotation = q,
				Quaternion.identity, duration, Quaternion.SlerpUnclamped), target);
			tween.endFromStart = start =>
			{
				Vector3 direction = towards - target.position;
				if (axisConstraint == AxisConstraint.Y) direction.y = 0f;
				return Quaternion.LookRotation(direction, up ?? Vector3.up);
			};
			return tween;
		}
	}
}
