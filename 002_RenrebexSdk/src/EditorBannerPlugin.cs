namespace Renrebex.Sdk
{
	/// <summary>
	/// The editor stand-in for the device's native layer: no banner is shown.
	/// </summary>
	public class EditorBannerPlugin : BannerPlugin
	{
		public override void Show()
		{
		}

		public override void Hide()
		{
		}
	}
}
