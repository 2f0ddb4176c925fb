/*
 * Controls the native splash screen through a plain per-platform object, not a component, which
 * NativeInterface keeps as its static SplashScreen. Android calls go to activity methods and iOS
 * calls to native functions. On both, Hide is sent as the game-loaded signal, so calling it tells
 * native code that loading is finished. The editor only logs progress and hiding.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Renrebex.Sdk
{
	public abstract class SplashScreenPlugin : ISplashScreenPlugin
	{
		internal static ISplashScreenPlugin GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return new AndroidSplashScreenPlugin();

				case RuntimePlatform.IPhonePlayer:
					return new IosSplashScreenPlugin();

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return new EditorSplashScreenPlugin();

				default:
					// Unlike the other selectors, the exception names the platform, e.g.
					// "Application.platform == WindowsPlayer".
					throw new NotImplementedException("Application.platform == " + Application.platform);
			}
		}

		public abstract void SetTipText(string text);

		public abstract void SetProgress(int progress);

		public abstract void Hide();
	}

	public class AndroidSplashScreenPlugin : SplashScreenPlugin
	{
		public override void SetTipText(string text)
		{
			AndroidPluginManager.Instance.ActivityCall("setSplashViewTipText", text);
		}

		public override void SetProgress(int progress)
		{
			// The int is passed through unchanged; no range is enforced here, so whatever scale
			// the caller uses reaches native code as is.
			AndroidPluginManager.Instance.ActivityCall("setSplashViewProgress", progress);
		}

		public override void Hide()
		{
			AndroidPluginManager.Instance.ActivityCall("onGameLoaded");
		}
	}

	public class EditorSplashScreenPlugin : SplashScreenPlugin
	{
		/// <summary>
		/// Tip text is dropped in the editor without logging, unlike progress and hiding.
		/// </summary>
		public override void SetTipText(string text)
		{
		}

		/// <summary>
		/// In the editor no splash screen is shown, so progress and hiding only go to the log.
		/// </summary>
		public override void SetProgress(int progress)
		{
			NativeInterface.O7Logger.Log(GetType().Name + " SetProgress, progress=" + progress, O7LogType.DEBUG);
		}

		public override void Hide()
		{
			NativeInterface.O7Logger.Log(GetType().Name + " Hide", O7LogType.DEBUG);
		}
	}

	public class IosSplashScreenPlugin : SplashScreenPlugin
	{
		[DllImport("__Internal", EntryPoint = "_SetSplashViewTipText")]
		extern static private void _SetSplashViewTipText(string text);

		[DllImport("__Internal", EntryPoint = "_SetSplashViewProgress")]
		extern static private void _SetSplashViewProgress(int progress);

		[DllImport("__Internal", EntryPoint = "_OnGameLoaded")]
		extern static private void _OnGameLoaded();

		public override void SetTipText(string text)
		{
			_SetSplashViewTipText(text);
		}

		public override void SetProgress(int progress)
		{
			_SetSplashViewProgress(progress);
		}

		public override void Hide()
		{
			_OnGameLoaded();
		}
	}
}
