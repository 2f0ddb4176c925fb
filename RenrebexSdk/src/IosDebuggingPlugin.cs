/*
 * On iOS, each debugging override calls straight into a native function linked into the app binary
 * ("__Internal"), with no arguments and no result.
 */
using System.Runtime.InteropServices;

namespace Renrebex.Sdk
{
	public class IosDebuggingPlugin : DebuggingPlugin
	{
		/// <summary>
		/// EntryPoint must match the exported native symbol exactly, or the call fails at run time
		/// with EntryPointNotFoundException.
		/// </summary>
		[DllImport("__Internal", EntryPoint = "_SendLogs")]
		extern static private void _SendLogs();

		[DllImport("__Internal", EntryPoint = "_ShowNativeDebugMenu")]
		extern static private void _ShowNativeDebugMenu();

		[DllImport("__Internal", EntryPoint = "_CrashNative")]
		extern static private void _CrashNative();

		public override void SendLogs()
		{
			_SendLogs();
		}

		public override void ShowNativeDebugMenu()
		{
			_ShowNativeDebugMenu();
		}

		public override void CrashNative()
		{
			_CrashNative();
		}
	}
}
