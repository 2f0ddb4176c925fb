/*
 * Describes one shop item in an asset made in the editor. It records what the item is, which
 * currency buys it, its price and quantity, and an optional linked ShopData offer. Each private
 * serialized field is set in the Inspector and exposed through a read-write property with no
 * validation, so code can change the loaded asset's values at runtime.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "ShopData", menuName = "Database/ShopData", order = 1)]
    public class ShopData : ScriptableObject
    {
        [SerializeField] string _title;
        [SerializeField] ItemType _type;
        [SerializeField] CurrencyType _buyWith;
        /// <summary>
        /// Backs the RegionTokenId property. The field and property names differ, but both hold the
        /// same string.
        /// </summary>
        [SerializeField] string _regionTokenName;

        [SerializeField] private string _shopItemId;
        [SerializeField] private int _shopItemQty;

        [SerializeField] float _priceInRealMoney;
        [SerializeField] float _hoursBeforeNextOffer;
        /// <summary>
        /// Another ShopData asset referenced as this item's offer. That asset can link further
        /// through its own Offer field.
        /// </summary>
        [SerializeField] ShopData _offer;

        [SerializeField] int _valueInCoinKeysOrToken;
        [SerializeField] Sprite _sprite;

        #region -------------------------------------------- public fields---------------------------------
        public string Title
        {
            get => _title;
            set => _title = value;
        }
        public ItemType ItemType
        {
            get => _type;
            set => _type = value;
        }
        public CurrencyType BuyWith
        {
            get => _buyWith;
            set => _buyWith = value;
        }
        public string RegionTokenId
        {
            get => _regionTokenName;
            set => _regionTokenName = value;
        }
        public string ShopItemId
        {
            get => _shopItemId;
            set => _shopItemId = value;
        }
        public int ShopItemQty
        {
            get => _shopItemQty;
            set => _shopItemQty = value;
        }
        public float PriceInRealMoney
        {
            get => _priceInRealMoney;
            set => _priceInRealMoney = value;
        }
        public float HoursBeforeNextOffer
        {
            get => _hoursBeforeNextOffer;
            set => _hoursBeforeNextOffer = value;
        }
        public ShopData Offer
        {
            get => _offer;
            set => _offer = value;
        }
        public int ValueInCoinKeysOrToken
        {
            get => _valueInCoinKeysOrToken;
            set => _valueInCoinKeysOrToken = value;
        }
        public Sprite Sprite
        {
            get => _sprite;
            set => _sprite = value;
        }
        #endregion
    }
}
