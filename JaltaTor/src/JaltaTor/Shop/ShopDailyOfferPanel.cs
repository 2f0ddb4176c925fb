using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace JaltaTor.Shop
{
    //Class controlling the shop item panels the user can make a purchase from
    public class ShopDailyOfferPanel : MonoBehaviour
    {
        /// <summary>
        /// Holds only scene references for the daily offer layout.
        /// </summary>
        public UIClock Clock;                   //Clock showing the time left to the end of the day and the deal

        public Image freeOfferImage;            //image object of the animal in the offer
        public TextMeshProUGUI freeOfferAmount; //text showing how many of the animal is offered
        /// <summary>
        /// keyImage and coinImage are objects set in the inspector.
        /// </summary>
        public GameObject keyImage;           //Prefab to display keys
        public GameObject coinImage;            //Prefab to display gold

    }
}
