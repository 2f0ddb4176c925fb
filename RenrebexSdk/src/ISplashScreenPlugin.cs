/*
 * Drives the splash screen: tip text, integer progress, and hiding it.
 */
namespace Renrebex.Sdk
{
	public interface ISplashScreenPlugin
	{
		void SetTipText(string text);
		void SetProgress(int progress);
		void Hide();
	}
}
