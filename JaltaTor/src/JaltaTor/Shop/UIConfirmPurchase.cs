/*
 * Confirmation popup for one shop item: ShopManager shows it with a record, InitPanel fills in the
 * title, price, picture and quantity, and the buttons call ConfirmPurchase or CancelPurchase. For
 * iAP items it prefers the store-reported price and quantity from ShopManager's overrides.
 * ConfirmPurchase buys through ShopManager.PurchaseStoreItem using the ID saved by InitPanel, so
 * InitPanel must run first. On success, coin and key purchases hand off to the shop's fly-in
 * animation; on failure, a missing-keys popup may appear before the panel closes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace JaltaTor.Shop
{
    public class UIConfirmPurchase : UIPanel
    {
        /// <summary>
        /// Set by InitPanel and read by ConfirmPurchase; _shopData also decides whether the success
        /// animation runs.
        /// </summary>
        private string _shopItemID;     //store item ID
        private ShopData _shopData;


        public TextMeshProUGUI textTitle;             //store item title 
        public TextMeshProUGUI textPay;               //store item pay price
        public Text textPayBasic;               //store item pay price in iAP
        public TextMeshProUGUI itemDescription;       //store item description 
        public Image imageItem;                 //store item picture currency
        public Transform CostumeTransform;      //spinning costume on show.
        public ButtonBehavior button;


        /// <summary>
        /// Localization keys for the title, chosen by the item type.
        /// </summary>
        private const string HEADER_BUYGOLD = "HUB_SHOP_GET_MORE_GOLD";
        private const string HEADER_BUYKEY = "HUB_SHOP_GET_MORE_KEYS";
        private const string HEADER_BUYITEM = "HUB_SHOP_GET_ITEM";

        private const float COSTUMESIZE = .55f;
        private const float COSTUMEZPOS = .3f;




        public void InitPanel(ShopData sd)
        {
            _shopData = sd;

            _shopItemID = sd.ShopItemId;
            // Null unless SetIAPInfo stored an override for this ID; only iAP records ever get
            // one.
            ShopDataOverride _shopPurchaseInfo = Singleton<ShopManager>.Instance.GetShopDataOverride(sd.ShopItemId);



            //set text title
            switch (sd.ItemType)
            {
                case ItemType.Coin:
                    textTitle.text = Localization.Instance.GetTranslationText(HEADER_BUYGOLD);
                    break;
                case ItemType.Key:
                    textTitle.text = Localization.Instance.GetTranslationText(HEADER_BUYKEY);
                    break;

                default:
                    textTitle.text = Localization.Instance.GetTranslationText(HEADER_BUYITEM);
                    break;
            }

            //set text pay
            switch (sd.BuyWith)
            {
                case CurrencyType.Coin:
                    textPay.text = sd.ValueInCoinKeysOrToken.ToString();
                    // The TextMeshPro sprite tag draws the currency icon after the number, so 120
                    // becomes 120 followed by the gold icon; the basic Text is cleared because
                    // each currency uses only one price field.
                    textPay.text+= "<sprite name=\"gold\">";
                    textPayBasic.text = "";
                    break;

                case CurrencyType.Key:
                    textPay.text = sd.ValueInCoinKeysOrToken.ToString();
                    textPay.text+= "<sprite name=\"key\">";
                    textPayBasic.text = "";
                    break;

                // The store's localized price replaces PriceInRealMoney when an override exists.
                // Currencies without a case leave both price texts as the previous InitPanel set
                // them.
                case CurrencyType.iAP:
                    textPay.text = "";
                    textPayBasic.text = sd.PriceInRealMoney.ToString();
                    if(_shopPurchaseInfo!=null)
                        textPayBasic.text = _shopPurchaseInfo.IAPLOCALPRICE.ToString();
                    break;
            }

            //set image
            imageItem.enabled = true;
            imageItem.sprite = sd.Sprite;


            //set description
            if (_shopPurchaseInfo != null)
            {
                // Example: a keys record with ShopItemQty 10 shows 10 followed by the key icon;
                // with an override, the store's IAPQTY is shown instead.
                itemDescription.text = _shopPurchaseInfo.IAPQTY.ToString();
            }
            else
                itemDescription.text = sd.ShopItemQty.ToString();
            
            switch (sd.ItemType)
            {
                case ItemType.Coin:
                    itemDescription.text += "<sprite name=\"gold\">";
                    break;
                case ItemType.Key:
                    itemDescription.text += "<sprite name=\"key\">";
                    break;
            }


        }

        public void CancelPurchase()
        {
            Singleton<ShopManager>.Instance.HideConfirmationPanel();
        }


        public void ConfirmPurchase()
        {
            int missingQuantity;
            // missingQuantity is nonzero only for a key shortfall, so the popup below appears only
            // for keys.
            if (Singleton<ShopManager>.Instance.PurchaseStoreItem(_shopItemID, out missingQuantity))
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoins);

                //Check to stage Coin animation if item is gold or key
                if(_shopData.ItemType == ItemType.Coin || _shopData.ItemType == ItemType.Key)
                {
                    UIShop uiShop = (Singleton<UIMenuManager>.Instance.GetPanel(EMenuPanelID.UIShop) as UIShop);

                    // The panel is not hidden on this path; the coroutine runs on
                    // CoroutineManager, its handle is kept in AnimationCoinKey, and it starts from
                    // the item picture's position.
                    uiShop.AnimationCoinKey = Singleton<CoroutineManager>.Instance.StartCoroutine(uiShop.AnimateCoinKey(_shopData, imageItem.transform.position));
                }
                else
                    Singleton<ShopManager>.Instance.HideConfirmationPanel();
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIUseCoinsFail);
                //Handles when user can't make purchase
                if (missingQuantity != 0)
                {
                    // Shown as a popup with the shortfall from PurchaseItem, for example 18 when a
                    // 30-key price meets 12 keys.
                    UINotEnoughMoney notEnough = Singleton<UIMenuManager>.Instance.ShowAsPopup(EMenuPanelID.UINotEnoughMoney, false) as UINotEnoughMoney;

                    notEnough.MissingKeys(missingQuantity, false);
                }
                
                //Stops use from making consecutive purchase
                button.Valid = false;

                // Failures close the panel whether or not the popup was shown.
                Singleton<ShopManager>.Instance.HideConfirmationPanel();

            }

        }


    }
}
