// Stand-in for the Unity engine, written for this project: Component and Behaviour (enabled drives
// OnEnable/OnDisable); the lifecycle state the frame loop reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] static GameObject constructing;
		[NonSerialized] GameObject _gameObject;
		[NonSerialized] internal bool awoken, enabledState, startQueued, started;

		/// <summary>
		/// Unity warns when a MonoBehaviour is made with new; this stub gives no warning, and such
		/// a component has no GameObject, because constructing is set only inside Create.
		/// </summary>
		public Component() { _gameObject = constructing; constructing = null; }

		internal static Component Create(Type type, GameObject go)
		{
			constructing = go;
			try
			{
				var c = (Component)Activator.CreateInstance(type, true);
				c._gameObject = go;
				return c;
			}
			finally { constructing = null; }
		}

		internal virtual bool enabledFlag => true;
		internal bool isEffectivelyEnabled => enabledState;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?.transform;
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		public bool CompareTag(string t) => _gameObject.CompareTag(t);

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);

		internal void DestroyComponent()
		{
			if (enabledState) { enabledState = false; Engine.Send(this, "OnDisable"); }
			if (awoken) Engine.Send(this, "OnDestroy");
			Forget();
			_gameObject.components.Remove(this);
		}

		internal void Forget()
		{
			if (this is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
			destroyed = true;
			Engine.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		internal override bool enabledFlag => m_Enabled;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; Engine.Refresh(this); }
		}
		public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
	}
}
