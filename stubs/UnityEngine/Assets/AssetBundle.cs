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
// A reference to another asset, in a field (or list/array element, also inside nested [Serializable]
// classes) of a UnityEngine.Object type, is written { "asset": "Name" }: the asset of that name and type
// from this bundle, else from another loaded bundle, loaded through LoadAsset (the instance the game
// gets). A prefab is an asset of type "UnityEngine.GameObject": one object, no children, with its
// components by full type name, each with its fields (a reference to the prefab's own name gives the
// prefab or its component of the field's type; LoadAsset(name, a Component type) does the same):
//   { "name": "UITuto", "type": "UnityEngine.GameObject", "components": [
//       { "type": "UnityEngine.RectTransform" },
//       { "type": "JaltaTor.UITuto", "fields": { "anim": { "asset": "UITuto" } } } ] }
// A prefab lives in no scene (no messages, not found by Find*, kept across scene loads); Instantiate
// makes live copies.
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
		readonly Dictionary<string, (string type, string fields, JsonElement? components)> assets = new Dictionary<string, (string, string, JsonElement?)>(StringComparer.OrdinalIgnoreCase);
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
							a.TryGetProperty("fields", out var f) ? f.GetRawText() : "{}", a.TryGetProperty("components", out var c) ? c.Clone() : null);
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

		public Object LoadAsset(string name, Type type)
		{
			if (loaded.TryGetValue(name, out var asset) && asset != null) return Pick(asset, type);
			if (!assets.TryGetValue(name, out var entry)) return null;
			var assetType = FindType(entry.type);
			if (assetType == null || !type.IsAssignableFrom(assetType) && !(assetType == typeof(GameObject) && typeof(Component).IsAssignableFrom(type))) return null;
			asset = assetType == typeof(GameObject) ? GameObject.CreateAsset(name)
				: typeof(ScriptableObject).IsAssignableFrom(assetType) ? ScriptableObject.CreateInstance(assetType) : (Object)Activator.CreateInstance(assetType, true);
			asset.name = name;
			loaded[name] = asset; // before its fields, so references back to it resolve
			var outer = JsonUtility.resolver;
			JsonUtility.resolver = Resolve;
			try
			{
				JsonUtility.FromJsonOverwrite(entry.fields, asset);
				if (asset is GameObject go && entry.components is JsonElement components)
					foreach (var c in components.EnumerateArray())
					{
						var componentType = FindType(c.GetProperty("type").GetString());
						if (componentType == null) { Debug.LogWarning("The referenced script (" + c.GetProperty("type").GetString() + ") on the prefab '" + name + "' is missing!"); continue; }
						var component = go.GetComponent(componentType) ?? go.AddComponent(componentType);
						if (c.TryGetProperty("fields", out var fields)) JsonUtility.FromJsonOverwrite(fields.GetRawText(), component);
					}
			}
			finally { JsonUtility.resolver = outer; }
			return Pick(asset, type);
		}

		static Object Pick(Object asset, Type type) => type.IsInstanceOfType(asset) ? asset
			: asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;

		// A { "asset": "Name" } reference: this bundle first, then the other loaded ones.
		Object Resolve(string assetName, Type type)
		{
			var found = LoadAsset(assetName, type);
			foreach (var other in open.Values)
				if (found == null && other != this && other != null) found = other.LoadAsset(assetName, type);
			if (found == null) Debug.LogWarning("The AssetBundle '" + name + "' refers to an asset '" + assetName + "' of type " + type.Name + " that no loaded bundle holds.");
			return found;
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
