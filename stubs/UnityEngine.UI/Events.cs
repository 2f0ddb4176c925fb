// Stand-in for the Unity engine, written for this project: UnityEngine.Events. Listeners run in
// the order they were added. Listeners added at run time are not copied when the object holding
// the event is instantiated, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> _list;
		List<UnityAction> _listeners => _list ?? (_list = new List<UnityAction>());
		public void AddListener(UnityAction call) => _listeners.Add(call);
		public void RemoveListener(UnityAction call) => _listeners.Remove(call);
		public void RemoveAllListeners() => _listeners.Clear();
		public void Invoke() { foreach (UnityAction a in _listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[NonSerialized] List<UnityAction<T0>> _list;
		List<UnityAction<T0>> _listeners => _list ?? (_list = new List<UnityAction<T0>>());
		public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
		public void RemoveAllListeners() => _listeners.Clear();
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _listeners.ToArray()) a(arg0); }
	}
}
