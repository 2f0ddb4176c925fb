/*
 * Routes SDK log messages to the platform's log: Android activity calls, iOS native functions, or
 * Unity's console in the editor. Each Log returns at once unless BuildConfig.IsProdOrDevel is
 * true. It then sends DEBUG to the debug channel and every other level to the error channel.
 * NativeInterface builds one instance as its static O7Logger.
 */
using System;
using System.Runtime.InteropServices;
using Renrebex.Util;
using UnityEngine;

namespace Renrebex.Sdk
{
	public enum O7LogType
	{
		ERROR,
		DEBUG
	}

	public abstract class O7Logging : MonoBehaviour, IO7Logging
	{
		internal static IO7Logging GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return new O7LoggingAndroid();

				case RuntimePlatform.IPhonePlayer:
					return new O7LoggingIos();

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return new O7LoggingEditor();

				default:
					throw new NotImplementedException();
			}
		}

		public abstract void Log(string message, O7LogType logType);
	}

	public class O7LoggingAndroid : O7Logging
	{
		public override void Log(string message, O7LogType logType)
		{
			// This is the same flag that decides whether NativeInterface adds the DebugMenu; when
			// it is false, messages are dropped, not queued.
			if (!BuildConfig.IsProdOrDevel)
			{
				return;
			}

			// Only DEBUG is tested, so ERROR and any other value go to logError.
			if (logType == O7LogType.DEBUG)
			{
				AndroidPluginManager.Instance.ActivityCall("logDebug", message);
			}
			else
			{
				AndroidPluginManager.Instance.ActivityCall("logError", message);
			}
		}
	}

	public class O7LoggingIos : O7Logging
	{
		[DllImport("__Internal", EntryPoint = "_LogDebug")]
		extern static private void _LogDebug(string message);

		[DllImport("__Internal", EntryPoint = "_LogError")]
		extern static private void _LogError(string message);

		public override void Log(string message, O7LogType logType)
		{
			if (!BuildConfig.IsProdOrDevel)
			{
				return;
			}

			if (logType == O7LogType.DEBUG)
			{
				_LogDebug(message);
			}
			else
			{
				_LogError(message);
			}
		}
	}

	public class O7LoggingEditor : O7Logging
	{
		public override void Log(string message, O7LogType logType)
		{
			if (!BuildConfig.IsProdOrDevel)
			{
				return;
			}

			if (logType == O7LogType.DEBUG)
			{
				Debug.Log(message);
			}
			else
			{
				Debug.LogError(message);
			}
		}
	}
}
