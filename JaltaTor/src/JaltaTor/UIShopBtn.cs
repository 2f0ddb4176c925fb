/*
 * Shop button in the sliding menu: a click raises OnShopStateRequested with "UIShopBtn" as its
 * source and plays the open sound. On each Show it picks the offer or no-offer visual from the
 * next free-offer time. When the tutorial step focuses on the shop, it lifts the button above the
 * other UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

namespace JaltaTor
{
    public class UIShopBtn : UISlidingPanel, IFocusable
    {
        public GameObject ShopBtn;

        public GameObject shopOffer;
        public GameObject shopZeroOffer;

        public void OnShopButton()
        {
            Singleton<UIMenuManager>.Instance.OnShopStateRequested?.Invoke("UIShopBtn");
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
        }

        public Vector2 GetFocusableElement(int i = 0)
        {
            // The focus point is shifted by -50 on screen y from the button's position.
            return Singleton<ScreenInformation>.Instance.WorldToScreenPoint(ShopBtn.transform.position) - new Vector2(0, 50);
        }

        public override void Show()
        {
            base.Show();

            // Compared in local time through DateTime.Now: at or after the stored time, the offer
            // visual shows; before it, the zero-offer visual shows.
            if (DateTime.Now >= Singleton<DataManager>.Instance.PlayerData.GetNextFreeShopOffer())
            {
                shopZeroOffer.SetActive(false);
                shopOffer.SetActive(true);
            }
            else
            {
                shopZeroOffer.SetActive(true);
                shopOffer.SetActive(false);
            }

            if (Singleton<TutoManager>.Instance.IsMtsUIValid())
            {
                if (Singleton<TutoManager>.Instance.CurrentMenuUIStep().FocusOnShopBtn)
                {
                    // Uses the same overriding-Canvas focus setup as the reward panel, but here it
                    // needs only a valid tutorial step and does not check whether the menu
                    // tutorial is complete.
                    fakeCanvas = ShopBtn.AddComponent<Canvas>();
                    fakeGraphicRaycaster = ShopBtn.AddComponent<GraphicRaycaster>();

                    fakeCanvas.enabled = true;
                    fakeCanvas.overrideSorting = true;
                    fakeCanvas.sortingLayerName = "UI";
                    fakeCanvas.sortingOrder = 1;
                    fakeGraphicRaycaster.enabled = true;
                }
            }
        }
    }
}
