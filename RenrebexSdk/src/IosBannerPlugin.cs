/*
 * Shows and hides the banner on iOS by calling the native functions _ShowBanner and _HideBanner,
 * which are linked into the app itself.
 */
using System.Runtime.InteropServices;

namespace Renrebex.Sdk
{
	public class IosBannerPlugin : BannerPlugin
	{
		[DllImport("__Internal", EntryPoint = "_ShowBanner")]
		extern static private void _ShowBanner();

		[DllImport("__Internal", EntryPoint = "_HideBanner")]
		extern static private void _HideBanner();

		public override void Show()
		{
			_ShowBanner();
		}

		public override void Hide()
		{
			_HideBanner();
		}
	}
}
