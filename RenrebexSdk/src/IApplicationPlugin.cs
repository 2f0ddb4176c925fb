/*
 * Declares the application-level services that NativeInterface exposes through its Application
 * property. These are events for configuration, settings, user state, coupons and initial tasks,
 * and calls for settings, leaderboard, sharing, reminders, user-state saving, configuration and
 * analytics events. NativeInterface.Create registers the game's UserState and subscribes its
 * update callback right after the component is added.
 */
using System.Collections.Generic;

namespace Renrebex.Sdk
{
	public interface IApplicationPlugin
	{
		event OnConfigurationStateChanged OnConfigurationStateChanged;
		event OnSettingsMenuClosed OnSettingsMenuClosed;
		event OnUserStateUpdated OnUserStateUpdated;
		event OnCouponRedeemed OnCouponRedeemed;
		event VesselCompletedInitialTasks VesselCompletedInitialTasks;
		void _OnConfigurationStateChanged(string configurationIsAvailable);
		void _OnUserStateSynced(string userStateWithoutCommonParams);
		void ShowRateThisAppIfPossible();
		void ShowSettings();
		void ShowLeaderboard();
		string GetDeviceUdidHash();
		bool GetMusicEnabled();
		bool GetSfxEnabled();
		bool GetHighQualityModeEnabled();
		void SubmitLeaderboardScore(long userScore);
		void OpenFacebookPage();
		void _OnSettingsMenuClosed();
		bool IsAgeGatePassed();
		bool IsOnline();
		bool ShouldShowShareButton();
		void ShareToSystem(string shareText, string shareImagePath);
		void SetReminders(List<VesselReminder> reminders);
		void ShowNoInternetConnectionDialog();
		void RegisterUserStateObject(UserState userState);
		void SaveUserState(bool forceSync = false);
		string GetExternalConfiguration();
		string GetCdnConfiguration();
		void RedeemCoupon(string coupon);
		void OnGameplayEnded(long score = 0);
		/// <summary>
		/// The long? parameters let callers pass null for unset numeric values instead of a chosen
		/// zero.
		/// </summary>
		void AddEvent(
			string eventId,
			string groupId,
			string param1,
			string param2,
			long? param3,
			long? param4,
			string param5,
			long? res,
			string data,
			bool isOnDemand
		);
		string GetDisplayObstructionsInfo();
		string GetDisplayObstructionsInfoInPixels();
		void SubscribeToPushNotification();
		bool QuitGame();
	}
}
