/*
 * Passes each debugging request to the Android activity by method name through
 * AndroidPluginManager, with no arguments and no returned value.
 */
namespace Renrebex.Sdk
{
	public class AndroidDebuggingPlugin : DebuggingPlugin
	{
		public override void SendLogs()
		{
			AndroidPluginManager.Instance.ActivityCall("sendLogs");
		}

		public override void ShowNativeDebugMenu()
		{
			AndroidPluginManager.Instance.ActivityCall("showNativeDebugMenu");
		}

		public override void CrashNative()
		{
			AndroidPluginManager.Instance.ActivityCall("crashNative");
		}
	}
}
