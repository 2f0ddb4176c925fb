/*
 * Chooses a per-platform news plugin type for NativeInterface to add as a component. Show goes to
 * the Android activity, to an iOS native function, or nowhere in the editor. _OnManualNewsReady
 * logs the image path and passes it to subscribers.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Renrebex.Sdk
{
	public class AndroidNewsPlugin : NewsPlugin
	{
		public override void Show()
		{
			AndroidPluginManager.Instance.ActivityCall("showManualNews");
		}
	}

	public class EditorNewsPlugin : NewsPlugin
	{
		public override void Show()
		{
		}
	}

	public class IosNewsPlugin : NewsPlugin
	{
		[DllImport("__Internal", EntryPoint = "_ShowManualNews")]
		extern static private void _ShowManualNews();

		public override void Show()
		{
			_ShowManualNews();
		}
	}

	public abstract class NewsPlugin : MonoBehaviour, INewsPlugin
	{
		public event OnManualNewsReady OnManualNewsReady;

		public virtual void _OnManualNewsReady(string imagePath)
		{
			NativeInterface.O7Logger.Log(GetType().Name + " _OnManualNewsReady, imagePath=" + imagePath, O7LogType.DEBUG);
			// The null check skips raising the event when nobody has subscribed, which would
			// otherwise throw NullReferenceException.
			if (OnManualNewsReady != null)
			{
				OnManualNewsReady(imagePath);
			}
		}

		internal static Type GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return typeof(AndroidNewsPlugin);

				case RuntimePlatform.IPhonePlayer:
					return typeof(IosNewsPlugin);

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return typeof(EditorNewsPlugin);

				// Any other platform, such as a desktop player build, throws, so NativeInterface
				// cannot be created there.
				default:
					throw new NotImplementedException();
			}
		}

		public abstract void Show();
	}
}
