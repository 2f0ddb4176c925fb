// Stand-in for the Unity engine, written for this project: coroutines and the yield instructions the
// game uses, resumed by the frame loop (Engine.Step) at the points Unity resumes them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Fixed, EndOfFrame }
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		Wait kind;
		int frame, fixedStep;
		double until;
		object waitOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal bool IsReady(Wait phase)
		{
			if (phase != kind) return false;
			switch (kind)
			{
				case Wait.Fixed: return Engine.fixedSteps > fixedStep;
				case Wait.EndOfFrame: return true;
			}
			if (Time.frameCount <= frame) return false;
			switch (waitOn)
			{
				case WaitForSeconds _: return Time.timeD >= until;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
			}
			return true;
		}

		internal void Advance()
		{
			while (!done)
			{
				if (owner.destroyed) { done = true; return; }
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { done = true; Debug.LogException(e); return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitOn = y;
				frame = Time.frameCount;
				fixedStep = Engine.fixedSteps;
				kind = y is WaitForFixedUpdate ? Wait.Fixed : y is WaitForEndOfFrame ? Wait.EndOfFrame : Wait.Frame;
				if (y is WaitForSeconds w) until = Time.timeD + w.seconds;
				if (y is Coroutine other && other.done) continue;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	/// <summary>
	/// Unity's version also exposes the wait as a settable waitTime; here it is fixed when the
	/// instruction is made.
	/// </summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float seconds;
		double until = -1;
		public WaitForSecondsRealtime(float time) { seconds = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Time.unscaledTimeD + seconds;
				if (Time.unscaledTimeD < until) return true;
				until = -1;
				return false;
			}
		}
	}
}
