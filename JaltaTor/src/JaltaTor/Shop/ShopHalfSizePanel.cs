using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace JaltaTor.Shop
{
    //Class controlling the shop item panels the user can make a purchase from
    public class ShopHalfSizePanel : MonoBehaviour
    {
        /// <summary>
        /// Assigned through the write-only shopData property and passed on to the confirmation
        /// panel.
        /// </summary>
        private ShopData _shopData;



        public TextMeshProUGUI TextTitle;         //Title of the item on sale
        public Image Image;                //Image of the item on sale

        public TextMeshProUGUI TextButtonPay;     //Text showing price for prefabs with icons
        public Text TextButtonPayBasic;     //Text showing price for prefabs with no icons eg iAP
        public Image noConnectionImage;    //image to show when no connection for game purchase


        public ShopData shopData
        {
            set
            {
                _shopData = value;
            }
        }

        /// <summary>
        /// Needs shopData set beforehand; with it unset, null goes to ShowConfirmationPanel.
        /// </summary>
        public void OnPurchaseRequest()
        {

            Singleton<ShopManager>.Instance.ShowConfirmationPanel(_shopData);
        }
    }
}
