/*
 * Connects ApplicationPlugin to the iOS native layer, where each override calls extern functions
 * of the same name. The "__Internal" library name tells Unity's iOS player that these functions
 * are linked into the app itself rather than loaded from a separate library. Most overrides pass
 * their arguments and results straight through. Three adapt the data first: SetReminders clears
 * the native list and then adds each reminder, SaveUserState sends userState as JSON, and AddEvent
 * turns its optional numbers into strings.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Renrebex.Sdk
{
	public class IosApplicationPlugin : ApplicationPlugin
	{
		/// <summary>
		/// EntryPoint names the native symbol, and each one here is the C# name with its leading
		/// underscore, so a renamed native function must be renamed in both places.
		/// </summary>
		[DllImport("__Internal", EntryPoint = "_ShowRateThisAppIfPossible")]
		extern static private void _ShowRateThisAppIfPossible();

		[DllImport("__Internal", EntryPoint = "_ShowSettings")]
		extern static private void _ShowSettings();

		[DllImport("__Internal", EntryPoint = "_ShowLeaderboard")]
		extern static private void _ShowLeaderboard();

		/// <summary>
		/// The runtime's marshaller turns the native C string that comes back into a managed
		/// string.
		/// </summary>
		[DllImport("__Internal", EntryPoint = "_GetDeviceUdidHash")]
		extern static private string _GetDeviceUdidHash();

		[DllImport("__Internal", EntryPoint = "_GetMusicEnabled")]
		extern static private bool _GetMusicEnabled();

		[DllImport("__Internal", EntryPoint = "_GetSfxEnabled")]
		extern static private bool _GetSfxEnabled();

		[DllImport("__Internal", EntryPoint = "_GetHighQualityModeEnabled")]
		extern static private bool _GetHighQualityModeEnabled();

		[DllImport("__Internal", EntryPoint = "_SubmitLeaderboardScore")]
		extern static private void _SubmitLeaderboardScore(long userScore);

		[DllImport("__Internal", EntryPoint = "_OpenFacebookPage")]
		extern static private void _OpenFacebookPage();

		[DllImport("__Internal", EntryPoint = "_IsAgeGatePassed")]
		extern static private bool _IsAgeGatePassed();

		[DllImport("__Internal", EntryPoint = "_IsOnline")]
		extern static private bool _IsOnline();

		[DllImport("__Internal", EntryPoint = "_ShouldShowShareButton")]
		extern static private bool _ShouldShowShareButton();

		[DllImport("__Internal", EntryPoint = "_ShareToSystem")]
		extern static private void _ShareToSystem(string shareText, string shareImagePath);

		/// <summary>
		/// Used only by SetReminders, which calls _ClearReminders once and then _AddReminder for
		/// each reminder.
		/// </summary>
		[DllImport("__Internal", EntryPoint = "_ClearReminders")]
		extern static private void _ClearReminders();

		[DllImport("__Internal", EntryPoint = "_AddReminder")]
		extern static private void _AddReminder(string message, long fireTimeSecs);

		[DllImport("__Internal", EntryPoint = "_ShowNoInternetConnectionDialog")]
		extern static private void _ShowNoInternetConnectionDialog();

		/// <summary>
		/// The user state crosses as a JSON string, and forceSync is passed through unchanged.
		/// </summary>
		[DllImport("__Internal", EntryPoint = "_SaveUserState")]
		extern static private void _SaveUserState(string userState, bool forceSync);

		[DllImport("__Internal", EntryPoint = "_GetExternalConfiguration")]
		extern static private string _GetExternalConfiguration();

		[DllImport("__Internal", EntryPoint = "_GetCdnConfiguration")]
		extern static private string _GetCdnConfiguration();

		[DllImport("__Internal", EntryPoint = "_RedeemCoupon")]
		extern static private void _RedeemCoupon(string coupon);

		[DllImport("__Internal", EntryPoint = "_OnGameplayEnded")]
		extern static private void _OnGameplayEnded(long score);

		/// <summary>
		/// Every argument here is a string or a bool, unlike the long? parameters of the AddEvent
		/// override.
		/// </summary>
		[DllImport("__Internal", EntryPoint = "_AddEvent")]
		extern static private void _AddEvent(string eventId, string groupId, string param1, string param2, string param3, string param4, string param5, string res, string data, bool isOnDemand);

		[DllImport("__Internal", EntryPoint = "_GetDisplayObstructionsInfo")]
		extern static private string _GetDisplayObstructionsInfo();

		[DllImport("__Internal", EntryPoint = "_GetDisplayObstructionsInfoInPixels")]
		extern static private string _GetDisplayObstructionsInfoInPixels();

		[DllImport("__Internal", EntryPoint = "_SubscribeToPushNotification")]
		extern static private void _SubscribeToPushNotification();

		[DllImport("__Internal", EntryPoint = "_QuitGame")]
		extern static private bool _QuitGame();

		public override void ShowRateThisAppIfPossible()
		{
			_ShowRateThisAppIfPossible();
		}

		public override void ShowSettings()
		{
			_ShowSettings();
		}

		public override void ShowLeaderboard()
		{
			_ShowLeaderboard();
		}

		public override string GetDeviceUdidHash()
		{
			return _GetDeviceUdidHash();
		}

		public override bool GetMusicEnabled()
		{
			return _GetMusicEnabled();
		}

		public override bool GetSfxEnabled()
		{
			return _GetSfxEnabled();
		}

		public override bool GetHighQualityModeEnabled()
		{
			return _GetHighQualityModeEnabled();
		}

		public override void SubmitLeaderboardScore(long userScore)
		{
			_SubmitLeaderboardScore(userScore);
		}

		public override void OpenFacebookPage()
		{
			_OpenFacebookPage();
		}

		public override bool IsAgeGatePassed()
		{
			return _IsAgeGatePassed();
		}

		public override bool IsOnline()
		{
			return _IsOnline();
		}

		public override bool ShouldShowShareButton()
		{
			return _ShouldShowShareButton();
		}

		public override void ShareToSystem(string shareText, string shareImagePath)
		{
			_ShareToSystem(shareText, shareImagePath);
		}

		public override void SetReminders(List<VesselReminder> reminders)
		{
			// Clearing first makes the native list match the one given: a reminder left out of it
			// is dropped, and an empty list leaves none. A null list throws at the loop, after the
			// clear has already run.
			_ClearReminders();
			foreach (var reminder in reminders)
			{
				// The seconds come from GetReminderFireTimeSecs, so a reminder made as ("Come
				// back", 3600) becomes _AddReminder("Come back", 3600).
				_AddReminder(reminder.message, reminder.GetReminderFireTimeSecs());
			}
		}

		public override void ShowNoInternetConnectionDialog()
		{
			_ShowNoInternetConnectionDialog();
		}

		public override void SaveUserState(bool forceSync = false)
		{
			// Unity's JsonUtility writes the serializable fields of userState's runtime type, so a
			// subclass's fields are included.
			_SaveUserState(JsonUtility.ToJson(userState), forceSync);
		}

		public override string GetExternalConfiguration()
		{
			return _GetExternalConfiguration();
		}

		public override string GetCdnConfiguration()
		{
			return _GetCdnConfiguration();
		}

		public override void RedeemCoupon(string coupon)
		{
			_RedeemCoupon(coupon);
		}

		public override void OnGameplayEnded(long score = 0)
		{
			_OnGameplayEnded(score);
		}

		/// <summary>
		/// The optional numbers go as strings; a missing one is null.
		/// </summary>
		public override void AddEvent(string eventId, string groupId, string param1, string param2, long? param3, long? param4, string param5, long? res, string data, bool isOnDemand)
		{
			// For example, param3 = 5, param4 = null and res = 12 go as "5", null and "12", each
			// string coming from long.ToString.
			_AddEvent(eventId, groupId, param1, param2, param3?.ToString(), param4?.ToString(), param5, res?.ToString(), data, isOnDemand);
		}

		public override string GetDisplayObstructionsInfo()
		{
			return _GetDisplayObstructionsInfo();
		}

		public override string GetDisplayObstructionsInfoInPixels()
		{
			return _GetDisplayObstructionsInfoInPixels();
		}

		public override void SubscribeToPushNotification()
		{
			_SubscribeToPushNotification();
		}

		public override bool QuitGame()
		{
			// The native function's result is returned unchanged; the editor version instead calls
			// Application.Quit and returns true.
			return _QuitGame();
		}
	}
}
