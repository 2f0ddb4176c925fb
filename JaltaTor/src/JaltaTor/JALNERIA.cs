/*
 * Wraps the native platform interface as a persistent singleton that the rest of the game calls
 * for logging, ads, store purchases, news, remote configuration, analytics, reminders and saving.
 * SingletonAwake creates the interface from the player's save data and subscribes private handlers
 * to its events; those handlers update shared fields (purchase readiness, news sprite, A/B
 * configuration, pending reward-video request) and re-raise results through public Action fields.
 * Outbound calls are thin forwards, some gated by connectivity or readiness checks. The save
 * object handed to the interface is shared both ways: ChangeUserState writes into it and
 * UserStateChanged reads it back.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Renrebex.Sdk;
using Renrebex.Util;
using UnityEngine;
using JaltaTor.Shop;
using  JaltaTor.Data.Character;
using UnityEngine.SceneManagement;

namespace JaltaTor
{
    public class JALNERIA : Singleton<JALNERIA>
    {
        /// <summary>
        /// Created once in SingletonAwake; most instance methods dereference it, so they must not
        /// run before Awake.
        /// </summary>
        private NativeInterface    _o7Interface;
        public const  string       DEFAULT_AB_SIGN   = "AB";
        public const  string       DEFAULT_AB_CONFIG = "AB1";

        /// <summary>
        /// IsDebug is simply the negation, so exactly one of the two is true for a build.
        /// </summary>
        public static bool IsRelease
        {
            get => BuildConfig.IsRelease;
        }

        public static bool IsDebug
        {
            get => !IsRelease;
        }

        /// <summary>
        /// Both log helpers call ToString on the message, so the message must be non-null.
        /// </summary>
        public static void Log(object message)
        {
            NativeInterface.O7Logger.Log(message.ToString(), O7LogType.DEBUG);
        }

        public static void LogError(object message)
        {
            NativeInterface.O7Logger.Log(message.ToString(), O7LogType.ERROR);
        }

        /// <summary>
        /// Raised with true on store success and with false on store failure or when
        /// PurchaseIapItem runs before store data is ready; the purchase argument can be null on
        /// every one of these paths, so subscribers must check it.
        /// </summary>
        public Action<bool, VesselPurchase> OnPurchaseCallback;

        #region rewardVideo

        /// <summary>
        /// Pending reward-video request: written by ShowRewardVideo when a video is shown and read
        /// by VideoOnRewardedVideoClosed when it closes, so only one request is tracked at a time.
        /// </summary>
        private Action<bool>        _rewardVideoCallback;
        private ERewardVideoType    _rewardVideoOfferType;
        private long                _rewardVideoSeqNum;

        #endregion

   
        /// <summary>
        /// Raised by RegisterNews after a news image loads into a new sprite; SpriteNews keeps the
        /// latest one for readers that subscribe later.
        /// </summary>
        public Action<Sprite> OnSpriteNewsChanged;

        private Sprite      _spriteNews;

        public Sprite SpriteNews
        {
            get => _spriteNews;
        }

        public string AbTestConfiguration
        {
            get => _AbTestConfiguration;
        }

        public Action<string> OnAbConfigurationChanged;

        /// <summary>
        /// Seeded from saved player data in SingletonAwake and replaced when remote configuration
        /// arrives; only the remote update raises OnAbConfigurationChanged.
        /// </summary>
        private string     _AbTestConfiguration = string.Empty;

        /// <summary>
        /// Member names are turned into strings with ToString and sent as interstitial placement
        /// identifiers, so renaming a member changes what ShowInterstitial reports.
        /// </summary>
        public enum ScreenName
        {
            Menu,
            Settings,
            Shop,
            Builder,
            SelectPlayer,
            WinScreen,
            LoseScreen,
            GameBattle,
            ExitBattle,
            BoxMenu,
            RegionLocked,
            SelectLevel,
        }
        
        
        /// <summary>
        /// The same object is passed to NativeInterface.Create and later mutated by
        /// ChangeUserState, so the native side and this class share one save instance.
        /// </summary>
        private O7SaveData _o7UserState;

        protected JALNERIA() : base(true) { }

        /// <summary>
        /// The save data must be read before NativeInterface.Create because it is passed in, and
        /// every subscription follows creation because it hangs off the new interface.
        /// </summary>
        protected override void SingletonAwake()
        {
            Log("****** Vessel Awake");
            _o7UserState = DataManager.Instance.PlayerData.GetO7SaveData();
            _o7Interface = NativeInterface.Create(_o7UserState, UserStateChanged);
            // Keeps the interface object alive across scene loads, like this long-lived singleton.
            DontDestroyOnLoad(_o7Interface);
            // When the settings menu closes, the music and sound toggles chosen there are copied
            // into SoundManager, then an interstitial is requested for the Settings to Menu
            // transition.
            _o7Interface.Application.OnSettingsMenuClosed += delegate
            {
                SoundManager.Instance.SettingMusicOn = _o7Interface.Application.GetMusicEnabled();
                SoundManager.Instance.SettingSfxOn   = _o7Interface.Application.GetSfxEnabled();
                ShowInterstitial(ScreenName.Settings, ScreenName.Menu);
            };
            
            _o7Interface.Store.HandleSuccessfulPurchase += StoreHandleSuccessfulPurchase;
            _o7Interface.Store.HandleFailedPurchase += StoreHandleFailedPurchase;
            Log("*** Vessel try to retrieve IAP info");
            // PurchaseIapItem stays blocked until this event runs RetrieveIAPInfo.
            _o7Interface.Store.PurchasesReady += RetrieveIAPInfo;
            Log("*** Vessel listen for configuration change");
            _AbTestConfiguration = DataManager.Instance.PlayerData.GetABTestConfiguration();
            _o7Interface.Application.OnConfigurationStateChanged += ConfigurationStateChanged;
            _o7Interface.Video.OnRewardedVideoClosed += VideoOnRewardedVideoClosed;
            _o7Interface.News.OnManualNewsReady      += RegisterNews;
        }

        /// <summary>
        /// Only adds a handler; the start-game request and button sound run later, each time the
        /// interface raises VesselCompletedInitialTasks.
        /// </summary>
        public void OnWaitForVesselReady()
        {
            _o7Interface.Application.VesselCompletedInitialTasks += delegate
            {
                GameManager.Instance.OnStartGameStateRequested?.Invoke();
                SoundManager.Instance.PlayUISound(SoundManager.Instance.UISfx.UIButtonOpen);
            };
        }

        /// <summary>
        /// These two splash-screen calls use the static SplashScreen rather than the instance
        /// interface.
        /// </summary>
        public void OnLoadProgress(int percent)
        {
            NativeInterface.SplashScreen.SetProgress(percent);
        }

        public void OnLoadComplete()
        {
            NativeInterface.SplashScreen.Hide();
        }

        #region menu workbench

        public void ShowSettings()
        {
            _o7Interface.Application.ShowSettings();
        }

        /// <summary>
        /// The early return keeps the dialog hidden while the device is online; PurchaseIapItem
        /// calls this when store data is not ready, so an online user then sees no dialog but still
        /// gets a failed purchase callback.
        /// </summary>
        public void ShowNoInternet()
        {
            Log("ShowNoInternet");
            if (IsInternetConnectionAvailable())
            {
                Log("ShowNoInternet called but connection is ok! Aborted");
                return;
            }
            _o7Interface.Application.ShowNoInternetConnectionDialog();
        }

        /// <summary>
        /// Shows the rating prompt at most once per threshold reached: the count of trigger points
        /// at or below total wins is compared with the last stored point. Example: 60 wins passes
        /// 15 and 50 but stops at 80, giving trigger 2; if the stored point is 1, the prompt is
        /// requested, 2 is saved and true is returned, and later calls return false until 80 wins.
        /// Offline, it returns false without touching the stored point.
        /// </summary>
        public bool RateThisApp()
        {
            if (!IsInternetConnectionAvailable()) return false;
            int[] RateThisAppTriggerPoints =
            {
                15, 50, 80
            };
            int nbVictory = DataManager.Instance.PlayerData.GetTotalBattlesWin();
            int trigger   = 0;
            // The loop relies on the points being ascending, since it stops at the first one not
            // yet reached.
            foreach (int m in RateThisAppTriggerPoints)
            {
                if (nbVictory < m)
                    break;
                trigger++;
            }

            if (trigger > DataManager.Instance.PlayerData.GetRateThisAppTriggerPoint())
            {
                Log($"**** ShowRateThisAppIfPossible called for trigger {trigger}");
                _o7Interface.Application.ShowRateThisAppIfPossible();
                DataManager.Instance.PlayerData.SetRateThisAppTriggerPoint(trigger);
                return true;
            }
            return false;
        }
        
        public bool IsInternetConnectionAvailable()
        {
            return _o7Interface.Application.IsOnline();
        }
        
        /// <summary>
        /// Parses the display obstruction JSON with JsonUtility, so its keys must match the
        /// serialized field names in O7NotchInfo and Obstruction.
        /// </summary>
        public O7NotchInfo GetNotchInfo()
        {
            string  json = _o7Interface.Application.GetDisplayObstructionsInfoInPixels();
            Log("*** Vessel notch info json " + json);
            return JsonUtility.FromJson<O7NotchInfo>(json);
        }
        #endregion

        #region debug

        public void DebugMenu(string Title, VesselDebugButton.DebugButtonCallback callback)
        {
            Renrebex.Sdk.DebugMenu.AddDebugButton(Title, callback);
        }

        #endregion

        #region ads

        /// <summary>
        /// Unlike ShowRewardVideo, this also requires the device to be online.
        /// </summary>
        public bool IsRewardedVideoLoaded()
        {
            return _o7Interface.Video.IsRewardedVideoLoaded() && _o7Interface.Application.IsOnline();
        }

        public void ShowBanner(bool show = true)
        {
            if (show)
                _o7Interface.Banner.Show();
            else
                _o7Interface.Banner.Hide();
        }
        #endregion
        
        #region news

        /// <summary>
        /// Handler for the news-ready event. The 8x8 texture is only a placeholder that LoadImage
        /// resizes to the file's image. The sprite spans the whole texture, with its pivot at the
        /// bottom-left and one pixel per unit. Any exception, such as from an unreadable path, is
        /// logged and leaves the previous sprite and listeners untouched.
        /// </summary>
        private void RegisterNews(string imagePath)
        {
            Log("****** Vessel Load Sprite image at " + imagePath);
            try
            {
                Texture2D texture = new Texture2D(8, 8);
                texture.LoadImage(System.IO.File.ReadAllBytes(imagePath));
                _spriteNews = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 1f);
                
                OnSpriteNewsChanged?.Invoke(_spriteNews);
            }
            catch
            {
                LogError("Grid Button : imagePath invalid");
            }
        }

        public void ShowNews()
        {
            _o7Interface.News.Show();
        }

        #endregion

        public void ShowInterstitial(ScreenName fromScreen, ScreenName toScreen)
        {
            Log($"*** Vessel show interstitials from screen {fromScreen} to screen {toScreen}");
            _o7Interface.Video.ShowInterstitial(fromScreen.ToString(),toScreen.ToString());
        }

        /// <summary>
        /// Returns false without showing anything unless a rewarded video is loaded and
        /// ProgressionSystem allows another ad of this offer type. On success, the callback, offer
        /// type and sequence number are stored for the close handler, a click event is sent, and
        /// the video is requested with the offer type's name as placement.
        /// </summary>
        public bool ShowRewardVideo(Action<bool> callback, ERewardVideoType offerType, long seqNum = 1)
        {
            Check.IsTrue(callback != null,"");
            
            bool couldShow = _o7Interface.Video.IsRewardedVideoLoaded() && Singleton<ProgressionSystem>.Instance.CanShowAd(offerType);
            
            if (couldShow)
            {
                _rewardVideoCallback                                                               =  callback;
                _rewardVideoOfferType                                                              =  offerType;
                _rewardVideoSeqNum                                                                 =  seqNum;
                O7Analytics.Click(_rewardVideoOfferType.ToString(), _rewardVideoSeqNum);
                _o7Interface.Video.ShowRewardedVideo(_rewardVideoOfferType.ToString());
            }

            return couldShow;
        }

        /// <summary>
        /// Called by the interface when the video closes. Completion analytics and the
        /// watched-video count for the stored offer type happen only when a reward is due; the
        /// stored callback is invoked either way with that flag.
        /// </summary>
        private void VideoOnRewardedVideoClosed(bool shouldGiveReward)
        {
            if (shouldGiveReward) { 
                O7Analytics.Complete(_rewardVideoOfferType.ToString(),_rewardVideoSeqNum);
                Singleton<ProgressionSystem>.Instance.AddRewardVideoWached(_rewardVideoOfferType);
            }
            _rewardVideoCallback?.Invoke(shouldGiveReward);
            Log($"{_rewardVideoCallback.GetInvocationList().Length}  {_rewardVideoOfferType}");
        }

        /// <summary>
        /// Forwards the event's ten fields in the interface's parameter order; the readable
        /// ToString dump is logged only in debug builds.
        /// </summary>
        public void AnalyticEvent(O7AnalyticEvent o7event)
        {
            _o7Interface.Application.AddEvent(o7event.EventId
                , o7event.GroupId
                , o7event.Param1
                , o7event.Param2
                , o7event.Param3
                , o7event.Param4
                , o7event.Param5
                , o7event.Res
                , o7event.Data
                , o7event.IsOnDemand);
            if(IsDebug) Log(o7event);
        }

        /// <summary>
        /// Ignores not-ready notifications. On ready, the external configuration JSON is parsed
        /// and, when the gE.dT value is present, it becomes the A/B configuration and listeners are
        /// notified; otherwise the stored value stays and an error is logged.
        /// </summary>
        private void ConfigurationStateChanged(bool ready)
        {
            Log("*** Vessel configuration state changed, ready ?" + ready);
            if (ready) {
                var json = _o7Interface.Application.GetExternalConfiguration();
                var o7Configuration = JsonUtility.FromJson<O7Configuration>(json);
                Log("*** Vessel config ID : " + json);
                if(o7Configuration != null && o7Configuration.gE != null && o7Configuration.gE.dT != null)
                {
                    _AbTestConfiguration = o7Configuration.gE.dT;
                    OnAbConfigurationChanged?.Invoke(_AbTestConfiguration);
                }
                else
                {
                    LogError("*** Vessel config ID wrong data");
                }
            }
        }

        /// <summary>
        /// Set once the store reports its purchase list and never reset in this class.
        /// </summary>
        private bool _isPurchasesReady = false;
        
        /// <summary>
        /// Existing shop overrides are cleared only when at least one purchase arrives, so an empty
        /// list keeps the current shop data. Each purchase passes its id, its localised price and
        /// the amount of its first item, or -1 when it lists no items.
        /// </summary>
        private void RetrieveIAPInfo(VesselPurchaseList purchaselist)
        {
            Log("*** Vessel purchase ready : " + purchaselist.purchases.Length);
            _isPurchasesReady = true;
            if (purchaselist.purchases.Length > 0)
            {
                ShopManager.Instance.ClearShopOverrides();
                foreach (var purchase in purchaselist.purchases)
                {
                    if(purchase.items.Length >=1)
                        ShopManager.Instance.SetIAPInfo(purchase.purchaseId, purchase.localisedPrice, purchase.items[0].amount);
                    else
                        ShopManager.Instance.SetIAPInfo(purchase.purchaseId, purchase.localisedPrice, -1);
                }
            }
        }

        /// <summary>
        /// Null purchases are still forwarded to subscribers; only the log line differs.
        /// </summary>
        private void StoreHandleSuccessfulPurchase(VesselPurchase purchase)
        {
            if (purchase == null)
            {
                Log("*** Vessel IAP callback. is null");
            }
            else
            {
                Log($"*** Vessel IAP callback {purchase.purchaseId}. Purchase confirmed");
            }
            OnPurchaseCallback?.Invoke(true, purchase);
        }
        private void StoreHandleFailedPurchase(VesselPurchase purchase)
        {
            if (purchase == null)
            {
                Log("*** Vessel IAP callback is null");
            }
            else
            {
                Log($"*** Vessel IAP callback {purchase.purchaseId}. Purchase failed");
            }
            OnPurchaseCallback?.Invoke(false, purchase);
        }

        /// <summary>
        /// Before the store list arrives, no buy is attempted: the no-internet dialog is offered
        /// and subscribers get an immediate failure with a null purchase.
        /// </summary>
        public void PurchaseIapItem(string IAPID)
        { 
            if (_isPurchasesReady)
                _o7Interface.Store.PerformBuy(IAPID); 
            else
            {
                ShowNoInternet();
                OnPurchaseCallback?.Invoke(false, null); 
            }
        }
        
        public void SubscribeToPushNotification()
        {
            _o7Interface.Application.SubscribeToPushNotification();
        }

        /// <summary>
        /// Native callback after the shared save object was updated; it pushes that object's
        /// contents into player data.
        /// </summary>
        private void UserStateChanged()
        {
            Log("**** UserState changed");
            Log("**** New user state received: " + JsonUtility.ToJson(_o7UserState));
            DataManager.Instance.PlayerData.SyncWithVessel(_o7UserState);
        }

        
        /// <summary>
        /// Copies the game's save data into the shared object before asking the interface to
        /// persist it; forceImmediate is passed through and only adds a log line here.
        /// </summary>
        public void ChangeUserState(SaveData saveData, bool forceImmediate)
        {
            _o7UserState.CopySaveData(saveData);
            _o7Interface.Application.SaveUserState(forceImmediate);
            Log("**** Vessel Save!");
            if (forceImmediate)
            {
                Log("**** !!!!!!!!! Sync immediate used");
            }
            Log("**** User state sent: " + JsonUtility.ToJson(_o7UserState));
        }

        public bool QuitGame()
        {
            return _o7Interface.Application.QuitGame();
        }

        /// <summary>
        /// Sorts the caller's list in place by fire time, earliest first, before handing it over,
        /// so the caller also sees the reordered list.
        /// </summary>
        public void SetReminders(List<VesselReminder> reminders)
        {
            reminders.Sort((VesselReminder x, VesselReminder y) => x.GetReminderFireTimeSecs().CompareTo(y.GetReminderFireTimeSecs()));
            _o7Interface.Application.SetReminders(reminders);
        }
    }
}
