// Stand-in for DOTween, written for this project: creates tweens and sequences and runs them with the
// engine's frame loop (Engine.Updated, or Engine.FixedUpdated for UpdateType.Fixed); a reset kills all.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static AutoPlay defaultAutoPlay = AutoPlay.All;

		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween()
		{
			Engine.Updated += () => Update(false);
			Engine.FixedUpdated += () => Update(true);
			Engine.Resetting += () =>
			{
				foreach (var t in tweens) t.KillTween(false);
				tweens.Clear();
				defaultAutoPlay = AutoPlay.All;
			};
		}

		public static Sequence Sequence() => Add(new Sequence());

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
			=> Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Mathf.LerpUnclamped));

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
			=> Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Vector2.LerpUnclamped));

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
			=> Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3.LerpUnclamped));

		// A new tween plays from the next frame when defaultAutoPlay says so; otherwise it waits for Play.
		internal static T Add<T>(T tween, UnityEngine.Object target = null) where T : Tween
		{
			tween.target = target;
			tween.playing = defaultAutoPlay == AutoPlay.All;
			tweens.Add(tween);
			return tween;
		}

		static void Update(bool fixedStep)
		{
			foreach (var t in tweens.ToArray())
			{
				if (!t.active || !t.playing || t.parent != null || (t.updateType == UpdateType.Fixed) != fixedStep) continue;
				t.Step(fixedStep ? Time.fixedDeltaTime : t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
			}
			tweens.RemoveAll(t => !t.active || t.parent != null);
		}
	}
}
