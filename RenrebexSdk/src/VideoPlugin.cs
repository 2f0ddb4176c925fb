/*
 * Selects per-platform rewarded-video and interstitial support for NativeInterface. Android calls
 * activity methods, iOS calls native functions, and the editor records interstitial requests and
 * reports a rewarded video only when a caller sets one. _OnRewardedVideoClosed turns its string
 * argument into the bool that the OnRewardedVideoClosed event carries.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Renrebex.Sdk
{
	public class AndroidVideoPlugin : VideoPlugin
	{
		public override bool IsRewardedVideoLoaded()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("isRewardedVideoLoaded");
		}

		public override void ShowRewardedVideo(string screen_name)
		{
			AndroidPluginManager.Instance.ActivityCall("showRewardedVideo", screen_name);
		}

		/// <summary>
		/// Every declaration of ShowInterstitial repeats the "*" defaults. C# takes defaults from
		/// the type a call is compiled against, so they must match for calls through IVideoPlugin
		/// and through a concrete type to behave alike.
		/// </summary>
		public override void ShowInterstitial(string transitionFrom = "*", string transitionTo = "*")
		{
			AndroidPluginManager.Instance.ActivityCall("showInterstitial", transitionFrom, transitionTo);
		}

		public override void ShowVideoGallery()
		{
			AndroidPluginManager.Instance.ActivityCall("startShowingVideoGallery");
		}
	}

	public class EditorVideoPlugin : VideoPlugin
	{
		/// <summary>
		/// The screens of the last interstitial asked for, "from to"; the editor shows none.
		/// </summary>
		public string Interstitial { get; private set; }

		/// <summary>
		/// The editor has no rewarded video of its own: it reports one loaded only once a caller (a
		/// test) sets RewardedVideoLoaded, so reward flows cannot otherwise be started there.
		/// </summary>
		public bool RewardedVideoLoaded;

		public override bool IsRewardedVideoLoaded()
		{
			return RewardedVideoLoaded;
		}

		public override void ShowRewardedVideo(string screen_name)
		{
		}

		public override void ShowInterstitial(string transitionFrom = "*", string transitionTo = "*")
		{
			// With both defaults this records "* *"; ShowInterstitial("menu", "game") records
			// "menu game".
			Interstitial = transitionFrom + " " + transitionTo;
		}

		public override void ShowVideoGallery ()
		{
		}
	}

	public class IosVideoPlugin : VideoPlugin
	{
		[DllImport("__Internal", EntryPoint = "_FetchRewardedVideo")]
		extern static private void _FetchRewardedVideo();

		[DllImport("__Internal", EntryPoint = "_IsRewardedVideoLoaded")]
		extern static private bool _IsRewardedVideoLoaded();

		[DllImport("__Internal", EntryPoint = "_ShowRewardedVideo")]
		extern static private void _ShowRewardedVideo(string screen_name);

		[DllImport("__Internal", EntryPoint = "_ShowInterstitial")]
		extern static private void _ShowInterstitial(string transitionFrom, string transitionTo);

		[DllImport("__Internal", EntryPoint = "_StartShowingVideoGallery")]
		extern static private void _StartShowingVideoGallery();

		public override bool IsRewardedVideoLoaded()
		{
			return _IsRewardedVideoLoaded();
		}

		public override void ShowRewardedVideo(string screen_name)
		{
			_ShowRewardedVideo(screen_name);
		}

		/// <summary>
		/// Both strings go to native code unchanged, including the "*" defaults.
		/// </summary>
		public override void ShowInterstitial(string transitionFrom = "*", string transitionTo = "*")
		{
			_ShowInterstitial(transitionFrom, transitionTo);
		}

		public override void ShowVideoGallery ()
		{
			_StartShowingVideoGallery();
		}
	}

	public abstract class VideoPlugin : MonoBehaviour, IVideoPlugin
	{
		public event OnRewardedVideoClosed OnRewardedVideoClosed;

		public virtual void _OnRewardedVideoClosed(string giveReward)
		{
			// Only the text after the last colon counts, and only if that colon is past index 0:
			// "reward:true" gives "true" and "a:b:false" gives "false", while "true" or ":true"
			// fall back to "false".
			var giveRewardParam = giveReward.LastIndexOf(':') > 0
				? giveReward.Substring(giveReward.LastIndexOf(':') + 1)
				: "false";
			NativeInterface.O7Logger.Log(GetType().Name + " _OnRewardedVideoClosed, shouldGiveReward=" + giveRewardParam, O7LogType.DEBUG);
			if (OnRewardedVideoClosed != null)
			{
				// The comparison is exact and case-sensitive, so "True" or "true " grant no
				// reward; a null argument already throws at LastIndexOf, before logging.
				OnRewardedVideoClosed(giveRewardParam == "true");
			}
		}

		internal static Type GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return typeof(AndroidVideoPlugin);

				case RuntimePlatform.IPhonePlayer:
					return typeof(IosVideoPlugin);

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return typeof(EditorVideoPlugin);

				default:
					// Unsupported platforms throw, so neither a video plugin nor NativeInterface
					// exists there.
					throw new NotImplementedException();
			}
		}

		public abstract bool IsRewardedVideoLoaded();

		public abstract void ShowRewardedVideo(string screen_name);

		public abstract void ShowInterstitial(string transitionFrom = "*", string transitionTo = "*");

		public abstract void ShowVideoGallery();
	}
}
