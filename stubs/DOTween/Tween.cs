// Stand-in for DOTween, written for this project: tweens and sequences that advance with the engine's
// frame loop. A tween is set at a time position (Goto); loops, callbacks and completion follow from it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	public abstract class Tween
	{
		public bool active { get; internal set; } = true;
		internal float duration, elapsed;
		internal int loops = 1, loopsDone;
		internal LoopType loopType;
		internal bool autoKill = true, playing, started, isComplete, independentUpdate;
		internal UpdateType updateType;
		internal Ease ease;
		internal AnimationCurve curve;
		internal Sequence parent;
		internal UnityEngine.Object target;
		internal TweenCallback onComplete;

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
		// Safe mode: a tween whose target object was destroyed is killed instead of run.
		internal bool TargetGone => !ReferenceEquals(target, null) && target == null;
		internal float EaseAt(float time) => duration <= 0f ? 1f : Easing.Evaluate(ease, curve, time / duration);

		internal virtual void Startup() { }
		internal abstract void Evaluate(float loopTime);
		internal virtual void NewLoop() { }
		internal virtual void Rewind() { loopsDone = 0; isComplete = false; }

		// Sets the tween at a position (seconds from its start, over all loops).
		internal void Goto(float position)
		{
			if (!started) { started = true; Startup(); }
			float full = FullDuration;
			int loop;
			float local;
			if (duration <= 0f) { loop = 0; local = 0f; }
			else if (position >= full) { loop = loops - 1; local = duration; }
			else { loop = (int)(position / duration); local = position - loop * duration; }
			while (loopsDone < loop)
			{
				Evaluate(LoopTime(duration));
				if (!active) return;
				loopsDone++;
				NewLoop();
			}
			Evaluate(LoopTime(local));
			if (!active || position < full || isComplete) return;
			isComplete = true;
			onComplete?.Invoke();
		}

		internal bool Backward => loopType == LoopType.Yoyo && loopsDone % 2 == 1;
		float LoopTime(float local) => Backward ? duration - local : local;

		// One frame of a tween that is not inside a sequence.
		internal void Step(float dt)
		{
			if (TargetGone) { KillTween(false); return; }
			elapsed += dt;
			Goto(elapsed);
			if (!active || !isComplete) return;
			playing = false;
			if (autoKill) KillTween(false);
		}

		internal virtual void KillTween(bool complete)
		{
			if (!active) return;
			if (complete && !isComplete && loops >= 0) Goto(FullDuration);
			active = false;
			playing = false;
		}
	}

	public abstract class Tweener : Tween
	{
		internal TweenCallback<int> onWaypointChange;
		/// <summary>
		/// The ease is fixed at OutQuad here, while DOTween takes a new tweener's ease from
		/// DOTween.defaultEaseType, which is OutQuad unless the game changes it.
		/// </summary>
		protected Tweener() { ease = Ease.OutQuad; }
	}

	public sealed class Sequence : Tween
	{
		sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }

		readonly List<Item> items = new List<Item>();
		internal float lastInsert;

		internal Sequence() { ease = Ease.Linear; }

		internal void Add(float at, Tween tween, TweenCallback callback)
		{
			var item = new Item { at = at, tween = tween, callback = callback };
			int i = items.Count;
			while (i > 0 && items[i - 1].at > at) i--;
			items.Insert(i, item);
			if (tween != null)
			{
				tween.parent = this;
				tween.playing = false;
				lastInsert = at;
			}
			duration = Math.Max(duration, at + (tween != null ? tween.FullDuration : 0f));
		}

		internal void Shift(float interval)
		{
			foreach (var item in items) item.at += interval;
			lastInsert += interval;
			duration += interval;
		}

		internal override void Evaluate(float loopTime)
		{
			float time = EaseAt(loopTime) * duration;
			bool forward = !Backward;
			foreach (var item in items)
			{
				if (!active) return;
				float local = time - item.at;
				if (item.callback != null)
				{
					if (forward && !item.fired && local >= 0f) { item.fired = true; item.callback(); }
					continue;
				}
				var t = item.tween;
				if (!t.active || local < 0f || (t.isComplete && local >= t.FullDuration)) continue;
				if (t.TargetGone) { t.KillTween(false); continue; }
				t.Goto(Math.Min(local, t.FullDuration));
			}
		}

		internal override void NewLoop()
		{
			if (loopType == LoopType.Yoyo) { foreach (var item in items) item.fired = false; return; }
			RewindItems();
		}

		internal override void Rewind()
		{
			base.Rewind();
			RewindItems();
		}

		void RewindItems()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				items[i].fired = false;
				if (items[i].tween != null && items[i].tween.active) items[i].tween.Rewind();
			}
		}

		internal override void KillTween(bool complete)
		{
			base.KillTween(complete);
			foreach (var item in items) item.tween?.KillTween(false);
		}
	}

	// Ease curves: each family is given by its In curve; Out and InOut are worked out from it.
	static class Easing
	{
		const float HalfPi = Mathf.PI / 2f, Back = 1.70158f;

		static readonly Func<float, float>[] InCurves =
		{
			t => 1f - Mathf.Cos(t * HalfPi),
			t => t * t,
			t => t * t * t,
			t => t * t * t * t,
			t => t * t * t * t * t,
			t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)),
			t => 1f - Mathf.Sqrt(1f - t * t),
			t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f),
			t => t * t * ((Back + 1f) * t - Back),
			t => 1f - OutBounce(1f - t),
		};

		static float OutBounce(float t)
		{
			const float k = 7.5625f, d = 2.75f;
			if (t < 1f / d) return k * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
			t -= 2.625f / d;
			return k * t * t + 0.984375f;
		}

		internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
		{
			if (curve != null) return curve.Evaluate(t);
			if (ease == Ease.Unset) ease = Ease.OutQuad;
			if (ease == Ease.Linear) return t;
			// Flash: flickers on, off and on again, ending at the end value.
			if (ease == Ease.Flash) return Mathf.Abs(Mathf.Sin(t * 1.5f * Mathf.PI));
			int n = ease - Ease.InSine;
			var inCurve = InCurves[n / 3];
			switch (n % 3)
			{
				case 0: return inCurve(t);
				case 1: return 1f - inCurve(1f - t);
				default: return t < 0.5f ? inCurve(2f * t) / 2f : 1f - inCurve(2f - 2f * t) / 2f;
			}
		}
	}
}
