/*
 * Forwards each platform call of ApplicationPlugin to the activity method of the same camel-case
 * name through AndroidPluginManager, passing the arguments in order and returning what the Java
 * side returns. Method names and argument types have to match the Java side, since
 * AndroidJavaObject.Call finds the method by name and signature at runtime, so a mismatch shows
 * only when the call runs. The only state used is userState, held by the base class and serialized
 * by SaveUserState.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renrebex.Sdk
{
	public class AndroidApplicationPlugin : ApplicationPlugin
	{
		public override void ShowRateThisAppIfPossible()
		{
			AndroidPluginManager.Instance.ActivityCall("showRateThisAppIfPossible");
		}

		public override void ShowSettings()
		{
			AndroidPluginManager.Instance.ActivityCall("showSettings");
		}

		public override void ShowLeaderboard()
		{
			AndroidPluginManager.Instance.ActivityCall("showLeaderboard");
		}

		public override string GetDeviceUdidHash()
		{
			// The generic call converts the Java return value to T; string and bool map to Java
			// String and boolean.
			return AndroidPluginManager.Instance.ActivityCall<string>("getDeviceUdidHash");
		}

		public override bool GetMusicEnabled()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("getMusicEnabled");
		}

		public override bool GetSfxEnabled()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("getSfxEnabled");
		}

		public override bool GetHighQualityModeEnabled()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("getHighQualityModeEnabled");
		}

		public override void SubmitLeaderboardScore(long userScore)
		{
			AndroidPluginManager.Instance.ActivityCall("submitLeaderboardScore", userScore);
		}

		public override void OpenFacebookPage()
		{
			AndroidPluginManager.Instance.ActivityCall("openFacebookPage");
		}

		public override bool IsAgeGatePassed()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("isAgeGatePassed");
		}

		public override bool IsOnline()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("isOnline");
		}

		public override bool ShouldShowShareButton()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("shouldShowShareButton");
		}

		public override void ShareToSystem(string shareText, string shareImagePath)
		{
			AndroidPluginManager.Instance.ActivityCall("shareToSystem", shareText, shareImagePath);
		}

		/// <summary>
		/// The native side replaces its reminders with the ones sent after "clearReminders".
		/// </summary>
		public override void SetReminders(List<VesselReminder> reminders)
		{
			AndroidPluginManager.Instance.ActivityCall("clearReminders");
			// Each reminder goes in its own call with its message and its fire time in seconds
			// from GetReminderFireTimeSecs; an empty list only clears the native reminders.
			foreach (var reminder in reminders)
			{
				AndroidPluginManager.Instance.ActivityCall("addReminder", reminder.message, reminder.GetReminderFireTimeSecs());
			}
		}

		public override void ShowNoInternetConnectionDialog()
		{
			AndroidPluginManager.Instance.ActivityCall("showNoInternetConnectionDialog");
		}

		public override void SaveUserState(bool forceSync = false)
		{
			// Sends the object RegisterUserStateObject last set, turned into JSON by JsonUtility,
			// so only its serializable fields travel; it must be registered before this runs.
			AndroidPluginManager.Instance.ActivityCall("saveUserState", JsonUtility.ToJson(userState), forceSync);
		}

		public override string GetExternalConfiguration()
		{
			return AndroidPluginManager.Instance.ActivityCall<string>("getExternalConfiguration");
		}

		public override string GetCdnConfiguration()
		{
			return AndroidPluginManager.Instance.ActivityCall<string>("getCdnConfiguration");
		}

		public override void RedeemCoupon(string coupon)
		{
			AndroidPluginManager.Instance.ActivityCall("redeemCoupon", coupon);
		}

		public override void OnGameplayEnded(long score = 0)
		{
			AndroidPluginManager.Instance.ActivityCall("onGameplayEnded", score);
		}

		/// <summary>
		/// A Java long cannot be null, so the optional numbers go as strings; a missing one is null.
		/// </summary>
		public override void AddEvent(string eventId, string groupId, string param1, string param2, long? param3, long? param4, string param5, long? res, string data, bool isOnDemand)
		{
			// For example, a param3 of 42 goes as "42" and a null param4 as null; the ten
			// arguments keep the order of the Java method.
			AndroidPluginManager.Instance.ActivityCall("addEvent", eventId, groupId, param1, param2, param3?.ToString(), param4?.ToString(), param5, res?.ToString(), data, isOnDemand);
		}

		public override string GetDisplayObstructionsInfo()
		{
			return AndroidPluginManager.Instance.ActivityCall<string>("getDisplayObstructionsInfo");
		}

		public override string GetDisplayObstructionsInfoInPixels()
		{
			return AndroidPluginManager.Instance.ActivityCall<string>("getDisplayObstructionsInfoInPixels");
		}

		public override void SubscribeToPushNotification()
		{
			AndroidPluginManager.Instance.ActivityCall("subscribeToPushNotification");
		}

		public override bool QuitGame()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("quitGame");
		}
	}
}
