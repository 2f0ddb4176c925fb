namespace Renrebex.Sdk
{
	/// <summary>
	/// The editor stand-in for the device's native layer: no banner is shown.
	/// </summary>
	public class EditorBannerPlugin : BannerPlugin
	{
		/// <summary>
		/// Whether the game last asked for the banner; the editor keeps the request and draws nothing.
		/// </summary>
		public bool Shown { get; private set; }

		public override void Show()
		{
			Shown = true;
		}

		public override void Hide()
		{
			Shown = false;
		}
	}
}
