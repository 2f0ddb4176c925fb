/*
 * Builds and runs the shop panel. Show clears the coin row and the key row, refills them with
 * half-size item panels from the ShopManager list, sizes the grid, and sets the free offer up as
 * either claimable or a countdown. Claiming the free offer buys it and records the next offer
 * time, then plays a coin or key fly animation before switching to the countdown. The UpdateClock
 * coroutine ticks the countdown each second until the next offer time, then flips back to the
 * claimable view. A dark overlay fades in before a purchase confirmation popup appears and fades
 * out after it closes.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace JaltaTor.Shop
{
	public class UIShop : UIPanel, IFocusable
	{
		public ShopFreeOfferPanel UIShopFreeOfferPanel;
		public ShopDailyOfferPanel UIShopDailyOfferPanel;

		public RectTransform ItemGridTransform;
		public Transform UpperLevel;
		public Transform LowerLevel;
		public GameObject UIShopHalfSizePanelPrefab;
		public RectTransform UIScrollContainer;
		public CanvasGroup LightDarkPanel;
        
		const int SIZEPANEL = 588;
		const int SPACEPANEL = 40;
		
		private Coroutine _coRoutineClock;	
		/// <summary>
		/// UpdateClock checks this once per tick; Hide sets it so the countdown loop ends.
		/// </summary>
		private bool _stopClock;
		/// <summary>
		/// Index of the free-offer item in the ShopManager list. Show records it and GetFreeOffer
		/// and RefreshShopFreeOffer read it, so Show must run before either of them.
		/// </summary>
		private int freeofferIndex;
		private Coroutine _AnimationCoinKey;
		/// <summary>
		/// Holds the running coin/key animation. While it is non-null GetFreeOffer does nothing,
		/// and each animation clears it when it finishes.
		/// </summary>
		public Coroutine AnimationCoinKey
		{
			get { return this._AnimationCoinKey; }
			set { this._AnimationCoinKey = value; }
		}

		Tween tweenFadeDarkPanel;
		/// <summary>
		/// Counts down to the player's next free-offer time, once per second. The remaining span
		/// becomes a DateTime with the same ticks so the H:mm:ss format can print it; 1 h 5 min 3 s
		/// shows as 1:05:03. When the span reaches zero or goes negative the loop ends and the
		/// claimable panel replaces the countdown.
		/// </summary>
		IEnumerator UpdateClock(int sdIndex)
		{
			var shopItem = Singleton<ShopManager>.Instance.GetShopItemList()[sdIndex];
			var clockInfo = UIShopDailyOfferPanel.gameObject.GetComponent<ShopDailyOfferPanel>().Clock;
			_stopClock = false;
			while (!_stopClock)
			{
				DateTime timer = DateTime.Now;
				TimeSpan timeWatch = Singleton<DataManager>.Instance.PlayerData.GetNextFreeShopOffer().Subtract(timer);
				if (timeWatch.Ticks >= 0)
				{
					clockInfo.TextClock.text = String.Format("{0:H:mm:ss}", new DateTime(timeWatch.Ticks));
					yield return new WaitForSeconds(1.0f);
				}
				_stopClock = timeWatch.Ticks <= 0;
			}
			UIShopFreeOfferPanel.gameObject.SetActive(true);
			UIShopDailyOfferPanel.gameObject.SetActive(false);
		}

		public override void Hide()
		{
			base.Hide();
			// The coin/key animation runs on the CoroutineManager, so it must be stopped there,
			// and its popup is hidden along with it.
			if (_AnimationCoinKey != null)
			{
				Singleton<CoroutineManager>.Instance.StopCoroutine(_AnimationCoinKey);
				Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIPopupCoinAndKey).Hide();
				_AnimationCoinKey = null;
			}
			_stopClock = true;
		}

		public override void ResetPanel()
		{
			base.ResetPanel();
			Singleton<ShopManager>.Instance.RegisterPanel(this);
		}

		public override void Show()
		{
			base.Show();
			UIScrollContainer.SetAnchoredPositionX(0.5f);
			var items = Singleton<ShopManager>.Instance.GetShopItemList();
			var index = 0;
			LightDarkPanel.gameObject.SetActive(false);

			// Reset to unregister everything
			foreach (Transform child in UpperLevel)
			{
				GameObject.Destroy(child.gameObject);
			}
			foreach (Transform child in LowerLevel)
			{
				GameObject.Destroy(child.gameObject);
			}

			// A FreeOffer item gets no grid panel and only its index is kept; each Coin or Key
			// item gets one half-size panel.
			for (int i = 0; i < items.Length; i++)
			{
				var item = items[i];
				
				// check for freeOffer
				if (item.BuyWith == CurrencyType.FreeOffer)
				{
					freeofferIndex = i;
					DateTime nowTime = System.DateTime.Now;
					UIShopFreeOfferPanel.freeOfferImage.sprite = item.Offer.Sprite;
					UIShopDailyOfferPanel.freeOfferImage.sprite = item.Offer.Sprite;
					
					// Once the stored next-offer time has passed, the offer is claimable;
					// otherwise the countdown panel is shown and UpdateClock starts for this item.
					if (nowTime >= Singleton<DataManager>.Instance.PlayerData.GetNextFreeShopOffer())
					{
						UIShopFreeOfferPanel.gameObject.SetActive(true);
						UIShopDailyOfferPanel.gameObject.SetActive(false);
						if (item.Offer.ItemType == ItemType.Coin)
						{
							UIShopFreeOfferPanel.keyImage.SetActive(false);
							UIShopFreeOfferPanel.coinImage.SetActive(true);
						}
						else
						{
							UIShopFreeOfferPanel.keyImage.SetActive(true);
							UIShopFreeOfferPanel.coinImage.SetActive(false);
						}
						UIShopFreeOfferPanel.freeOfferAmount.text = "+" + item.Offer.ShopItemQty;
					}
					else
					{
						UIShopFreeOfferPanel.gameObject.SetActive(false);
						_coRoutineClock =  StartCoroutine(UpdateClock(i));
						UIShopDailyOfferPanel.gameObject.SetActive(true);
						if (item.Offer.ItemType == ItemType.Coin)
						{
							UIShopDailyOfferPanel.keyImage.SetActive(false);
							UIShopDailyOfferPanel.coinImage.SetActive(true);
						}
						else
						{
							UIShopDailyOfferPanel.keyImage.SetActive(true);
							UIShopDailyOfferPanel.coinImage.SetActive(false);
						}
						UIShopDailyOfferPanel.freeOfferAmount.text = "+" + item.Offer.ShopItemQty;
					}

					continue;
				}

				if (item.ItemType == ItemType.Coin || item.ItemType == ItemType.Key)
				{
					var shopHalfSizePanelGo = Singleton<ObjectSpawner>.Instance.Spawn(UIShopHalfSizePanelPrefab, null);	
					var shopHalfSizePanel = shopHalfSizePanelGo.GetComponent<ShopHalfSizePanel>();
					// index counts only grid panels, for the width computed after the loop.
					index++;
					
					if (item.ItemType == ItemType.Coin)
					{
						shopHalfSizePanelGo.transform.SetParent(UpperLevel, false);
						shopHalfSizePanel.TextTitle.text += " <sprite name=\"gold\">";
					}
					else
					{
						shopHalfSizePanelGo.transform.SetParent(LowerLevel, false);
						shopHalfSizePanel.TextTitle.text += " <sprite name=\"key\">";
					}
					
					shopHalfSizePanel.shopData = item;
					shopHalfSizePanel.TextTitle.text = item.Title;
					// For real-money items, override data from the ShopManager, when present,
					// supplies the local price and, if positive, the quantity shown as the title.
					// Without it the price texts are hidden and the no-connection image is shown.
					if (item.BuyWith == CurrencyType.iAP)
					{
						shopHalfSizePanel.TextButtonPay.text = "";
						shopHalfSizePanel.TextButtonPayBasic.text = item.PriceInRealMoney.ToString();
						var shopItemIAPGoogle = Singleton<ShopManager>.Instance.GetShopDataOverride(item.ShopItemId);
						if (shopItemIAPGoogle != null)
						{
							if (shopItemIAPGoogle.IAPQTY > 0)
							{
								shopHalfSizePanel.TextTitle.text = shopItemIAPGoogle.IAPQTY.ToString();
							}
							shopHalfSizePanel.TextButtonPay.gameObject.SetActive(true);
							shopHalfSizePanel.TextButtonPayBasic.gameObject.SetActive(true);

							shopHalfSizePanel.TextButtonPay.text = "";
							shopHalfSizePanel.TextButtonPayBasic.text = shopItemIAPGoogle.IAPLOCALPRICE.ToString();
							shopHalfSizePanel.noConnectionImage.gameObject.SetActive(false);
						}
						else
						{
							shopHalfSizePanel.TextButtonPay.gameObject.SetActive(false);
							shopHalfSizePanel.TextButtonPayBasic.gameObject.SetActive(false);
							shopHalfSizePanel.noConnectionImage.gameObject.SetActive(true);
						}
					}
					else
					{
						shopHalfSizePanel.TextButtonPay.text = item.ValueInCoinKeysOrToken.ToString();
						shopHalfSizePanel.TextButtonPayBasic.text = "";

						// Coin and Key prices get a matching sprite tag; any other currency shows
						// the bare number.
						switch (item.BuyWith)
						{
							case CurrencyType.Coin:
								shopHalfSizePanel.TextButtonPay.text += " <sprite name=\"gold\">";
								break;
							case CurrencyType.Key:
								shopHalfSizePanel.TextButtonPay.text += " <sprite name=\"key\">";
								break;
						}
					}

					shopHalfSizePanel.Image.sprite = item.Sprite;
					
				}
			}

			// Panels form columns of two, coin above and key below: 5 panels give ceil(2.5) = 3
			// columns, so the width is 3*588 + 2*40 = 1844.
			var childs = Mathf.CeilToInt(index / 2.0f);
			ItemGridTransform.SetSizeDeltaX((childs * SIZEPANEL) + ((childs - 1) * (SPACEPANEL)));

			RegisterAllButtons();

			// During the menu tutorial step that focuses on the free offer, an extra Canvas with
			// override sorting at order 1 draws the free-offer panel above the rest of the UI, and
			// the added GraphicRaycaster keeps its button clickable.
			if (!Singleton<ProgressionSystem>.Instance.IsMenuUITutoCompleted()
				&& Singleton<TutoManager>.Instance.IsMtsUIValid()
				&& Singleton<TutoManager>.Instance.CurrentMenuUIStep().FocusOnFreeOffer)
			{
				this.fakeCanvas = UIShopFreeOfferPanel.gameObject.AddComponent<Canvas>();
				this.fakeGraphicRaycaster = UIShopFreeOfferPanel.gameObject.AddComponent<GraphicRaycaster>();

				this.fakeCanvas.enabled = true;
				this.fakeCanvas.overrideSorting = true;
				this.fakeCanvas.sortingLayerName = "UI";
				this.fakeCanvas.sortingOrder = 1;
				this.fakeGraphicRaycaster.enabled = true;
			}
		}

		public void GetFreeOffer()
		{
			// A click during the running coin/key animation does nothing.
			if (this.AnimationCoinKey != null)
				return;

			int index;
			var items = Singleton<ShopManager>.Instance.GetShopItemList();
			Singleton<ShopManager>.Instance.PurchaseStoreItem(items[freeofferIndex].ShopItemId, out index);
			var item = items[freeofferIndex];

			Singleton<ProgressionSystem>.Instance.OnTutoFreeOfferClicked?.Invoke();
			
			string currency = item.Offer.ItemType == ItemType.Key ? "keys" : "coins";
			long currentCurrency = item.Offer.ItemType == ItemType.Key ? Singleton<DataManager>.Instance.PlayerData.GetKeys() : Singleton<DataManager>.Instance.PlayerData.GetCoins();
			O7Analytics.DailyDeal(currency, "freeOffer", item.Offer.ShopItemQty, currentCurrency);
			
			Singleton<DataManager>.Instance.PlayerData.RegisterNextFreeOffer(freeofferIndex);

			// Coin and key offers refresh the panel only when their animation ends; other offer
			// types refresh at once.
			if (items[freeofferIndex].Offer.ItemType == ItemType.Coin || items[freeofferIndex].Offer.ItemType == ItemType.Key)
			{
				this.AnimationCoinKey = Singleton<CoroutineManager>.Instance.StartCoroutine(AnimateCoinKeyOffer(item));
			}
			else
			{
				RefreshShopFreeOffer(item);
			}
		}

		/// <summary>
		/// Shows the coin/key popup flying from the free-offer icon to the economy bar's coin or
		/// key position. It then waits the duration the popup computes for the amount, switches to
		/// the countdown, and clears AnimationCoinKey. The amount goes in the key slot for keys and
		/// the coin slot for coins; for other item types the duration stays 0.
		/// </summary>
		private IEnumerator AnimateCoinKeyOffer(ShopData sd)
		{
			int valueitem = sd.Offer.ShopItemQty;
			Vector3 buttonpos = Vector3.zero;
			Vector3 panelpos = Vector3.zero;
			float duration = 0.0f;
			UIPopupCoinAndKey uic = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIPopupCoinAndKey, false) as UIPopupCoinAndKey;
			UIEconomy econ = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIEconomy) as UIEconomy;

			switch (sd.Offer.ItemType)
			{
				case ItemType.Coin:
					buttonpos = (Vector3)Singleton<ScreenInformation>.Instance.WorldToScreenPoint(UIShopFreeOfferPanel.coinImage.transform.position);
					panelpos = econ.coinPos;
					uic.CalculateTime(out duration, 0, valueitem, 0);
					uic.Init(buttonpos, panelpos, 1.0f, 1.0f, 0, valueitem, null);
					break;

				case ItemType.Key:
					buttonpos = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(UIShopFreeOfferPanel.keyImage.transform.position);
					panelpos = econ.keyPos;
					uic.CalculateTime(out duration, valueitem, 0, 0);
					uic.Init(buttonpos, panelpos, 1.0f, 1.0f, valueitem, 0, null);
					break;

				default:
					break;
			}

			uic.CreateSequence();
			uic.Play();

			yield return new WaitForSeconds(duration);
			RefreshShopFreeOffer(sd);
			this.AnimationCoinKey = null;
		}

		/// <summary>
		/// Follows the same flow as AnimateCoinKeyOffer for a bought item, but starts from the
		/// given world position and ends by hiding the confirmation panel through the ShopManager,
		/// then clears AnimationCoinKey.
		/// </summary>
		public IEnumerator AnimateCoinKey(ShopData sd, Vector3 buttonPos)
		{
			int valueitem = sd.ShopItemQty;
			float duration = 0.0f;
			Vector3 buttonpos = Vector3.zero;
			Vector3 panelpos = Vector3.zero;
			UIEconomy econ = Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIEconomy) as UIEconomy;
			UIPopupCoinAndKey uic = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIPopupCoinAndKey, false) as UIPopupCoinAndKey;
			switch (sd.ItemType)
			{
				case ItemType.Coin:
					buttonpos = (Vector3)Singleton<ScreenInformation>.Instance.WorldToScreenPoint(buttonPos);
					panelpos = econ.coinPos;
					uic.CalculateTime(out duration, 0, valueitem, 0);
					uic.Init(buttonpos, panelpos, 1.0f, 1.0f, 0, valueitem, null);
					break;

				case ItemType.Key:
					buttonpos = Singleton<ScreenInformation>.Instance.WorldToScreenPoint(buttonPos);
					panelpos = econ.keyPos;
					uic.CalculateTime(out duration, valueitem, 0, 0);
					uic.Init(buttonpos, panelpos, 1.0f, 1.0f, valueitem, 0, null);
					break;

				default:
					break;
			}

			uic.CreateSequence();
			uic.Play();

			yield return new WaitForSeconds(duration);
			Singleton<ShopManager>.Instance.HideConfirmationPanel();
			this.AnimationCoinKey = null;
		}

		/// <summary>
		/// Switches to the countdown view for the given offer and starts a new UpdateClock for
		/// freeofferIndex.
		/// </summary>
		public void RefreshShopFreeOffer(ShopData sd)
		{
			UIShopFreeOfferPanel.gameObject.SetActive(false);
			UIShopDailyOfferPanel.gameObject.SetActive(true);
			UIShopDailyOfferPanel.freeOfferImage.sprite = sd.Offer.Sprite;
			if (sd.Offer.ItemType == ItemType.Coin)
			{
				UIShopDailyOfferPanel.keyImage.SetActive(false);
				UIShopDailyOfferPanel.coinImage.SetActive(true);
			}
			else
			{
				UIShopDailyOfferPanel.keyImage.SetActive(true);
				UIShopDailyOfferPanel.coinImage.SetActive(false);
			}
			
			UIShopDailyOfferPanel.freeOfferAmount.text = "+" + sd.Offer.ShopItemQty;
			_coRoutineClock =  StartCoroutine(UpdateClock(freeofferIndex));
		}

		public void ShowConfirmationPanel(ShopData sd)
		{
			var shopItemIAPGoogle = Singleton<ShopManager>.Instance.GetShopDataOverride(sd.ShopItemId);
			// Non-IAP items always proceed; IAP items proceed only when the ShopManager has
			// override data for them, and otherwise the no-internet message is shown.
			if (sd.BuyWith == CurrencyType.iAP && shopItemIAPGoogle != null ||
				sd.BuyWith != CurrencyType.iAP)
			{
				Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIConfirmPurchase).GetComponent<UIConfirmPurchase>().InitPanel(sd);
				LightDarkPanel.gameObject.SetActive(true);
				// The overlay restarts from fully transparent. Killing the previous tween keeps an
				// earlier fade from finishing over this one, and the popup appears only once the
				// fade reaches 0.75.
				LightDarkPanel.alpha = 0.0f;
				tweenFadeDarkPanel.Kill();
				tweenFadeDarkPanel = LightDarkPanel.DOFade(0.75f, FadeTime).SetEase(Ease.InSine).OnComplete(() =>
				{
					Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UIConfirmPurchase, false);
					Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIConfirmPurchase).GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
				});
			}
			else
			{
				Singleton<JALNERIA>.Instance.ShowNoInternet();
			}
		}

		public void HideConfirmationPanel()
		{
			Singleton<UIMenuManager>.Instance.HidePanel(EMenuPanelID.UIConfirmPurchase);
			tweenFadeDarkPanel.Kill();
			// The overlay is deactivated only after the fade to 0 completes.
			tweenFadeDarkPanel = LightDarkPanel.DOFade(0.0f, FadeTime).SetEase(Ease.InSine).OnComplete(() =>
			{
				LightDarkPanel.gameObject.SetActive(false);
			});
		}

		public Vector2 GetFocusableElement(int index = 0)
		{
			// The index argument is not used. It returns the free-offer button's screen position,
			// or zero when the panel reference is missing.
			if (UIShopFreeOfferPanel)
			{
				return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(UIShopFreeOfferPanel.button.transform.position);
			}
			return Vector2.zero;
		}
	}
}
