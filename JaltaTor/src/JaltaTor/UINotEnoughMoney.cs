/*
 * Popup telling the player they lack coins or keys. MissingCoins or MissingKeys fills the
 * localized header and body, and sizes the panel for whether a shop button is shown. GoToShop
 * requests the shop with this panel named as the source and then closes the popup, while
 * ClosePanel only closes it.
 */
using TMPro;
using UnityEngine;

namespace JaltaTor
{ 
    public class UINotEnoughMoney : UIPanel
    {
        /// <summary>
        /// Panel heights: the taller one leaves room for the shop button.
        /// </summary>
        private const float PanelSizeWithButtonShop = 800f;
        private const float PanelSizeWithoutButtonShop = 558f;
        
        [SerializeField] private TextMeshProUGUI headerText;
        [SerializeField] private TextMeshProUGUI bodyText;
        [SerializeField] private RectTransform panel;
        [SerializeField] private GameObject buttonShop;

        public void MissingCoins(int quantityNeeded, bool showShopButton)
        {
            headerText.text = Localization.Instance.GetTranslationText("HUB_SHOP_GET_MORE_GOLD");
            // The amount followed by a TextMeshPro gold sprite tag is substituted into the
            // translated text: 50 becomes "50<sprite name="gold">".
            bodyText.text = string.Format(Localization.Instance.GetTranslationText("HUB_BUILDING_GET_MISSING_CURRENCY_{0}"), quantityNeeded + "<sprite name=\"gold\">");
            panel.SetSizeDeltaY(showShopButton ? PanelSizeWithButtonShop :  PanelSizeWithoutButtonShop);
            buttonShop.SetActive(showShopButton);
        }

        public void MissingKeys(int quantityNeeded, bool showShopButton)
        {
            headerText.text = Localization.Instance.GetTranslationText("HUB_SHOP_GET_MORE_KEYS");
            // Same as MissingCoins, but with the key sprite tag and the key header.
            bodyText.text = string.Format(Localization.Instance.GetTranslationText("HUB_BUILDING_GET_MISSING_CURRENCY_{0}"), quantityNeeded + "<sprite name=\"key\">");
            panel.SetSizeDeltaY(showShopButton ? PanelSizeWithButtonShop : PanelSizeWithoutButtonShop);
            buttonShop.SetActive(showShopButton);
        }

        public void GoToShop()
        {
            Singleton<UIMenuManager>.Instance.OnShopStateRequested?.Invoke("UINotEnoughMoney");
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIButtonOpen);
            Singleton<UIMenuManager>.Instance.HideAsPopup(EMenuPanelID.UINotEnoughMoney);
        }

        public void ClosePanel()
        {
            Singleton<UIMenuManager>.Instance.HideAsPopup(EMenuPanelID.UINotEnoughMoney);
        }
    }
}
