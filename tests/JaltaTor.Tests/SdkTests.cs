/*
 * Tests the platform SDK wrapper JALNERIA in the Editor setup, where calls to the native side land
 * on Editor plugin components that record them. Boot resets the engine, points persistent data at
 * a new temporary folder and streaming assets at the game's folder, builds the SoundManager, loads
 * the game data, and only then makes JALNERIA. Tests then call JALNERIA, or call a plugin's
 * callback method as the native side would, advance frames, and check plugin state, events or save
 * data.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JaltaTor;
using JaltaTor.Data;
using Renrebex.Sdk;
using UnityEngine;
using Xunit;

namespace JaltaTor.Tests
{
	// The platform SDK as the game uses it, through JALNERIA; here the SDK runs its Editor plugins.
	public class SdkTests
	{
		/// <summary>
		/// CallerFilePath supplies this source file's path at compile time, so the assets are found
		/// whatever the working directory.
		/// </summary>
		static string ThisFile([CallerFilePath] string path = null) => path;

		// What the first scene and the boot route set up before the SDK starts: the sound manager with
		// its audio sources, and the game's data.
		static JALNERIA Boot()
		{
			Engine.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-sdk-" + Guid.NewGuid().ToString("N"));
			// Two folders up from this file's folder, then into the game's StreamingAssets.
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "JaltaTor", "StreamingAssets");
			var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
			// Every public AudioSource field gets a source on the manager's own object, so Init
			// has all of them.
			foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
			{
				field.SetValue(sound, sound.gameObject.AddComponent<AudioSource>());
			}
			bool ready = false;
			// The assert shows initialisation calls its callback before returning here.
			Singleton<DataManager>.Instance.MemoryData.Initialisation(() => ready = true);
			Assert.True(ready);
			sound.Init();
			return Singleton<JALNERIA>.Instance;
		}

		/// <summary>
		/// Tests change this SaveData directly to set up conditions.
		/// </summary>
		static SaveData Save => Singleton<DataManager>.Instance.GetComponent<SaveController>().SaveData;

		[Fact]
		public void BootAddsTheEditorPluginsAndTheInitialTasksStartTheGame()
		{
			Boot();
			var native = UnityEngine.Object.FindObjectOfType<NativeInterface>();
			Assert.IsType<EditorApplicationPlugin>(native.Application);
			Assert.IsType<EditorBannerPlugin>(native.Banner);
			Assert.IsType<EditorNewsPlugin>(native.News);
			Assert.IsType<EditorStorePlugin>(native.Store);
			Assert.IsType<EditorVideoPlugin>(native.Video);

			int starts = 0;
			Singleton<GameManager>.Instance.OnStartGameStateRequested += () => starts++;
			// Starting the game is raised on the next frame, not inside the call.
			Singleton<JALNERIA>.Instance.OnWaitForVesselReady();
			Assert.Equal(0, starts);
			Engine.Step();
			Assert.Equal(1, starts);

			// A subscriber that comes after the tasks completed hears it on the next frame.
			Singleton<JALNERIA>.Instance.OnWaitForVesselReady();
			Engine.Step();
			Assert.Equal(2, starts);
			Engine.Step();
			Assert.Equal(2, starts);
		}

		[Fact]
		public void RemindersAreSortedAndTheForgottenBoxIsChosen()
		{
			Boot();
			var playerData = Singleton<DataManager>.Instance.PlayerData;
			// A finished tutorial and a pending delayed box are the conditions for the
			// forgotten-box reminder.
			playerData.SetMenuUITutoCompletion(true);
			playerData.AddDelayedRewardBox(new DelayedRewardBox());
			Singleton<GameManager>.Instance.GameReady();

			// The reminders are read after pausing the engine.
			Engine.Pause(true);

			var reminders = UnityEngine.Object.FindObjectOfType<EditorApplicationPlugin>().Reminders;
			// Sorted by fire time: 5 minutes, then 12, 24 and 72 hours, in seconds; the earliest
			// is the forgotten-box one.
			Assert.Equal(new long[] { 5 * 60, 12 * 3600, 24 * 3600, 72 * 3600 }, reminders.Select(r => r.GetReminderFireTimeSecs()));
			Assert.Equal(Localization.Instance.GetTranslationText("NOTIFICATION_FORGOT_BOX"), reminders[0].message);
		}

		[Fact]
		public void RateThisAppAsksOncePerTriggerPoint()
		{
			var jalneria = Boot();
			var region = Save.RegionData[0];
			// Traced: asks on reaching 15, then not on 15 again or 49, asks at 60, not at 79, asks
			// at 80, then never again, so three trigger points are used.
			int[] wins = { 14, 15, 15, 49, 60, 79, 80, 80, 200 };
			bool[] asked = { false, true, false, false, true, false, true, false, false };
			for (int i = 0; i < wins.Length; i++)
			{
				region.BattlesWin = wins[i];
				Assert.Equal(asked[i], jalneria.RateThisApp());
			}
			Assert.Equal(3, Singleton<DataManager>.Instance.PlayerData.GetRateThisAppTriggerPoint());
		}

		[Fact]
		public void NewsImageFromThePlatformBecomesTheNewsSprite()
		{
			Boot();
			// The native layer hands the path of a news image: here a PNG header of 2 x 3 pixels.
			string path = Path.Combine(Application.persistentDataPath, "news.png");
			File.WriteAllBytes(path, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 2, 0, 0, 0, 3 });
			Sprite changed = null;
			Singleton<JALNERIA>.Instance.OnSpriteNewsChanged += sprite => changed = sprite;

			((NewsPlugin)UnityEngine.Object.FindObjectOfType<NativeInterface>().News)._OnManualNewsReady(path);

			// The event hands over the same sprite the property holds, covering the whole image.
			Assert.Same(changed, Singleton<JALNERIA>.Instance.SpriteNews);
			Assert.Equal(new Rect(0, 0, 2, 3), changed.rect);
		}

		[Fact]
		public void RewardVideoGivesNothingWhenNoneIsLoaded()
		{
			var jalneria = Boot();
			bool called = false;
			Assert.False(jalneria.IsRewardedVideoLoaded());
			Assert.False(jalneria.ShowRewardVideo(reward => called = true, ERewardVideoType.CompletedMission));
			// Three frames pass so a deferred reward would have had time to arrive.
			Engine.Run(3);
			Assert.False(called);
		}

		[Fact]
		public void AdIsAllowedUpToItsCountUntilItsTimerIsOver()
		{
			Boot();
			// The first progression entry gets a limit of two FreeChest ads.
			var limited = new AdsLimitation { rewardVideoType = ERewardVideoType.FreeChest, availableAds = 2, timeToRefresh = 5 };
			Singleton<DataManager>.Instance.MemoryData.GetProgressionDatabase().progressionDatas[0].adsLimitations.Add(limited);
			var progression = Singleton<ProgressionSystem>.Instance;

			Assert.True(progression.CanShowAd(ERewardVideoType.FreeChest));
			progression.AddRewardVideoWached(ERewardVideoType.FreeChest);
			Assert.True(progression.CanShowAd(ERewardVideoType.FreeChest));
			progression.AddRewardVideoWached(ERewardVideoType.FreeChest);
			Assert.False(progression.CanShowAd(ERewardVideoType.FreeChest));

			// Once the timer is over the count starts again.
			Save.RewardVideoWachedToday[ERewardVideoType.FreeChest].dateToRefresh = DateTime.Now.AddMinutes(-1);
			Assert.True(progression.CanShowAd(ERewardVideoType.FreeChest));
		}

		[Fact]
		public void InterstitialAndBannerReachTheEditorPlugins()
		{
			var jalneria = Boot();
			jalneria.ShowInterstitial(JALNERIA.ScreenName.WinScreen, JALNERIA.ScreenName.GameBattle);
			// The Editor plugin records both screen names joined by a space.
			Assert.Equal("WinScreen GameBattle", UnityEngine.Object.FindObjectOfType<EditorVideoPlugin>().Interstitial);

			var banner = UnityEngine.Object.FindObjectOfType<EditorBannerPlugin>();
			jalneria.ShowBanner();
			Assert.True(banner.Shown);
			// The game hides it once it is ready.
			Singleton<GameManager>.Instance.GameReady();
			Assert.False(banner.Shown);
		}

		[Fact]
		public void PurchaseIsRefusedUntilTheStoreIsReady()
		{
			var jalneria = Boot();
			int calls = 0;
			// Start values differ from what a refusal gives, so the asserts prove the callback
			// overwrote them.
			bool success = true;
			VesselPurchase purchase = new VesselPurchase();
			jalneria.OnPurchaseCallback += (ok, p) => { calls++; success = ok; purchase = p; };

			// Before the store is ready the purchase fails at once with no purchase object.
			jalneria.PurchaseIapItem("coins_pack");
			Assert.Equal(1, calls);
			Assert.False(success);
			Assert.Null(purchase);

			// Once the store reports its purchases the buy goes to the store, which never pays here.
			UnityEngine.Object.FindObjectOfType<EditorStorePlugin>()._PurchasesReady("{\"purchases\":[]}");
			jalneria.PurchaseIapItem("coins_pack");
			Assert.Equal(1, calls);
		}
	}
}
