// Stand-in for the Unity engine, written for this project. A bundle here is one plain JSON file (the
// file name is the bundle name, no extension):
//   {
//     "assets": [
//       { "name": "AssetBundleManifest", "type": "UnityEngine.AssetBundleManifest",
//         "fields": { "bundles": [ { "name": "menu", "dependencies": [ "common" ] } ] } },
//       { "name": "GameStateDatabase", "type": "JaltaTor.GameStateDatabase", "fields": { ...as JsonUtility writes them... } }
//     ],
//     "scenes": [ "Assets/Scenes/Menu.unity" ]
//   }
// "type" is the full name of a ScriptableObject type (or AssetBundleManifest) in any loaded assembly;
// LoadAsset creates it and fills it with JsonUtility.FromJsonOverwrite(fields). Asset names match
// without regard to case; a loaded asset is kept and handed out again. "scenes" is optional.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly Dictionary<string, AssetBundle> open = new Dictionary<string, AssetBundle>();

		readonly string path;
		readonly Dictionary<string, (string type, string fields)> assets = new Dictionary<string, (string, string)>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> scenes = new List<string>();

		static AssetBundle() { Engine.Resetting += open.Clear; }

		AssetBundle(string path) { this.path = path; }

		// Null (and an error logged) when the file is missing or unreadable, or the same file is already loaded.
		public static AssetBundle LoadFromFile(string path)
		{
			string full = Path.GetFullPath(path);
			if (open.TryGetValue(full, out var already) && already != null)
			{
				Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			if (!File.Exists(full))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			var bundle = new AssetBundle(full) { name = Path.GetFileName(path) };
			try
			{
				using var doc = JsonDocument.Parse(File.ReadAllText(full));
				if (doc.RootElement.TryGetProperty("assets", out var list))
					foreach (var a in list.EnumerateArray())
						bundle.assets[a.GetProperty("name").GetString()] = (a.GetProperty("type").GetString(),
							a.TryGetProperty("fields", out var f) ? f.GetRawText() : "{}");
				if (doc.RootElement.TryGetProperty("scenes", out var sceneList))
					foreach (var s in sceneList.EnumerateArray()) bundle.scenes.Add(s.GetString());
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
			{
				Debug.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
				return null;
			}
			open[full] = bundle;
			return bundle;
		}

		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

		public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

		public Object LoadAsset(string name, Type type)
		{
			if (loaded.TryGetValue(name, out var asset) && asset != null) return type.IsInstanceOfType(asset) ? asset : null;
			if (!assets.TryGetValue(name, out var entry)) return null;
			var assetType = FindType(entry.type);
			if (assetType == null || !type.IsAssignableFrom(assetType)) return null;
			asset = typeof(ScriptableObject).IsAssignableFrom(assetType) ? ScriptableObject.CreateInstance(assetType) : (Object)Activator.CreateInstance(assetType, true);
			JsonUtility.FromJsonOverwrite(entry.fields, asset);
			asset.name = name;
			loaded[name] = asset;
			return asset;
		}

		public string[] GetAllScenePaths() => scenes.ToArray();

		// With true, the assets loaded from the bundle are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (var asset in loaded.Values) if (asset != null) DestroyImmediate(asset);
			loaded.Clear();
			open.Remove(path);
			DestroyImmediate(this);
		}

		static Type FindType(string fullName)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = assembly.GetType(fullName);
				if (t != null) return t;
			}
			return null;
		}
	}
}
