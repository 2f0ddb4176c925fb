/*
 * Shows or hides the banner by calling the activity's showBanner or hideBanner with no arguments.
 */
namespace Renrebex.Sdk
{
	public class AndroidBannerPlugin : BannerPlugin
	{
		public override void Show()
		{
			AndroidPluginManager.Instance.ActivityCall("showBanner");
		}

		public override void Hide()
		{
			AndroidPluginManager.Instance.ActivityCall("hideBanner");
		}
	}
}
