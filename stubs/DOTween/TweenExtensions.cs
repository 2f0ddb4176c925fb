// Stand-in for DOTween, written for this project: the settings, sequence building and control calls the
// game chains on tweens. As in DOTween they are extension methods: a null or killed tween is left alone.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active) { t.ease = ease; t.curve = null; }
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			if (t != null && t.active) t.curve = animCurve;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (t != null && t.active) { t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops; t.loopType = loopType; }
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			if (t != null && t.active) t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.active) t.independentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			if (t != null && t.active) { t.updateType = updateType; t.independentUpdate = isIndependentUpdate; }
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onComplete = action;
			return t;
		}

		public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tweener
		{
			if (t != null && t.active) t.onWaypointChange = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.duration, t);
		public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.lastInsert, t);
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.InsertCallback(s.duration, callback);

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			// This stub adds tweens at any time and takes a tween out of an earlier sequence.
			// DOTween refuses both once the sequence has started or the tween is already nested.
			if (s != null && s.active && t != null && t.active) s.Add(atPosition, t, null);
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			if (s != null && s.active && callback != null) s.Add(atPosition, null, callback);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s != null && s.active) s.duration += interval;
			return s;
		}

		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			if (s != null && s.active) s.Shift(interval);
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false) => t?.KillTween(complete);

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.parent == null && !t.isComplete) t.playing = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active) t.playing = false;
			return t;
		}

		public static bool IsActive(this Tween t) => t != null && t.active;
		public static bool IsComplete(this Tween t) => t != null && t.active && t.isComplete;
		public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;

		public static CustomYieldInstruction WaitForCompletion(this Tween t, bool returnCustomYieldInstruction) => new WaitForTweenCompletion(t);

		// Waits while the tween is alive and not complete (a killed tween ends the wait).
		sealed class WaitForTweenCompletion : CustomYieldInstruction
		{
			readonly Tween tween;
			public WaitForTweenCompletion(Tween tween) { this.tween = tween; }
			public override bool keepWaiting => tween != null && tween.active && !tween.isComplete;
		}
	}
}
