// Stand-in for the Unity engine, written for this project: the manifest asset of the main bundle. In the
// data file its fields are { "bundles": [ { "name": ..., "dependencies": [ direct dependencies ] } ] };
// GetAllDependencies follows them to every bundle needed, directly or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundleManifest : Object
	{
		[Serializable]
		public class Entry
		{
			public string name;
			public List<string> dependencies = new List<string>();
		}

		[SerializeField] List<Entry> bundles = new List<Entry>();

		public string[] GetAllDependencies(string assetBundleName)
		{
			var found = new List<string>();
			var pending = new Queue<string>();
			pending.Enqueue(assetBundleName);
			while (pending.Count > 0)
			{
				string name = pending.Dequeue();
				var entry = bundles.Find(b => b.name == name);
				if (entry == null) continue;
				foreach (var d in entry.dependencies)
					if (d != assetBundleName && !found.Contains(d)) { found.Add(d); pending.Enqueue(d); }
			}
			return found.ToArray();
		}
	}
}
