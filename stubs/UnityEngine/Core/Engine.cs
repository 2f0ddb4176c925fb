// Stand-in for the Unity engine, written for this project: the frame loop the start and the tests drive,
// the registry of live objects, and the messages (Awake, OnEnable, Start, Update...) found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime { get; set; } = 1f / 60f;
		public static bool QuitRequested { get; internal set; }
		public static event Action FixedUpdated, Updated, LateUpdated, Resetting;

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Component> pendingStart = new List<Component>();
		internal static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static int fixedSteps;
		internal static bool inFixed;

		internal sealed class Invocation { public MonoBehaviour target; public string method; public double due; }

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static void RunSeconds(float seconds)
		{
			double end = Time.unscaledTimeD + seconds - FrameTime * 0.5;
			while (Time.unscaledTimeD < end) Step();
		}

		public static void Step()
		{
			Time.BeginFrame(FrameTime);
			inFixed = true;
			while (Time.fixedDeltaTime > 0f && Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
			{
				Time.fixedTimeD += Time.fixedDeltaTime;
				fixedSteps++;
				Broadcast("FixedUpdate");
				Raise(FixedUpdated);
				ResumeCoroutines(Coroutine.Wait.Fixed);
			}
			inFixed = false;
			SceneManager.ProcessPending();
			RunStarts();
			Broadcast("Update");
			ResumeCoroutines(Coroutine.Wait.Frame);
			RunInvokes();
			Raise(Updated);
			Broadcast("LateUpdate");
			Raise(LateUpdated);
			ResumeCoroutines(Coroutine.Wait.EndOfFrame);
			ProcessDestroys();
		}

		public static void Pause(bool paused) { foreach (var c in components.ToArray()) if (!c.destroyed) Send(c, "OnApplicationPause", paused); }

		/// <summary>
		/// Unity goes on after OnApplicationQuit to disable and destroy every object, but this stub
		/// only sets the flag and sends OnApplicationQuit, and Step keeps running if called.
		/// </summary>
		internal static void Quit()
		{
			QuitRequested = true;
			foreach (var c in components.ToArray()) if (!c.destroyed) Send(c, "OnApplicationQuit");
		}

		public static void Reset()
		{
			for (int round = 0; round < 4 && gameObjects.Count > 0; round++)
			{
				var all = gameObjects.ToArray();
				foreach (var go in all) if (!go.destroyed && go.transform.parent == null) Object.DestroyNow(go);
			}
			foreach (var go in gameObjects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			gameObjects.Clear(); components.Clear(); coroutines.Clear(); pendingStart.Clear(); destroyQueue.Clear(); invokes.Clear();
			fixedSteps = 0; inFixed = false; QuitRequested = false; FrameTime = 1f / 60f;
			Time.Reset();
			Random.InitState(0);
			SceneManager.Reset();
			Raise(Resetting);
		}

		static void Raise(Action a)
		{
			if (a == null) return;
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		static void RunStarts()
		{
			for (int round = 0; round < 8 && pendingStart.Count > 0; round++)
			{
				var batch = pendingStart.ToArray();
				pendingStart.Clear();
				bool any = false;
				foreach (var c in batch)
				{
					if (c.destroyed || c.started) continue;
					if (!c.isEffectivelyEnabled) { pendingStart.Add(c); continue; }
					c.started = any = true;
					Send(c, "Start");
				}
				if (!any) break;
			}
		}

		static void Broadcast(string message)
		{
			foreach (var c in components.ToArray())
				if (c.started && !c.destroyed && c.isEffectivelyEnabled && Find(c.GetType(), message) != null) Send(c, message);
		}

		static void ResumeCoroutines(Coroutine.Wait phase)
		{
			foreach (var co in coroutines.ToArray())
				if (!co.done && co.IsReady(phase)) co.Advance();
			coroutines.RemoveAll(co => co.done);
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (inv.due > Time.timeD || !invokes.Contains(inv)) continue;
				invokes.Remove(inv);
				if (!inv.target.destroyed) Send(inv.target, inv.method);
			}
		}

		static void ProcessDestroys()
		{
			var due = destroyQueue.FindAll(d => d.due <= Time.timeD);
			destroyQueue.RemoveAll(d => d.due <= Time.timeD);
			foreach (var d in due) if (!d.obj.destroyed) Object.DestroyNow(d.obj);
		}

		// Lifecycle: Awake on first activation, OnEnable/OnDisable as the effective enabled state changes.
		internal static void Refresh(Component c)
		{
			if (c.destroyed || c.gameObject == null || c.gameObject.building || c.gameObject.isAsset) return;
			bool active = c.gameObject.activeInHierarchy && !c.gameObject.destroying;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
				if (c.destroyed) return;
				active = c.gameObject.activeInHierarchy && !c.gameObject.destroying;
			}
			bool want = active && c.enabledFlag;
			if (want && !c.enabledState)
			{
				c.enabledState = true;
				if (!c.startQueued) { c.startQueued = true; pendingStart.Add(c); }
				Send(c, "OnEnable");
			}
			else if (!want && c.enabledState)
			{
				c.enabledState = false;
				Send(c, "OnDisable");
			}
			if (!active && c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length == 0)) found = m;
			return methods[(type, name)] = found;
		}

		internal static void Send(Object target, string name, object arg = null)
		{
			var m = Find(target.GetType(), name);
			if (m == null) return;
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				// This stub starts a coroutine for any message that returns an IEnumerator. Unity
				// does this only for messages such as Start, and reports an error for an Update,
				// FixedUpdate or LateUpdate written as a coroutine.
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}
	}
}
