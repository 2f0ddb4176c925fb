// Stand-in for the Unity engine, written for this project: scenes are not stored anywhere, so loading
// one makes a new empty scene. Loads and unloads are processed at the start of the next frame, as Unity
// does; a single load destroys every object not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneManager.SceneData data;
		internal Scene(SceneManager.SceneData data) { this.data = data; }

		public int handle => data?.handle ?? 0;
		public string name => data?.name;
		public bool isLoaded => data != null && data.loaded;
		internal GameObject[] GetRootGameObjects()
		{
			var d = data;
			return Engine.gameObjects.FindAll(g => !g.destroyed && g.transform.parent == null && g.sceneData == d).ToArray();
		}

		public bool Equals(Scene other) => handle == other.handle;
		public override bool Equals(object obj) => obj is Scene s && Equals(s);
		public override int GetHashCode() => handle;
		public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
		public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
	}

	public static class SceneManager
	{
		internal sealed class SceneData { public int handle; public string name; public bool loaded; }

		internal static readonly List<SceneData> scenes = new List<SceneData>();
		internal static SceneData activeScene, dontDestroyScene;
		static readonly List<Action> pending = new List<Action>();
		static int nextHandle;

		static SceneManager() { Reset(); }

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		internal static void Reset()
		{
			scenes.Clear();
			pending.Clear();
			dontDestroyScene = new SceneData { handle = ++nextHandle, name = "DontDestroyOnLoad", loaded = true };
			activeScene = new SceneData { handle = ++nextHandle, name = "", loaded = true };
			scenes.Add(activeScene);
		}

		public static Scene GetActiveScene() => new Scene(activeScene);
		public static Scene GetSceneByName(string name) => new Scene(scenes.Find(s => s.name == name));
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var data = new SceneData { handle = ++nextHandle, name = sceneName };
			scenes.Add(data);
			pending.Add(() =>
			{
				if (mode == LoadSceneMode.Single)
					foreach (var s in scenes.ToArray())
						if (s != data) Unload(s);
				data.loaded = true;
				if (mode == LoadSceneMode.Single) activeScene = data;
				sceneLoaded?.Invoke(new Scene(data), mode);
			});
		}

		/// <summary>
		/// Unity refuses to unload the last loaded scene. This stub unloads it anyway, and the
		/// active scene then stays set to the unloaded one.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var op = new AsyncOperation();
			var data = scene.data;
			pending.Add(() => { if (data != null && scenes.Contains(data)) Unload(data); op.isDone = true; });
			return op;
		}

		static void Unload(SceneData s)
		{
			foreach (var go in new Scene(s).GetRootGameObjects()) Object.DestroyNow(go);
			scenes.Remove(s);
			if (!s.loaded) return;
			s.loaded = false;
			if (s == activeScene) activeScene = scenes.Find(x => x.loaded) ?? activeScene;
			sceneUnloaded?.Invoke(new Scene(s));
		}

		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				var next = pending[0];
				pending.RemoveAt(0);
				try { next(); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
