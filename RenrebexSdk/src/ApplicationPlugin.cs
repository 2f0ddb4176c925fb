/*
 * Holds the shared part of the platform plugins: GetImplementation picks the concrete type for the
 * running platform, the underscore methods take the native callbacks and raise C# events, and the
 * abstract methods are the calls each platform fills in. The user state object registered by the
 * game is overwritten by native syncs and read by subclasses when saving. Completion of the
 * initial tasks is remembered, so a handler that subscribes later still hears of it, from Update
 * on the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renrebex.Sdk
{
	/// <summary>
	/// Keeps the registered user state and raises the application events from the native
	/// callbacks; each platform class does the calls.
	/// </summary>
	public abstract class ApplicationPlugin : MonoBehaviour, IApplicationPlugin
	{
		public event OnConfigurationStateChanged OnConfigurationStateChanged;
		public event OnSettingsMenuClosed OnSettingsMenuClosed;
		public event OnUserStateUpdated OnUserStateUpdated;
		public event OnCouponRedeemed OnCouponRedeemed;

		protected UserState userState;

		VesselCompletedInitialTasks vesselCompletedInitialTasks;
		/// <summary>
		/// Handlers that subscribed after completion and wait for the next Update; cleared once
		/// they have run.
		/// </summary>
		VesselCompletedInitialTasks lateSubscribers;
		/// <summary>
		/// Set by _OnVesselCompletedInitialTasks and never reset here.
		/// </summary>
		bool initialTasksCompleted;

		/// <summary>
		/// The initial tasks complete once; a subscriber that comes after that is told on the next
		/// frame, as a native callback would arrive.
		/// </summary>
		public event VesselCompletedInitialTasks VesselCompletedInitialTasks
		{
			add
			{
				// A late subscriber also joins the main list, so it hears any later completion
				// callback too.
				vesselCompletedInitialTasks += value;
				if (initialTasksCompleted)
				{
					lateSubscribers += value;
				}
			}
			remove
			{
				vesselCompletedInitialTasks -= value;
				// Removing from both lists keeps a handler that unsubscribes before the next frame
				// from being called.
				lateSubscribers -= value;
			}
		}

		void Update()
		{
			if (lateSubscribers != null)
			{
				// The list is cleared before the call, so a handler that subscribes again from
				// inside it is queued for the following frame instead of running twice now.
				var subscribers = lateSubscribers;
				lateSubscribers = null;
				subscribers();
			}
		}

		/// <summary>
		/// Editors on all three desktop systems use the editor plugin; any other platform, such as
		/// a standalone desktop build, throws NotImplementedException.
		/// </summary>
		internal static Type GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return typeof(AndroidApplicationPlugin);

				case RuntimePlatform.IPhonePlayer:
					return typeof(IosApplicationPlugin);

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return typeof(EditorApplicationPlugin);

				default:
					throw new NotImplementedException();
			}
		}

		public virtual void _OnVesselCompletedInitialTasks()
		{
			NativeInterface.O7Logger.Log(GetType().Name + " _OnVesselCompletedInitialTasks", O7LogType.DEBUG);
			// Set before the handlers run, so a handler that subscribes from inside the callback
			// is also queued for the next frame.
			initialTasksCompleted = true;
			if (vesselCompletedInitialTasks != null)
			{
				vesselCompletedInitialTasks();
			}
		}

		/// <summary>
		/// Only the exact lowercase "true" means available.
		/// </summary>
		public virtual void _OnConfigurationStateChanged(string configurationIsAvailable)
		{
			NativeInterface.O7Logger.Log(GetType().Name + " _OnConfigurationStateChanged, configurationIsAvailable=" + configurationIsAvailable, O7LogType.DEBUG);
			if (OnConfigurationStateChanged != null)
			{
				OnConfigurationStateChanged(configurationIsAvailable == "true");
			}
		}

		/// <summary>
		/// The synced values are written into the registered object itself, which the game keeps.
		/// </summary>
		public virtual void _OnUserStateSynced(string userStateWithoutCommonParams)
		{
			// Fields absent from the JSON keep their current values; a user state has to be
			// registered before the first sync.
			JsonUtility.FromJsonOverwrite(userStateWithoutCommonParams, userState);
			if (OnUserStateUpdated != null)
			{
				OnUserStateUpdated();
			}
		}

		public virtual void _OnSettingsMenuClosed()
		{
			if (OnSettingsMenuClosed != null)
			{
				OnSettingsMenuClosed();
			}
		}

		public virtual void _OnCouponRedeemed(string data)
		{
			if (OnCouponRedeemed != null)
			{
				OnCouponRedeemed(data);
			}
		}

		public virtual void RegisterUserStateObject(UserState userState)
		{
			// Replaces any earlier object; later syncs and saves use the new one.
			this.userState = userState;
		}

		public abstract void ShowRateThisAppIfPossible();
		public abstract void ShowSettings();
		public abstract void ShowLeaderboard();
		public abstract string GetDeviceUdidHash();
		public abstract bool GetMusicEnabled();
		public abstract bool GetSfxEnabled();
		public abstract bool GetHighQualityModeEnabled();
		public abstract void SubmitLeaderboardScore(long userScore);
		public abstract void OpenFacebookPage();
		public abstract bool IsAgeGatePassed();
		public abstract bool IsOnline();
		public abstract bool ShouldShowShareButton();
		public abstract void ShareToSystem(string shareText, string shareImagePath);
		public abstract void SetReminders(List<VesselReminder> reminders);
		public abstract void ShowNoInternetConnectionDialog();
		public abstract void SaveUserState(bool forceSync = false);
		public abstract string GetExternalConfiguration();
		public abstract string GetCdnConfiguration();
		public abstract void RedeemCoupon(string coupon);
		public abstract void OnGameplayEnded(long score = 0);
		public abstract void AddEvent(string eventId, string groupId, string param1, string param2, long? param3, long? param4, string param5, long? res, string data, bool isOnDemand);
		public abstract string GetDisplayObstructionsInfo();
		public abstract string GetDisplayObstructionsInfoInPixels();
		public abstract void SubscribeToPushNotification();
		public abstract bool QuitGame();
	}
}
