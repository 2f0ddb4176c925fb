// Stand-in for the Unity engine, written for this project: a GameObject with its components, tag,
// layer, active state (OnEnable/OnDisable down the hierarchy) and scene. A prefab asset (read from a
// bundle) is in no scene and not in the loop's registry: no messages, no Find*, no scene unload.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, building, destroying, isAsset;
		internal SceneManager.SceneData sceneData;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			sceneData = SceneManager.activeScene;
			Engine.gameObjects.Add(this);
			Attach(rect ? typeof(RectTransform) : typeof(Transform));
		}

		internal static GameObject CreateAsset(string name)
		{
			var go = new GameObject(name) { isAsset = true, sceneData = null };
			Engine.gameObjects.Remove(go);
			Engine.components.Remove(go.transform);
			return go;
		}

		/// <summary>
		/// This stub accepts any string as a tag, and CompareTag is a plain string comparison.
		/// Unity reports an error for a tag that is not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) => tag == t;
		public int layer { get; set; }
		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			RefreshTree(this);
		}

		internal static void RefreshTree(GameObject go)
		{
			if (go.building || go.destroyed) return;
			foreach (var c in go.components.ToArray()) Engine.Refresh(c);
			foreach (var child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
		}

		internal Component Attach(Type type)
		{
			var c = Component.Create(type, this);
			if (c is Transform && components.Count > 0) components[0] = c; else components.Add(c);
			if (!isAsset) Engine.components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			// Adding a plain Transform goes through Attach, which puts a new Transform in place of
			// the one at index 0. Unity does not add a second Transform to a GameObject.
			if (type == typeof(RectTransform)) return transform is RectTransform r ? r : Transform.Replace(transform);
			var c = Attach(type);
			if (!building) Engine.Refresh(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() => Collect<T>(this, false, true, 0);
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = Collect<T>(this, includeInactive, false, 1);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(this, includeInactive, false, 1);
		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			var all = Collect<T>(this, includeInactive, false, -1);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => Collect<T>(this, includeInactive, false, -1);

		// direction 0: this object only; 1: this and its children depth first; -1: this and its parents.
		static T[] Collect<T>(GameObject go, bool includeInactive, bool anyActive, int direction)
		{
			var found = new List<T>();
			void Visit(GameObject g)
			{
				if (anyActive || includeInactive || g.activeInHierarchy)
					foreach (var c in g.components) if (c is T t) found.Add(t);
				if (direction > 0) foreach (var child in g.transform.children) Visit(child.gameObject);
				if (direction < 0 && g.transform.parent != null) Visit(g.transform.parent.gameObject);
			}
			Visit(go);
			return found.ToArray();
		}

		internal void DestroyTree()
		{
			if (destroying) return;
			var tree = GetComponentsInChildren<Transform>(true);
			foreach (var t in tree) t.gameObject.destroying = true;
			foreach (var t in tree) foreach (var c in t.gameObject.components.ToArray()) Engine.Refresh(c);
			foreach (var t in tree)
				foreach (var c in t.gameObject.components.ToArray())
					if (c.awoken && !(c is Transform)) Engine.Send(c, "OnDestroy");
			foreach (var t in tree)
			{
				var g = t.gameObject;
				foreach (var c in g.components) c.Forget();
				g.destroyed = true;
				Engine.gameObjects.Remove(g);
			}
			var parent = transform.parent;
			if (parent != null) { parent.children.Remove(transform); transform.parentInternal = null; }
		}
	}
}
