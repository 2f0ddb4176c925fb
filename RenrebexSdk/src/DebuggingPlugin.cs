using System;
using UnityEngine;

namespace Renrebex.Sdk
{
	/// <summary>
	/// Plain class like SplashScreenPlugin, so NativeInterface can create it statically.
	/// </summary>
	public abstract class DebuggingPlugin : IDebuggingPlugin
	{
		internal static IDebuggingPlugin GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return new AndroidDebuggingPlugin();

				case RuntimePlatform.IPhonePlayer:
					return new IosDebuggingPlugin();

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return new EditorDebuggingPlugin();

				default:
					throw new NotImplementedException("Application.platform == " + Application.platform);
			}
		}

		public abstract void SendLogs();

		public abstract void ShowNativeDebugMenu();

		public abstract void CrashNative();

		/// <summary>
		/// The same on every platform: an uncaught exception, which the exception handler reports.
		/// </summary>
		public void CrashGame()
		{
			throw new InvalidOperationException("CrashGame");
		}
	}
}
