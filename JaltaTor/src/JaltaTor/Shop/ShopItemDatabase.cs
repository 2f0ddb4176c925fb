/*
 * ScriptableObject asset, created from the editor's Database menu, holding the array of shop item
 * records.
 */
using UnityEngine;

namespace JaltaTor.Shop
{
    [CreateAssetMenuAttribute(fileName = "ShopItemDatabase", menuName = "Database/ShopItemDatabase", order = 1)]
    public class ShopItemDatabase : ScriptableObject
    {
        public ShopData[] StoreItems;   //all records of shop items

    }
}
