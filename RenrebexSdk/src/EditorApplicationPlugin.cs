using System.Collections.Generic;
using UnityEngine;

namespace Renrebex.Sdk
{
	/// <summary>
	/// The editor stand-in for the device's native layer: the initial tasks complete on the first
	/// frame, the settings screen closes at once with the flags it keeps, the configuration the
	/// device received is kept, reminders are kept and events go to the log.
	/// </summary>
	public class EditorApplicationPlugin : ApplicationPlugin
	{
		/// <summary>
		/// The music and sound flags the device's settings screen keeps; both start on.
		/// </summary>
		public bool MusicEnabled = true;
		public bool SfxEnabled = true;

		/// <summary>
		/// The remote configuration the device received; "{}" while it holds none.
		/// </summary>
		public string ExternalConfiguration = "{}";

		/// <summary>
		/// The reminders last handed to SetReminders.
		/// </summary>
		public List<VesselReminder> Reminders { get; private set; } = new List<VesselReminder>();

		void Start()
		{
			_OnVesselCompletedInitialTasks();
		}

		public override void ShowRateThisAppIfPossible()
		{
		}

		/// <summary>
		/// There is no native settings screen, so it is reported closed right away.
		/// </summary>
		public override void ShowSettings()
		{
			_OnSettingsMenuClosed();
		}

		public override void ShowLeaderboard()
		{
		}

		public override string GetDeviceUdidHash()
		{
			return string.Empty;
		}

		public override bool GetMusicEnabled()
		{
			return MusicEnabled;
		}

		public override bool GetSfxEnabled()
		{
			return SfxEnabled;
		}

		public override bool GetHighQualityModeEnabled()
		{
			return true;
		}

		public override void SubmitLeaderboardScore(long userScore)
		{
		}

		public override void OpenFacebookPage()
		{
		}

		public override bool IsAgeGatePassed()
		{
			return true;
		}

		public override bool IsOnline()
		{
			return true;
		}

		public override bool ShouldShowShareButton()
		{
			return false;
		}

		public override void ShareToSystem(string shareText, string shareImagePath)
		{
		}

		public override void SetReminders(List<VesselReminder> reminders)
		{
			Reminders = new List<VesselReminder>(reminders);
		}

		public override void ShowNoInternetConnectionDialog()
		{
		}

		/// <summary>
		/// The registered user state object is the saved state; there is no cloud to send it to.
		/// </summary>
		public override void SaveUserState(bool forceSync = false)
		{
		}

		public override string GetExternalConfiguration()
		{
			return ExternalConfiguration;
		}

		public override string GetCdnConfiguration()
		{
			return "{}";
		}

		public override void RedeemCoupon(string coupon)
		{
		}

		public override void OnGameplayEnded(long score = 0)
		{
		}

		public override void AddEvent(string eventId, string groupId, string param1, string param2, long? param3, long? param4, string param5, long? res, string data, bool isOnDemand)
		{
			Debug.Log("Event " + eventId + " " + groupId + " " + param1 + " " + param2 + " " + param3 + " " + param4 + " " + param5 + " " + res + " " + data + " " + isOnDemand);
		}

		/// <summary>
		/// The editor's screen has no display obstructions.
		/// </summary>
		public override string GetDisplayObstructionsInfo()
		{
			return "{}";
		}

		public override string GetDisplayObstructionsInfoInPixels()
		{
			return "{}";
		}

		public override void SubscribeToPushNotification()
		{
		}

		public override bool QuitGame()
		{
			Application.Quit();
			return true;
		}
	}
}
