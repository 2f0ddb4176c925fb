// Stand-in for DOTween, written for this project: the tweener that moves one value from the getter's
// value at its start to its end value, through a setter; and the option types naming the kind of value.
using System;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		readonly DOGetter<T1> getter;
		readonly DOSetter<T1> setter;
		readonly Func<T1, T1, float, T1> lerp;
		T1 startValue, endValue;
		// The end worked out from the start value when the tween starts (relative moves, rotations, paths).
		internal Func<T1, T1> endFromStart;
		// Called with the eased progress after each set (path waypoints).
		internal Action<float, bool> afterSet;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T1 endValue, float duration, Func<T1, T1, float, T1> lerp)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
		}

		internal override void Startup()
		{
			startValue = getter();
			if (endFromStart != null) endValue = endFromStart(startValue);
		}

		internal override void Evaluate(float loopTime)
		{
			float t = EaseAt(loopTime);
			setter(lerp(startValue, endValue, t));
			afterSet?.Invoke(t, false);
		}

		internal override void NewLoop()
		{
			afterSet?.Invoke(0f, true);
			if (loopType != LoopType.Incremental) return;
			T1 next = lerp(startValue, endValue, 2f);
			startValue = endValue;
			endValue = next;
		}

		internal override void Rewind()
		{
			base.Rewind();
			if (!started) return;
			afterSet?.Invoke(0f, true);
			Evaluate(0f);
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions { }
	public struct VectorOptions { }
	public struct ColorOptions { }
	public struct QuaternionOptions { }
	public struct PathOptions { }
}
