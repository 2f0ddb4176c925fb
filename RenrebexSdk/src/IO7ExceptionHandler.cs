/*
 * Receives each Unity log entry; NativeInterface subscribes it to Application.logMessageReceived.
 */
using UnityEngine;

namespace Renrebex.Sdk
{
	public interface IO7ExceptionHandler
	{
		void HandleLog(string logString, string stackTrace, LogType type);
	}
}
