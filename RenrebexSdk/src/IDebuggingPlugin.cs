/*
 * Debug actions: show a native debug menu, send logs, crash the game or native code.
 */
namespace Renrebex.Sdk
{
	public interface IDebuggingPlugin
	{
		void ShowNativeDebugMenu();
		void SendLogs();
		void CrashGame();
		void CrashNative();
	}
}
