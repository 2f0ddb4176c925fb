// Stand-in for the Unity engine, written for this project: the base of every engine object, with
// Unity's null rule (a destroyed object equals null), Instantiate (clones a GameObject tree and its
// components' fields), Destroy at the end of the frame, and the object queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Unity's HideFlags also has HideInHierarchy, HideInInspector, NotEditable,
	/// DontUnloadUnusedAsset, DontSave and HideAndDontSave, which this stub leaves out.
	/// </summary>
	[Flags]
	public enum HideFlags { None = 0, DontSaveInEditor = 4, DontSaveInBuild = 16 }

	public class Object
	{
		static int nextId;
		[NonSerialized] readonly int _id = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal string _name;

		public string name
		{
			get => this is Component c ? c.gameObject?.name : _name;
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => _id;
		public override string ToString() => $"{name} ({GetType().FullName})";
		public override int GetHashCode() => _id;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj)) return;
			Engine.destroyQueue.Add((obj, Time.timeD + t));
		}

		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) DestroyNow(obj); }

		internal static void DestroyNow(Object obj)
		{
			switch (obj)
			{
				case GameObject go: go.DestroyTree(); break;
				case Transform t: Debug.LogError("Destroying the transform component is not allowed."); break;
				case Component c: c.DestroyComponent(); break;
				case ScriptableObject so:
					Engine.Send(so, "OnDisable");
					Engine.Send(so, "OnDestroy");
					so.destroyed = true;
					break;
				default: obj.destroyed = true; break;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.sceneData = SceneManager.dontDestroyScene;
		}

		public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
		public static Object FindObjectOfType(Type type, bool includeInactive = false)
		{
			var all = FindObjectsOfType(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T), includeInactive), o => (T)o);
		public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
		{
			var found = new List<Object>();
			foreach (var go in Engine.gameObjects)
			{
				if (go.destroyed || !(includeInactive || go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		// Instantiate
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, (position, rotation));

		static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? pose)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				var copy = (Object)original.MemberwiseClone();
				typeof(Object).GetField("_id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++nextId);
				var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
				foreach (var f in Fields(original.GetType(), typeof(Object))) f.SetValue(copy, CopyValue(f.GetValue(original), map));
				copy._name = original._name + "(Clone)";
				if (copy is ScriptableObject) { Engine.Send(copy, "Awake"); Engine.Send(copy, "OnEnable"); }
				return copy;
			}
			var cmap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(go, cmap);
			root.name = go.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(cmap))
				if (pair.Key is Component src && !(src is Transform))
					foreach (var f in Fields(src.GetType(), typeof(Component))) f.SetValue(pair.Value, CopyValue(f.GetValue(src), cmap));
			var rt = root.transform;
			if (parent != null) rt.SetParent(parent, false);
			else root.sceneData = SceneManager.activeScene;
			if (pose.HasValue) { rt.position = pose.Value.Item1; rt.rotation = pose.Value.Item2; }
			else if (worldPositionStays || parent == null) { rt.position = go.transform.position; rt.rotation = go.transform.rotation; }
			foreach (var v in cmap.Values) if (v is GameObject g) g.building = false;
			GameObject.RefreshTree(root);
			return (Object)cmap[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var dst = new GameObject(src.name, src.transform is RectTransform) { building = true, tag = src.tag, layer = src.layer, selfActive = src.activeSelf, hideFlags = src.hideFlags };
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (var f in Fields(src.transform.GetType(), typeof(Component))) f.SetValue(dst.transform, CopyValue(f.GetValue(src.transform), map));
			foreach (var c in src.components)
				if (!(c is Transform)) map[c] = dst.Attach(c.GetType());
			foreach (var child in src.transform.children.ToArray())
			{
				var cc = CloneTree(child.gameObject, map);
				cc.transform.parentInternal = dst.transform;
				dst.transform.children.Add(cc.transform);
			}
			return dst;
		}

		static readonly Dictionary<(Type, Type), List<FieldInfo>> fieldCache = new Dictionary<(Type, Type), List<FieldInfo>>();

		// Instance fields declared from the concrete type down to (not including) the given base.
		internal static List<FieldInfo> Fields(Type type, Type stop)
		{
			if (fieldCache.TryGetValue((type, stop), out var list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
			return fieldCache[(type, stop)] = list;
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var type = v.GetType();
			if (type.IsValueType) return v;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				map[v] = copy;
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && v is IList list)
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[v] = copy;
				foreach (var e in list) copy.Add(CopyValue(e, map));
				return copy;
			}
			if (type.IsGenericType && v is IDictionary dict)
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				map[v] = copy;
				foreach (DictionaryEntry e in dict) copy.Add(e.Key, CopyValue(e.Value, map));
				return copy;
			}
			if (type.IsSerializable && type.Assembly != typeof(object).Assembly && !(v is Delegate) && !(v is IEnumerable))
			{
				var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				map[v] = copy;
				foreach (var f in Fields(type, typeof(object))) f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}
			// A reference of any other type is shared by the original and the copy. Unity's
			// Instantiate does not copy fields of non-serializable types.
			return v;
		}
	}
}
