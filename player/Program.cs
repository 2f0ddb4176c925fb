// The start: points the engine stand-in at the game's data and save folders, opens the first scene
// and runs frames, paced to the clock, until the game quits or the given time is over.
//   dotnet run --project player -- [--seconds N] [--data DIR] [--save DIR]
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Start
{
	static class Program
	{
		static int Main(string[] args)
		{
			float seconds = 20f;
			string data = null, save = null;
			for (int i = 0; i < args.Length; i += 2)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (value == null ? null : args[i])
				{
					case "--seconds": seconds = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "--data": data = value; break;
					case "--save": save = value; break;
					default: Console.Error.WriteLine("usage: player [--seconds N] [--data DIR] [--save DIR]"); return 2;
				}
			}
			string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			Application.streamingAssetsPath = Path.GetFullPath(data ?? FindData());
			Application.persistentDataPath = Path.GetFullPath(save ?? Path.Combine(local.Length > 0 ? local : Path.GetTempPath(), "JaltaTor"));
			Console.WriteLine("[start] data folder: " + Application.streamingAssetsPath);
			string[] saved = Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories);
			Console.WriteLine("[start] save folder: " + Application.persistentDataPath + (saved.Length == 0 ? " (empty)" : " holding " + string.Join(", ", Array.ConvertAll(saved, f => Path.GetRelativePath(Application.persistentDataPath, f)))));

			Scenes.OpenFirstScene();
			var clock = Stopwatch.StartNew();
			while (!Engine.QuitRequested && Time.realtimeSinceStartup < seconds)
			{
				Engine.Step();
				double ahead = Time.realtimeSinceStartup - clock.Elapsed.TotalSeconds;
				if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
			Console.WriteLine(Engine.QuitRequested ? "[start] the game quit" : "[start] stopped after " + seconds + " s");
			return 0;
		}

		// JaltaTor/StreamingAssets in the current folder or above it, else beside the program.
		static string FindData()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string path = Path.Combine(dir.FullName, "JaltaTor", "StreamingAssets");
					if (Directory.Exists(path)) return path;
				}
			return Path.Combine(Directory.GetCurrentDirectory(), "JaltaTor", "StreamingAssets");
		}
	}
}
