// Stand-in for the Unity engine, written for this project: UnityEngine.Events. Listeners run in
// the order they were added. Listeners added at run time are not copied when the object holding
// the event is instantiated, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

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
}
