/*
 * Base of the platform banner plugins: GetImplementation gives the subclass type for the running
 * platform, each subclass shows and hides the banner, and a tap on the offline banner is logged
 * and then raised as OnOfflineBannerClicked.
 */
using System;
using UnityEngine;

namespace Renrebex.Sdk
{
	public abstract class BannerPlugin : MonoBehaviour, IBannerPlugin
	{
		public event OnOfflineBannerClicked OnOfflineBannerClicked;

		/// <summary>
		/// Called from native code when the player taps the banner shown while offline.
		/// </summary>
		public virtual void _OnOfflineBannerClicked()
		{
			NativeInterface.O7Logger.Log(GetType().Name + " _OnOfflineBannerClicked", O7LogType.DEBUG);
			// With no subscribers the event is null, so the tap is only logged.
			if (OnOfflineBannerClicked != null)
			{
				OnOfflineBannerClicked();
			}
		}

		internal static Type GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return typeof(AndroidBannerPlugin);

				case RuntimePlatform.IPhonePlayer:
					return typeof(IosBannerPlugin);

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return typeof(EditorBannerPlugin);

				default:
					throw new NotImplementedException();
			}
		}

		public abstract void Show();

		public abstract void Hide();
	}
}
