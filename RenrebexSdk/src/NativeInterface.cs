/*
 * Hosts the SDK's platform plugins on one GameObject and hands them out through typed properties.
 * Create builds the GameObject, and Unity runs Awake inside AddComponent, which adds the
 * application, banner, news, store, video and exception-handler components chosen for the current
 * platform. Only then does Create register the user state and subscribe the update callback. The
 * splash screen, logger and debugging plugins are static and are built when the class is first
 * used, apart from any instance.
 */
using UnityEngine;
using Renrebex.Util;

namespace Renrebex.Sdk
{
	public delegate void OnRewardedVideoClosed(bool shouldGiveReward);
	public delegate void OnManualNewsReady(string imagePath);
	public delegate void OnUserStateUpdated();
	public delegate void OnOfflineBannerClicked();
	public delegate void OnConfigurationStateChanged(bool configurationIsAvailable);
	public delegate void OnSettingsMenuClosed();
	public delegate void OnCouponRedeemed(string data);
	public delegate void VesselCompletedInitialTasks();
	public delegate void HandleSuccessfulPurchase(VesselPurchase purchase);
	public delegate void HandleFailedPurchase(VesselPurchase purchase);
	public delegate void PurchasesReady(VesselPurchaseList purchaseList);

	public class NativeInterface : MonoBehaviour
	{
		/// <summary>
		/// On an unsupported platform GetImplementation throws here, and C# reports that as a
		/// TypeInitializationException on first use of NativeInterface.
		/// </summary>
		public static readonly ISplashScreenPlugin SplashScreen = SplashScreenPlugin.GetImplementation();
		public static readonly IO7Logging O7Logger = O7Logging.GetImplementation();
		public IVideoPlugin Video { get; private set; }
		public IApplicationPlugin Application { get; private set; }
		public IBannerPlugin Banner { get; private set; }
		public INewsPlugin News { get; private set; }
		public IO7ExceptionHandler ExcHandler { get; private set; }
		public IStorePlugin Store { get; private set; }
		public static readonly IDebuggingPlugin Debugging = DebuggingPlugin.GetImplementation();

		void Awake()
		{
			// The casts use as, so a component type that does not implement the interface leaves
			// the property null instead of throwing.
			Application = gameObject.AddComponent(ApplicationPlugin.GetImplementation()) as IApplicationPlugin;
			Banner = gameObject.AddComponent(BannerPlugin.GetImplementation()) as IBannerPlugin;
			News = gameObject.AddComponent(NewsPlugin.GetImplementation()) as INewsPlugin;
			Store = gameObject.AddComponent(StorePlugin.GetImplementation()) as IStorePlugin;
			Video = gameObject.AddComponent(VideoPlugin.GetImplementation()) as IVideoPlugin;

			ExcHandler = gameObject.AddComponent(O7ExceptionHandler.GetImplementation()) as IO7ExceptionHandler;
			// The global:: prefix is needed because the Application property above hides
			// UnityEngine.Application inside this class.
			global::UnityEngine.Application.logMessageReceived += ExcHandler.HandleLog;

			if (BuildConfig.IsProdOrDevel)
			{
				gameObject.AddComponent<DebugMenu>();
			}
		}

		public static NativeInterface Create(UserState userState, OnUserStateUpdated onUserStateUpdated)
		{
			var hostGameObject = new GameObject();
			hostGameObject.name = typeof(NativeInterface).Name;
			NativeInterface nativeInterface = hostGameObject.AddComponent<NativeInterface>();
			nativeInterface.Application.RegisterUserStateObject(userState);
			nativeInterface.Application.OnUserStateUpdated += onUserStateUpdated;
			return nativeInterface;
		}
	}
}
