/*
 * Contract to show and hide a banner, with an offline-banner click event.
 */
namespace Renrebex.Sdk
{
	public interface IBannerPlugin
	{
		event OnOfflineBannerClicked OnOfflineBannerClicked;
		void Show();
		void Hide();
	}
}
