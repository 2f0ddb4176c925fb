using System;

namespace Renrebex.Sdk
{
	/// <summary>
	/// A local notification: its message and when it fires, in seconds after it is set.
	/// </summary>
	[Serializable]
	public class VesselReminder
	{
		public string message;
		public long fireTimeSecs;

		public VesselReminder(string message, long fireTimeSecs)
		{
			this.message = message;
			this.fireTimeSecs = fireTimeSecs;
		}

		public long GetReminderFireTimeSecs()
		{
			return fireTimeSecs;
		}
	}
}
