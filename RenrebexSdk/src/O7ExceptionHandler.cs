/*
 * Picks the per-platform log handler that NativeInterface subscribes to Unity's log stream. On
 * Android and iOS only entries of type Exception go to native code, with message and stack trace;
 * errors, warnings and asserts are ignored. The editor version ignores everything.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Renrebex.Sdk
{
	public abstract class O7ExceptionHandler : MonoBehaviour, IO7ExceptionHandler
	{
		public abstract void HandleLog(string logString, string stackTrace, LogType type);

		internal static Type GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return typeof(O7ExceptionHandlerAndroid);

				case RuntimePlatform.IPhonePlayer:
					return typeof(O7ExceptionHandlerIos);

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return typeof(O7ExceptionHandlerEditor);

				// Unsupported platforms throw, like the other plugin selectors.
				default:
					throw new NotImplementedException();
			}
		}
	}

	public class O7ExceptionHandlerAndroid : O7ExceptionHandler
	{
		readonly AndroidJavaClass ActivityClass;
		readonly AndroidJavaObject ActivityObject;

		public override void HandleLog(string logString, string stackTrace, LogType type)
		{
			// LogType.Error and LogType.Assert are separate from Exception, so Debug.LogError
			// output is not forwarded; only uncaught exceptions and Debug.LogException entries
			// are.
			if (type == LogType.Exception)
			{
				AndroidPluginManager.Instance.ActivityCall("saveAndSendStackTrace", logString, stackTrace);
			}
		}
	}

	public class O7ExceptionHandlerEditor : O7ExceptionHandler
	{
		public override void HandleLog(string logString, string stackTrace, LogType type)
		{
		}
	}

	public class O7ExceptionHandlerIos : O7ExceptionHandler
	{
		[DllImport("__Internal", EntryPoint = "_SaveAndSendStackTrace")]
		extern static private void _SaveAndSendStackTrace(string message, string stacktrace);

		public override void HandleLog(string logString, string stackTrace, LogType type)
		{
			if (type == LogType.Exception)
			{
				_SaveAndSendStackTrace(logString, stackTrace);
			}
		}
	}
}
