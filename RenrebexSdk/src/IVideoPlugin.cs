/*
 * Contract for rewarded videos, interstitials and the video gallery; the close callback takes a
 * string while its event carries a bool.
 */
namespace Renrebex.Sdk
{
	public interface IVideoPlugin
	{
		event OnRewardedVideoClosed OnRewardedVideoClosed;

		void _OnRewardedVideoClosed(string giveReward);

		bool IsRewardedVideoLoaded();

		void ShowRewardedVideo(string screen_name);

		void ShowInterstitial(string transitionFrom = "*", string transitionTo = "*");

		void ShowVideoGallery();
	}
}
