using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JaltaTor.Shop
{
    //Class controlling the shop item panels the user can make a purchase from
    public class ShopFreeOfferPanel : MonoBehaviour
    {
        public Image freeOfferImage;
        public TextMeshProUGUI freeOfferAmount;
        public Button button;
        public GameObject keyImage;
        public GameObject coinImage;


    }
}
