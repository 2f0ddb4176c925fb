using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using JaltaTor.Data;
using JaltaTor.FSM;
using JaltaTor.Shop;
using Renrebex.Sdk;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace JaltaTor.Tests
{
	// Shop, builder, tutorial, settings, back/quit, debug menu, localization and A/B configuration
	// (jobs 23-26, 30, 31, 33, 34), over the data files plus the assets each test builds.
	public class MetaJobsTests
	{
		static string ThisFile([CallerFilePath] string path = null) => path;

		static PlayerData Player => Singleton<DataManager>.Instance.PlayerData;
		static ProgressionSystem Progression => Singleton<ProgressionSystem>.Instance;

		// What the boot sets up before the menu: save folder, data, the sound manager with its sources.
		static void Boot()
		{
			Engine.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-meta-" + Guid.NewGuid().ToString("N"));
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "001_JaltaTor", "StreamingAssets");
			var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
			foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
				field.SetValue(sound, sound.gameObject.AddComponent<AudioSource>());
			Singleton<DataManager>.Instance.MemoryData.Initialisation(null);
			var sounds = ScriptableObject.CreateInstance<SoundDatabase>();
			typeof(SoundDatabase).GetField("_UISfx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sounds, ScriptableObject.CreateInstance<UISfx>());
			Put("sound", "SoundDatabase", sounds);
			sound.Init();
		}

		// Hands an asset to the bundle manager as if its bundle file held it.
		static void Put(string bundle, string name, UnityEngine.Object asset)
		{
			var bundles = Singleton<DataManager>.Instance.GetComponent<AssetBundleManager>().LoadedBundles;
			if (!bundles.ContainsKey(bundle)) bundles[bundle] = new LoadedBundle(null, true);
			bundles[bundle].Objects[name] = asset;
		}

		static T Asset<T>(string json) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			JsonUtility.FromJsonOverwrite(json, asset);
			return asset;
		}

		// A scene or prefab object as authored: every unset GameObject/component reference it (or a game
		// component it holds) serializes gets a child object, and unset lists come empty.
		static T Wired<T>(string name = null, Transform parent = null) where T : Component
		{
			var go = new GameObject(name ?? typeof(T).Name);
			go.SetActive(false);
			go.transform.SetParent(parent, false);
			T component = go.GetComponent<T>() ?? go.AddComponent<T>();
			Wire(component, 2);
			go.SetActive(true);
			return component;
		}

		static void Wire(Component component, int depth)
		{
			for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(component) is object value && !(value is UnityEngine.Object o && o == null)) continue;
					Type type = f.FieldType;
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || type.IsArray)
						f.SetValue(component, Activator.CreateInstance(type, 0));
					else if (type == typeof(GameObject))
						f.SetValue(component, new GameObject(f.Name) { transform = { parent = component.transform } });
					else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && depth > 0)
					{
						var go = new GameObject(f.Name);
						go.transform.SetParent(component.transform, false);
						Component child = typeof(Transform).IsAssignableFrom(type) ? go.AddComponent<RectTransform>() : go.GetComponent(type) ?? go.AddComponent(type);
						if (type.Assembly == typeof(UIPanel).Assembly) Wire(child, depth - 1);
						f.SetValue(component, child);
					}
				}
		}

		static T Panel<T>() where T : UIPanel => Wired<T>();

		// The menu's panel manager with the given panels registered, as FSMMenuSetup makes it.
		static UIMenuManager Menu(params (EMenuPanelID id, UIPanel panel)[] panels)
		{
			Wired<CanvasScaler>("Canvas").gameObject.AddComponent<ScreenInformation>();
			Wired<Camera>("Camera").tag = "MainCamera";
			var database = ScriptableObject.CreateInstance<UIMenuDatabase>();
			database.panels = panels.Select(p => new DirtyDicoMenuPanel { id = p.id, panel = p.panel.gameObject }).ToList();
			UIMenuManager menu = Singleton<UIMenuManager>.Instance;
			menu.Init(database);
			foreach (var p in panels) UnityEngine.Object.DestroyImmediate(p.panel.gameObject);
			menu.ResetPanels();
			return menu;
		}

		static ShopData Item(string id, ItemType type, CurrencyType buyWith, int price, int qty)
		{
			var item = ScriptableObject.CreateInstance<ShopData>();
			item.ShopItemId = id;
			item.ItemType = type;
			item.BuyWith = buyWith;
			item.ValueInCoinKeysOrToken = price;
			item.ShopItemQty = qty;
			return item;
		}

		static void ShopItems(params ShopData[] items)
		{
			var database = ScriptableObject.CreateInstance<ShopItemDatabase>();
			database.StoreItems = items;
			Put("shop", "ShopItemDatabase", database);
		}

		static UIShop NewShop()
		{
			var shop = Panel<UIShop>();
			shop.UIShopHalfSizePanelPrefab = Wired<ShopHalfSizePanel>("Cell").gameObject;
			return shop;
		}

		[Fact]
		public void ShopExchangesKeysForCoinsAndLeavesInAppUnpaid()
		{
			Boot();
			ShopItems(Item("coins_for_keys", ItemType.Coin, CurrencyType.Key, 10, 500), Item("keys_iap", ItemType.Key, CurrencyType.iAP, 0, 50));
			UIMenuManager menu = Menu((EMenuPanelID.UIShop, NewShop()), (EMenuPanelID.UIConfirmPurchase, Panel<UIConfirmPurchase>()),
				(EMenuPanelID.UIPopupCoinAndKey, Panel<UIPopupCoinAndKey>()), (EMenuPanelID.UIEconomy, Panel<UIEconomy>()));
			Progression.ModifyKeysNumber(12);

			var shop = (UIShop)menu.ShowPanel(EMenuPanelID.UIShop);
			Engine.Step();
			shop.UpperLevel.GetComponentInChildren<ShopHalfSizePanel>().OnPurchaseRequest();
			Engine.RunSeconds(shop.FadeTime + 0.1f);
			var confirm = (UIConfirmPurchase)menu.GetPanel(EMenuPanelID.UIConfirmPurchase);
			Assert.True(confirm.gameObject.activeSelf);
			confirm.ConfirmPurchase();
			Assert.Equal(500, Player.GetCoins());
			Assert.Equal(2, Player.GetKeys());
			Engine.RunSeconds(3f);
			Assert.False(confirm.gameObject.activeSelf);

			// The store stand-in never pays: the in-app item gives nothing.
			Assert.False(Singleton<ShopManager>.Instance.PurchaseStoreItem("keys_iap", out int missing));
			Engine.Run(3);
			Assert.Equal(2, Player.GetKeys());
		}
	}
}
