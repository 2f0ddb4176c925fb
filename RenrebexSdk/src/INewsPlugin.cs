/*
 * Contract to show manual news and report a ready news image path through an event.
 */
namespace Renrebex.Sdk
{
	public interface INewsPlugin
	{
		event OnManualNewsReady OnManualNewsReady;
		void _OnManualNewsReady(string imagePath);
		void Show();
	}
}
