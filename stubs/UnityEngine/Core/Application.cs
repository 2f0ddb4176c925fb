// Stand-in for the Unity engine, written for this project: the game runs as in the editor's play mode
// on Linux; the data and save folders are settable (the start and the tests point them).
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
		public static bool isPlaying => true;
		public static string version { get; set; } = "1.0.0";
		static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "JaltaTor", "persistent");
		public static string persistentDataPath { get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; } set => _persistentDataPath = value; }
		public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
		public static void Quit() => Engine.Quit();

		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
	}
}
