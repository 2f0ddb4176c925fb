/*
 * A single logging call taking a message and a debug-or-error level.
 */
namespace Renrebex.Sdk
{
	public interface IO7Logging
	{
		void Log(string message, O7LogType logType);
	}
}
