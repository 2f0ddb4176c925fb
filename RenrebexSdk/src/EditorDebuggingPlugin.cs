/*
 * Editor debugging plugin where sending logs, the native menu and native crashing do nothing.
 */
namespace Renrebex.Sdk
{
	public class EditorDebuggingPlugin : DebuggingPlugin
	{
		public override void SendLogs()
		{
		}

		public override void ShowNativeDebugMenu()
		{
		}

		public override void CrashNative()
		{
		}
	}
}
