// Stand-in for the Unity engine, written for this project: logs go to the console and to
// Application.logMessageReceived; the debug drawing calls draw nothing.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's LogType also has Assert = 1, which this stub leaves out.
	/// </summary>
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		[ThreadStatic] static bool logging;

		static void Write(LogType type, string message, string stackTrace, string shown = null)
		{
			if (type == LogType.Log) Console.WriteLine(message); else Console.Error.WriteLine($"{type}: {shown ?? message}");
			if (logging) return;
			logging = true;
			try { Application.RaiseLog(message, stackTrace, type); } finally { logging = false; }
		}

		public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
		public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
		public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", "");
		public static void LogException(Exception exception) => Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", exception.ToString());
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
	}
}
