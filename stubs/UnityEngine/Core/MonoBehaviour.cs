// Stand-in for the Unity engine, written for this project: MonoBehaviour with coroutines and Invoke;
// its messages are found by name by the frame loop (Engine).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine.owner, this)) routine.done = true; }
		public void StopAllCoroutines()
		{
			foreach (var co in Engine.coroutines) if (ReferenceEquals(co.owner, this)) co.done = true;
		}

		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.timeD + time });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this));
	}
}
